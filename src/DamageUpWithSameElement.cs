/*
 * Keeps one multiplicative damage mod recounted from the player's skills. SetEventHandlers applies
 * or removes it and rewires the pickup, drop and slot events. Each of those events calls
 * SetModStatus(true), which tallies elements into elementCountDict through CountElement and sets
 * the value from the largest tally.
 */
using System.Collections.Generic;

/// <summary>
/// Damage rises by 6% for each assigned or stock skill past the first that shares the most common
/// element, recounted whenever the loadout changes.
/// </summary>
public class DamageUpWithSameElement : Item {
	public static string staticID = "DamageUpWithSameElement";
	private float damagePerMatch = 0.06f;
	private NumVarStatMod damageMod;
	/// <summary>
	/// Maps each element to the number of held skills that have it.
	/// </summary>
	private Dictionary<ElementType, int> elementCountDict = new Dictionary<ElementType, int>();

	public DamageUpWithSameElement() {
		ID = staticID;
		category = Category.Offense;
		damageMod = new NumVarStatMod(ID, 0f, 10, VarStatModType.Multiplicative, false, false);
	}

	public override void Activate() {
		SetEventHandlers(true);
	}

	public override void Deactivate() {
		SetEventHandlers(false);
	}

	private void SetEventHandlers(bool givenStatus) {
		// Without a player parent nothing is applied or subscribed.
		if (!SetParentAsPlayer()) {
			return;
		}

		SetModStatus(givenStatus);
		// Removing first keeps repeated Activate calls from subscribing twice.
		parentPlayer.skillPickUpEventHandlers -= OnSkillChange;
		parentPlayer.skillDropEventHandlers -= OnSkillChange;
		parentPlayer.assignSkillSlotEventHandlers -= OnSkillAssign;
		if (givenStatus) {
			parentPlayer.skillPickUpEventHandlers += OnSkillChange;
			parentPlayer.skillDropEventHandlers += OnSkillChange;
			parentPlayer.assignSkillSlotEventHandlers += OnSkillAssign;
		}
	}

	private void OnSkillChange(Player.SkillState givenSkill) {
		SetModStatus(true);
	}

	private void OnSkillAssign(Player.SkillState givenSkill, int givenSlot) {
		SetModStatus(true);
	}

	private void SetModStatus(bool givenStatus) {
		if (parentPlayer == null) {
			return;
		}

		if (givenStatus) {
			// Cleared so skills no longer held stop counting.
			elementCountDict.Clear();
			for (int i = 0; i < parentPlayer.assignedSkills.Length; i++) {
				if (parentPlayer.assignedSkills[i] != null) {
					CountElement(parentPlayer.assignedSkills[i].element);
				}
			}
			if (parentPlayer.stockSkill != null) {
				CountElement(parentPlayer.stockSkill.element);
			}

			// With no skills this stays 0, and one skill gives 1; either way the bonus below comes
			// out 0.
			int maxCount = 0;
			foreach (int count in elementCountDict.Values) {
				if (count > maxCount) {
					maxCount = count;
				}
			}
			// Example: three fire skills and one air skill give 2 * 0.06 = 0.12.
			damageMod.modValue = damagePerMatch * UnityEngine.Mathf.Max(0, maxCount - 1);
		}

		// Re-adding the same mod ID replaces it, so the new value takes over.
		StatManager.ModifyAllStatData(damageMod, parentSkillCategory, "damage", IgnoreStatusConditional, givenStatus);
		if (givenStatus) {
			// Disabled when no two skills share an element, since the value is then 0.
			UpdateItemBar(damageMod.modValue > 0f ? ItemStatusBar.ItemState.Active : ItemStatusBar.ItemState.Disabled);
		} else {
			RemoveFromItemBar();
		}
	}

	private void CountElement(ElementType givenElement) {
		// The first sighting of an element stores 1, and each later one adds 1.
		elementCountDict[givenElement] = elementCountDict.ContainsKey(givenElement) ? elementCountDict[givenElement] + 1 : 1;
	}
}
