/// <summary>
/// Damage rises by 2% per relic held, recomputed whenever the inventory changes.
/// </summary>
public class DamageUpWithInventoryCount : Item {
	public static string staticID = "DamageUpWithInventoryCount";
	private float damagePerItem = 0.02f;
	private NumVarStatMod damageMod;

	public DamageUpWithInventoryCount() {
		ID = staticID;
		category = Category.Offense;
		damageMod = new NumVarStatMod(ID, 0f, 10, VarStatModType.Multiplicative, false, false);
	}

	public override void Activate() {
		SetModStatus(true);
	}

	public override void Deactivate() {
		SetModStatus(false);
	}

	private void SetModStatus(bool givenStatus) {
		if (parentEntity == null) {
			return;
		}
		ApplyDamageMod(givenStatus);
		parentEntity.inventory.inventoryChangeEventHandler -= OnInventoryChange;
		if (givenStatus) {
			parentEntity.inventory.inventoryChangeEventHandler += OnInventoryChange;
		}
	}

	private void OnInventoryChange() {
		if (parentEntity != null) {
			ApplyDamageMod(true);
		}
	}

	private void ApplyDamageMod(bool givenStatus) {
		if (givenStatus) {
			// Example: 12 items give 0.24.
			damageMod.modValue = damagePerItem * parentEntity.inventory.Count;
		}
		// Re-adding the same mod ID replaces it, so the new value takes over.
		StatManager.ModifyAllStatData(damageMod, parentSkillCategory, "damage", IgnoreStatusConditional, givenStatus);
	}
}
