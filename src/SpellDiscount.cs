/*
 * While held, lowers the coin price of skill store items with one multiplicative mod: it applies
 * the mod to items already listed and subscribes to the store's spawn event to catch new ones.
 * Deactivate removes the mod from the items listed at that moment and drops the subscription.
 */
using UnityEngine;

public class SpellDiscount : Item{
	// Static Members //////////////////////////////////////////////////////////////////////////////
	public static string staticID = "SpellDiscount";
	
	// Fields //////////////////////////////////////////////////////////////////////////////////////
	private NumVarStatMod discountMod;

	// Methods /////////////////////////////////////////////////////////////////////////////////////
	public SpellDiscount(){
		ID = staticID;
		category = Category.Misc;
		discountMod = new NumVarStatMod(ID, -0.25f, 10, VarStatModType.Multiplicative, 
										  false, false);
	}

	public override void Activate(){
		SetEventHandlers(true);
	}

	public override void Deactivate(){
		SetEventHandlers(false);
	}

	private void SetEventHandlers(bool givenStatus){
		ApplyCostMods(givenStatus);

		// Add / remove cost mod event
		SkillStoreItem.spawnEventHandlers -= OnItemSpawn;
		// Removing before adding keeps repeated Activate calls from subscribing the handler twice.
		if(givenStatus) SkillStoreItem.spawnEventHandlers += OnItemSpawn;
	}

	private void OnItemSpawn(SkillStoreItem givenItem){
		ApplyDiscountToItem(givenItem, true);
	}

	private void ApplyCostMods(bool givenStatus){
		// currentSkills holds only items that have finished Initialize, and OnItemSpawn covers the
		// ones that finish later.
		for(int i = 0; i < SkillStoreItem.currentSkills.Count; i++){
			ApplyDiscountToItem(SkillStoreItem.currentSkills[i], givenStatus);
		}
	}

	private void ApplyDiscountToItem(StoreItem givenItem, bool givenStatus){
		// Items on sale or priced in platinum are left alone, so the discount never stacks with
		// the sale mod or touches platinum prices.
		if(givenItem == null || givenItem.isOnSale || givenItem.usePlatinumCost) return;

		// Add mod
		givenItem.costStat.Modify(discountMod, givenStatus);
		// Update price marker display
		givenItem.UpdatePrice();
	}
}
