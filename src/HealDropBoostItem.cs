/*
 * While active, applies a 0.3 NumVarStatMod, built with this item's ID, to the shared LootManager
 * maxHealthDropStat. Deactivating removes it.
 */
using UnityEngine;

public class HealDropBoostItem : Item
{
    public static string staticID = "HealDropBoostItem";
    NumVarStatMod boostMod;

    public HealDropBoostItem() : base()
    {
        ID = staticID;
        category = Item.Category.Defense;

        boostMod = new NumVarStatMod(ID, 0.3f);
    }

    public override void Activate()
    {
        SetModStatus(true);
    }

    public override void Deactivate()
    {
        SetModStatus(false);
    }

    void SetModStatus(bool givenStatus)
    {
        LootManager.maxHealthDropStat.Modify(boostMod, givenStatus);
    }
}
