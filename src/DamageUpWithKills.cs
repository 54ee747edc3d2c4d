using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Each valid kill adds 0.5% damage, up to 25%. The bonus is kept per player for the whole run,
/// so it survives unequip and re-equip, and is cleared when the run resets.
/// </summary>
public class DamageUpWithKills : ModWithKills {
	public static string staticID = "DamageUpWithKills";

	private static Dictionary<int, float> idDamageDict = new Dictionary<int, float>();

	private static void OnRunReset() {
		idDamageDict.Clear();
	}

	private NumVarStatMod damageMod;
	private float damagePerKill = 0.005f;
	private float maxDamageIncrease = 0.25f;
	private int parentID = -1;

	private float DamageModValue {
		get { return idDamageDict.ContainsKey(parentID) ? idDamageDict[parentID] : 0f; }
		set {
			idDamageDict[parentID] = value;
			damageMod.modValue = value;
		}
	}

	public DamageUpWithKills() {
		ID = staticID;
		category = Category.Offense;

		// Removing before adding keeps one subscription, since the constructor runs for every
		// instance of the item.
		GameController.runResetEventHandlers -= OnRunReset;
		GameController.runResetEventHandlers += OnRunReset;

		damageMod = new NumVarStatMod(ID, 0f, 10, VarStatModType.Multiplicative, false, false);
	}

	public override void Activate() {
		base.Activate();
		if (parentPlayer == null) {
			return;
		}
		parentID = parentPlayer.playerID;
		ApplyDamageMod(true);
	}

	public override void Deactivate() {
		base.Deactivate();
		ApplyDamageMod(false);
	}

	public override void HandleKillEvent(Entity givenEntity) {
		if (IsValidKill(givenEntity)) {
			ApplyDamageMod(true, damagePerKill);
		}
	}

	private void ApplyDamageMod(bool givenStatus, float givenValue = 0f) {
		if (givenStatus) {
			DamageModValue = Mathf.Min(DamageModValue + givenValue, maxDamageIncrease);
		}
		// Re-adding the same mod ID replaces it, so the new value takes over.
		StatManager.ModifyAllStatData(damageMod, parentSkillCategory, "damage", IgnoreStatusConditional, givenStatus);
	}
}
