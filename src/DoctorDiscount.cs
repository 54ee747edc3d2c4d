/// <summary>
/// Combine-only item that halves the gold price of healing potions, both the one on display and
/// ones spawned later.
/// </summary>
public class DoctorDiscount : Item {

	#region ITEM_VARIABLES
	public static string staticID = "DoctorDiscount";

	private NumVarStatMod discountMod;
	#endregion

	public DoctorDiscount() {
		ID = staticID;
		category = Category.Misc;
		combineOnly = true;
		// Multiplicative -0.5: a cost of 100 becomes 50.
		discountMod = new NumVarStatMod(ID, -0.5f, 10, VarStatModType.Multiplicative, false, false);
	}

	public override void Activate() {
		SetEventHandlers(true);
	}

	public override void Deactivate() {
		SetEventHandlers(false);
	}

	private void SetEventHandlers(bool givenStatus) {
		// Applying to the current potion before subscribing keeps it from being discounted twice.
		ApplyDiscountToItem(HealStoreItem.currentHealItem, givenStatus);
		HealStoreItem.spawnEventHandlers -= OnItemSpawn;
		if (givenStatus) {
			HealStoreItem.spawnEventHandlers += OnItemSpawn;
		}
	}

	private void OnItemSpawn(HealStoreItem givenItem) {
		ApplyDiscountToItem(givenItem, true);
	}

	private void ApplyDiscountToItem(StoreItem givenItem, bool givenStatus) {
		// A bought potion is destroyed, so the stored reference can be a dead object.
		if (givenItem == null || givenItem.usePlatinumCost) {
			return;
		}

		givenItem.costStat.Modify(discountMod, givenStatus);
		givenItem.UpdatePrice(null);
	}
}
