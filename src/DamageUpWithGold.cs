using UnityEngine;

/// <summary>
/// Damage rises by 1% for every 10 gold held, up to 50% at 500 gold. Gold changes without an
/// event, so the bonus is recomputed as each skill starts.
/// </summary>
public class DamageUpWithGold : Item {
	public static string staticID = "DamageUpWithGold";
	private float damagePerGold = 0.001f;
	private float maxDamageIncrease = 0.5f;
	private NumVarStatMod damageMod;

	public DamageUpWithGold() {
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
			int gold = Player.goldWallet != null ? Player.goldWallet.balance : 0;
			damageMod.modValue = Mathf.Min(gold * damagePerGold, maxDamageIncrease);
		}

		// Re-adding the same mod ID replaces it, so the new value takes over.
		StatManager.ModifyAllStatData(damageMod, parentSkillCategory, "damage", IgnoreStatusConditional, givenStatus);
	}
}
