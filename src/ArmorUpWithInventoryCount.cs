/// <summary>
/// Scales armor with inventory size: the mod value is 0.01 times the item count, recalculated and
/// reapplied to the armor stat whenever the parent's inventory raises its change event.
/// </summary>
public class ArmorUpWithInventoryCount : Item {
	public static string staticID = "ArmorUpWithInventoryCount";
	private NumVarStatMod armorMod;
	private float armorIncrease = 0.01f;

	public ArmorUpWithInventoryCount() {
		ID = staticID;
		category = Category.Defense;
		armorMod = new NumVarStatMod(ID, armorIncrease, (int)StatPriority.Persistent);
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
		ApplyArmorMod(givenStatus);
		parentEntity.inventory.inventoryChangeEventHandler -= OnInventoryChange;
		if (givenStatus) {
			parentEntity.inventory.inventoryChangeEventHandler += OnInventoryChange;
		}
	}

	private void OnInventoryChange() {
		if (parentEntity != null) {
			ApplyArmorMod(true);
		}
	}

	private void ApplyArmorMod(bool givenStatus) {
		if (givenStatus) {
			// Example: 12 items give 0.12; on removal, the last value is kept and only the mod is
			// taken off.
			armorMod.modValue = armorIncrease * parentEntity.inventory.Count;
		}
		parentEntity.health.armorStat.Modify(armorMod, givenStatus);
	}
}
