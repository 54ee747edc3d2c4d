/*
 * Adds a +0.2 multiplicative mod to LootManager's global gold modifier while held.
 */
using UnityEngine;

public class GoldUp : Item
{
    public static string staticID = "GoldUp";

    private NumVarStatMod goldMod;

    public GoldUp()
    {
        ID = staticID;
        category = Category.Misc;

        goldMod = new NumVarStatMod(ID, 0.2f, 10, VarStatModType.Multiplicative);
    }

    public override void Activate()
    {
        LootManager.GlobalGoldModifier.AddMod(goldMod);
    }

    public override void Deactivate()
    {
        // The shared mod stays in place when Inventory.AllPlayersHaveItem reports that every
        // player still has GoldUp.
        if (Inventory.AllPlayersHaveItem("GoldUp"))
            return;

        LootManager.GlobalGoldModifier.RemoveMod(goldMod);
    }
}
