/*
 * Adds 0.16 armor and raises store prices with a 0.5 multiplicative cost mod. When toggled, it
 * updates the armor, each skill and item currently listed in the stores, and the spawn handlers.
 * Items stocked later therefore also receive the mod while the item is active.
 */
using UnityEngine;

public class ArmorUpStorePriceUp : Item {
	public static string staticID = "ArmorUpStorePriceUp";
	private NumVarStatMod armorMod;
	private NumVarStatMod costMod;

	public ArmorUpStorePriceUp() {
		ID = staticID;
		category = Category.Defense;
		isCursed = true;
		armorMod = new NumVarStatMod(ID, 0.16f, (int)StatPriority.Persistent);
		costMod = new NumVarStatMod(ID, 0.5f, (int)StatPriority.Persistent, VarStatModType.Multiplicative);
	}

	public override void Activate() {
		SetEventHandlers(true);
	}

	public override void Deactivate() {
		SetEventHandlers(false);
	}

	private void SetEventHandlers(bool givenStatus) {
		ApplyArmorMod(givenStatus);
		ApplyPriceModToCurrentItems(givenStatus);
		// Unsubscribing from both stores first prevents duplicate handlers when the item is
		// activated twice.
		SkillStoreItem.spawnEventHandlers -= OnItemSpawn;
		ItemStoreItem.spawnEventHandlers -= OnItemSpawn;
		if (givenStatus) {
			SkillStoreItem.spawnEventHandlers += OnItemSpawn;
			ItemStoreItem.spawnEventHandlers += OnItemSpawn;
		}
	}

	private void ApplyArmorMod(bool givenStatus) {
		if (parentEntity != null) {
			parentEntity.health.armorStat.Modify(armorMod, givenStatus);
		}
	}

	private void ApplyPriceModToCurrentItems(bool givenStatus) {
		for (int a = 0; a < SkillStoreItem.currentSkills.Count; ++a) {
			ApplyPriceModToItem(SkillStoreItem.currentSkills[a], givenStatus);
		}
		for (int i = 0; i < ItemStoreItem.currentItems.Count; ++i) {
			ApplyPriceModToItem(ItemStoreItem.currentItems[i], givenStatus);
		}
	}

	private void OnItemSpawn(StoreItem givenItem) {
		ApplyPriceModToItem(givenItem, true);
	}

	private void ApplyPriceModToItem(StoreItem givenItem, bool givenStatus) {
		// Items priced in platinum are skipped both when the mod is added and when it is removed.
		if (givenItem.usePlatinumCost) {
			return;
		}
		givenItem.costStat.Modify(costMod, givenStatus);
		// Refreshes the displayed price after the cost stat changes.
		givenItem.UpdatePrice();
	}
}
