/*
 * Makes each store purchase that costs more than zero free with a 30% chance, but only while
 * NextLevelLoader.InTierScene returns true.
 */
using UnityEngine;

public class FreePurchaseChance : Item
{
    public static string staticID = "FreePurchaseChance";

    private float activateChance = 0.3f;

    public FreePurchaseChance()
    {
        ID = staticID;
        category = Category.Misc;
    }

    public override void Activate()
    {
        StoreItem.globalPreBuyEventHandlers -= OnBuyEvent;
        StoreItem.globalPreBuyEventHandlers += OnBuyEvent;
    }

    public override void Deactivate()
    {
        StoreItem.globalPreBuyEventHandlers -= OnBuyEvent;
    }

    private void OnBuyEvent(Player player, StoreItem storeItem, ref int finalCost)
    {
        // finalCost is passed by ref, so setting it to zero changes what the purchase charges.
        if (finalCost > 0 && Random.value < activateChance && NextLevelLoader.InTierScene(string.Empty))
            finalCost = 0;
    }
}
