/*
 * A cursed trade-off: while held, the parent's health stat takes a -0.3 multiplicative mod and
 * every damage stat in its skill category takes a +0.2 multiplicative mod. Both are applied and
 * removed together through SetModStatus, which does nothing without a parent entity.
 */
using UnityEngine;

public class GlassCannon : Item
{
    public static string staticID = "GlassCannon";

    private NumVarStatMod damageMod;
    private NumVarStatMod healthMod;

    public GlassCannon()
    {
        ID = staticID;
        category = Category.Offense;
        isCursed = true;

        damageMod = new NumVarStatMod(ID, 0.2f, 10, VarStatModType.Multiplicative);
        healthMod = new NumVarStatMod(ID, -0.3f, 10, VarStatModType.Multiplicative);
    }

    public override void Activate()
    {
        SetModStatus(true);
    }

    public override void Deactivate()
    {
        SetModStatus(false);
    }

    private void SetModStatus(bool givenStatus)
    {
        if (parentEntity == null)
            return;

        parentEntity.health.healthStat.Modify(healthMod, givenStatus);
        StatManager.ModifyAllStatData(damageMod, parentSkillCategory, "damage", IgnoreStatusConditional, givenStatus);
    }
}
