using UnityEngine;

public class StoreRestock : Item
{
	public static string staticID = "StoreRestock";

	public StoreRestock()
	{
		ID = staticID;

		category = Category.Misc;
	}

	/// <summary>
	/// Removing before adding keeps the handler from being subscribed twice if Activate runs more
	/// than once.
	/// </summary>
	public override void Activate()
	{
		StoreItem.globalBuyEventHandlers -= RestockItem;
		StoreItem.globalBuyEventHandlers += RestockItem;
	}
	public override void Deactivate()
	{
		StoreItem.globalBuyEventHandlers -= RestockItem;
	}

	void RestockItem(Player player, StoreItem storeItem)
	{
		if(storeItem is ItemStoreItem)
		{
			// get ref
			ItemStoreItem itemStoreItem = (ItemStoreItem)storeItem;

			// Cursed-only, platinum and free hidden-price items are never restocked.
			if(itemStoreItem.cursedOnly || itemStoreItem.usePlatinumCost || (itemStoreItem.disablePriceMarker && itemStoreItem.Cost == 0))
				return;
			
			// replace this item with a random item from the current ItemMerchant prefab
			Globals.ChaosInst<ItemStoreItem>(ItemMerchant.PrefabDict[ItemMerchant.itemPrefabName], itemStoreItem.transform.parent, itemStoreItem.transform.position);

			// destroy price marker to make unwanted objects stop blocking the trigger
			Object.Destroy(itemStoreItem.priceMarker.gameObject);
		}
		else if(storeItem is SkillStoreItem)
		{
			// get ref
			SkillStoreItem skillStoreItem = (SkillStoreItem)storeItem;

			if(skillStoreItem.usePlatinumCost || (skillStoreItem.disablePriceMarker && skillStoreItem.Cost == 0))
				return;
			
			// replace this skill with a new one from the skill store prefab
			Globals.ChaosInst<SkillStoreItem>(SkillStoreItem.Prefab, skillStoreItem.transform.parent, skillStoreItem.transform.position);

			// destroy price marker to make unwanted objects stop blocking the trigger
			Object.Destroy(skillStoreItem.priceMarker.gameObject);
		}
	}
}
