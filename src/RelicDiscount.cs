/*
 * While held, applies a multiplicative -0.25 mod to the cost stat of each store item listed now
 * and of each one spawned later, skipping items on sale or priced in platinum. Deactivate removes
 * the mod from the listed items and drops the spawn subscription.
 */
using UnityEngine;
using UnityEngine.Events;

public class RelicDiscount : Item
{
    //data
    public static string staticID = "RelicDiscount";
    NumVarStatMod discountMod;

    //init
    public RelicDiscount ()
    {
        ID = staticID;
        category = Category.Misc;
        discountMod = new NumVarStatMod (ID, -0.25f, 10, VarStatModType.Multiplicative, false, false);
    }

    //methods
    public override void Activate ()
    {
        SetEventHandlers (true);
    }

    public override void Deactivate ()
    {
        SetEventHandlers (false);
    }

    void SetEventHandlers (bool givenStatus)
    {
        ApplyCostMods (givenStatus);
        ItemStoreItem.spawnEventHandlers -= OnItemSpawn;

        if (givenStatus)
        {
            ItemStoreItem.spawnEventHandlers += OnItemSpawn;
        }
    }

    void OnItemSpawn (ItemStoreItem givenItem)
    {
        ApplyDiscountToItem (givenItem, true);
    }

    void ApplyCostMods (bool givenStatus)
    {
        for (int i = 0; i < ItemStoreItem.currentItems.Count; i++)
        {
            ApplyDiscountToItem (ItemStoreItem.currentItems[i], givenStatus);
        }
    }

    void ApplyDiscountToItem (StoreItem givenItem, bool givenStatus)
    {
        // The same filter runs on removal, so an item skipped when adding is skipped again.
        if (givenItem == null || givenItem.isOnSale || givenItem.usePlatinumCost)
        {
            return;
        }

        givenItem.costStat.Modify (discountMod, givenStatus);
        // Refreshes the price from the modified cost stat after each add or remove.
        givenItem.UpdatePrice (null);
    }
}
