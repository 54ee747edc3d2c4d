/*
 * Gives each player who holds the item one randomly chosen assigned skill that carries a shared
 * empower mod. The choice is stored per player ID in a static dictionary that every instance reads
 * and writes. Activation and deactivation apply or remove the mod and keep it in step with skill
 * pick-ups and drops. On each level load, a static handler strips the mod from every stored skill,
 * clears the dictionary and picks a fresh skill for every active player still holding the item.
 */
using System.Collections.Generic;
using UnityEngine;

public class EmpowerArcanaOnStageLoad : Item {
	public static string staticID = "EmpowerArcanaOnStageLoad";

	/// <summary>
	/// Shared by all instances, so two copies of the item on one player both use the same chosen
	/// skill ID.
	/// </summary>
	private static Dictionary<int, string> idEmpowerDict = new Dictionary<int, string>();
	private static BoolVarStatMod empowerMod = new BoolVarStatMod(staticID, true, 50);

	private int parentID;

	public EmpowerArcanaOnStageLoad() {
		ID = staticID;
		category = Item.Category.Offense;

		// OnLevelLoad is static, so removing it before adding keeps exactly one subscription
		// however many instances are built.
		GameController.levelLoadEventHandlers -= OnLevelLoad;
		GameController.levelLoadEventHandlers += OnLevelLoad;
	}

	/// <summary>
	/// Returns an empty string when the player has no entry, which matches no skill ID in
	/// SetEmpoweredStatus.
	/// </summary>
	private string EmpoweredSkillID {
		get {
			return idEmpowerDict.ContainsKey(parentID) ? idEmpowerDict[parentID] : string.Empty;
		}
		set {
			idEmpowerDict[parentID] = value;
		}
	}

	public override void Activate() {
		SetEventHandlers(true);
	}

	public override void Deactivate() {
		SetEventHandlers(false);
	}

	private void SetEventHandlers(bool givenStatus) {
		if(!SetParentAsPlayer()) {
			return;
		}

		parentID = parentPlayer.playerID;

		// A skill is drawn only when the player has no entry yet, so deactivating and reactivating
		// reuses the same skill until the next level load clears the dictionary.
		if(!idEmpowerDict.ContainsKey(parentID)) {
			EmpoweredSkillID = GetRandomSkill(parentPlayer);
		}

		SetEmpoweredStatus(parentPlayer.GetSkill(EmpoweredSkillID), givenStatus);

		// Removing first means repeated activations never stack duplicate handlers, and
		// deactivation leaves none attached.
		parentPlayer.skillPickUpEventHandlers  -= OnSkillPickUp;
		parentPlayer.skillDropEventHandlers    -= OnSkillDrop;
		parentPlayer.removeSkillEventHandlers  -= OnSkillDrop;

		if(givenStatus) {
			parentPlayer.skillPickUpEventHandlers  += OnSkillPickUp;
			parentPlayer.skillDropEventHandlers    += OnSkillDrop;
			parentPlayer.removeSkillEventHandlers  += OnSkillDrop;
		}
	}

	private void SetEmpoweredStatus(Player.SkillState givenSkill, bool givenStatus) {
		// Only the stored skill is changed; pick-up and drop events for any other skill fall
		// through here.
		if(givenSkill == null || givenSkill.skillID != EmpoweredSkillID) {
			return;
		}

		givenSkill.SetEmpowered(givenStatus, empowerMod);
		parentPlayer.lowerHUD.cooldownUI.RefreshEntries();
	}

	private void OnSkillPickUp(Player.SkillState givenSkill) {
		SetEmpoweredStatus(givenSkill, true);
	}

	private void OnSkillDrop(Player.SkillState givenSkill) {
		SetEmpoweredStatus(givenSkill, false);
	}

	private static string GetRandomSkill(Player givenPlayer) {
		if(givenPlayer == null) {
			return string.Empty;
		}

		List<string> availableList = new List<string>();

		foreach(Player.SkillState skill in givenPlayer.assignedSkills) {
			// Skills already empowered by another source are left out. For example, with three
			// eligible skills, Random.Range(0, 3) returns index 0, 1 or 2.
			if(skill == null || skill.IsEmpowered) {
				continue;
			}

			availableList.Add(skill.skillID);
		}

		return availableList.Count > 0 ? availableList[Random.Range(0, availableList.Count)] : string.Empty;
	}

	private static void OnLevelLoad(string aStr, string bStr) {
		if(idEmpowerDict.Count == 0) {
			return;
		}

		foreach(Player player in GameController.activePlayers) {
			if(player == null) {
				continue;
			}

			if(idEmpowerDict.ContainsKey(player.playerID)) {
				Player.SkillState empoweredSkill = player.GetSkill(idEmpowerDict[player.playerID]);

				if(empoweredSkill != null) {
					empoweredSkill.SetEmpowered(false,empowerMod);
				}
			}
		}

		// The first pass has already removed the mod from every stored skill, so skills from the
		// old draw are eligible again in the new draw.
		idEmpowerDict.Clear();

		foreach(Player player in GameController.activePlayers) {
			if(player == null || !player.inventory.ContainsItem(staticID)) {
				continue;
			}

			idEmpowerDict[player.playerID] = GetRandomSkill(player);

			Player.SkillState empoweredSkill = player.GetSkill(idEmpowerDict[player.playerID]);

			if(empoweredSkill != null) {
				empoweredSkill.SetEmpowered(true,empowerMod);
			}
		}
	}
}
