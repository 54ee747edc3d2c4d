/*
 * Keeps one multiplicative damage mod whose value is recounted from the player's skills. Activate
 * and Deactivate both go through SetEventHandlers, which applies or removes the mod and then
 * rewires the pickup, drop and slot events. Each of those events calls SetModStatus(true), which
 * rebuilds elementSet and re-applies the mod.
 */
using System.Collections.Generic;

/// <summary>
/// Damage rises by 5% for each different element among the assigned and stock skills, recounted
/// whenever the loadout changes.
/// </summary>
public class DamageUpWithDiffElement : Item {
	public static string staticID = "DamageUpWithDiffElement";
	private float damagePerElement = 0.05f;
	private NumVarStatMod damageMod;
	private HashSet<ElementType> elementSet = new HashSet<ElementType>();

	public DamageUpWithDiffElement() {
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
			// Rebuilt from scratch so the elements of dropped skills fall out; the set counts two
			// fire skills as one element.
			elementSet.Clear();
			for (int i = 0; i < parentPlayer.assignedSkills.Length; i++) {
				if (parentPlayer.assignedSkills[i] != null) {
					elementSet.Add(parentPlayer.assignedSkills[i].element);
				}
			}
			if (parentPlayer.stockSkill != null) {
				elementSet.Add(parentPlayer.stockSkill.element);
			}
			// Example: fire, air and earth skills give 0.15.
			damageMod.modValue = damagePerElement * elementSet.Count;
		}

		// Re-adding the same mod ID replaces it, so the new value takes over.
		StatManager.ModifyAllStatData(damageMod, parentSkillCategory, "damage", IgnoreStatusConditional, givenStatus);
		if (givenStatus) {
			// Shown as active even when no skill is held and the bonus is 0.
			UpdateItemBar(ItemStatusBar.ItemState.Active);
		} else {
			RemoveFromItemBar();
		}
	}
}
