/*
 * While active, applies a 0.1 NumVarStatMod to the parent entity's health stat, and removes it on
 * deactivation. Without a parent entity, nothing happens.
 */
using UnityEngine;

[System.Serializable()]
public class HealthUp : Item
{
    public static string staticID = "HealthUp";
    NumVarStatMod healthMod;

    public HealthUp () : base()
    {
        ID = staticID;
        category = Item.Category.Defense;

        healthMod = new NumVarStatMod(ID, 0.1f);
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
        if (parentEntity != null)
        {
            parentEntity.health.healthStat.Modify(healthMod, givenStatus);
        }
    }
}
