using UnityEngine;

/// <summary>
/// Damage rises with the share of the stage map revealed, up to 30% with the whole map seen. The
/// map is revealed without an event, so the bonus is recomputed as each skill starts.
/// </summary>
public class DamageUpWithMapReveal : Item {
	public static string staticID = "DamageUpWithMapReveal";
	private float maxDamageIncrease = 0.3f;
	private NumVarStatMod damageMod;

	public DamageUpWithMapReveal() {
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
		if (!SetParentAsPlayer()) {
			return;
		}

		SetModStatus(givenStatus);
		parentPlayer.skillEnterEventHandlers -= OnSkillEnter;
		if (givenStatus) {
			parentPlayer.skillEnterEventHandlers += OnSkillEnter;
		}
	}

	private void OnSkillEnter(Player.SkillState givenSkill) {
		SetModStatus(true);
	}

	private void SetModStatus(bool givenStatus) {
		if (givenStatus) {
			// RevealedVal is not a number before the map has any section (outside a stage).
			float revealed = Minimap.RevealedVal;
			if (float.IsNaN(revealed) || float.IsInfinity(revealed)) {
				revealed = 0f;
			}
			// Example: half the map revealed gives 0.15.
			damageMod.modValue = Mathf.Clamp01(revealed) * maxDamageIncrease;
		}

		// Re-adding the same mod ID replaces it, so the new value takes over.
		StatManager.ModifyAllStatData(damageMod, parentSkillCategory, "damage", IgnoreStatusConditional, givenStatus);
	}
}
