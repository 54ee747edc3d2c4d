/// <summary>
/// Multiplies damage by an extra 15% whenever health is below its maximum.
/// </summary>
public class DamageUpWhenHurt : ModWithHP {

	public static string staticID = "DamageUpWhenHurt";

	public DamageUpWhenHurt() {
		ID = staticID;
		category = Item.Category.Offense;

		// 1 means full health, so any missing health turns the powerup on.
		comparisonType = IntComparisonType.LessThan;
		HPThreshold = 1f;

		statMod = new NumVarStatMod(ID, 0.15f, 10, VarStatModType.Multiplicative, false, false);
	}

	public override void Activate() {
		// Starts disabled; the base class triggers ActivatePowerup when the HP condition holds.
		UpdateItemBar(ItemStatusBar.ItemState.Disabled);
		base.Activate();
	}

	public override void Deactivate() {
		base.Deactivate();
		RemoveFromItemBar();
	}

	public override void ActivatePowerup() {
		// The base comparisons may call this again while already active; the mod is applied once.
		if (!activated) {
			SetModStatus(true);
		}
		base.ActivatePowerup();
		UpdateItemBar(ItemStatusBar.ItemState.Active);
	}

	public override void DeactivatePowerup() {
		base.DeactivatePowerup();
		SetModStatus(false);
		UpdateItemBar(ItemStatusBar.ItemState.Disabled);
	}

	private void SetModStatus(bool givenStatus) {
		StatManager.ModifyAllStatData(statMod, parentSkillCategory, "damage", IgnoreStatusConditional, givenStatus);
	}
}
