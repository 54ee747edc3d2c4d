/*
 * While held, applies a multiplicative -0.08 mod to the "cooldown" field of the holder's
 * skill-category stat data through StatManager and removes it on Deactivate.
 */
using UnityEngine;
using UnityEngine.Events;

public class ReduceCooldown : Item
{
    //data
    public static string staticID = "ReduceCooldown";
    NumVarStatMod cdMod;

    //init
    public ReduceCooldown ()
    {
        ID = staticID;
        category = Category.Misc;
        cdMod = new NumVarStatMod (ID, -0.08f, 10, VarStatModType.Multiplicative, false, false);
    }

    //methods
    public override void Activate ()
    {
        SetModStatus (true);
    }

    public override void Deactivate ()
    {
        SetModStatus (false);
    }

    void SetModStatus (bool givenStatus)
    {
        // IgnoreStatusConditional filters which stat data entries take the mod; the bool picks add
        // or remove.
        StatManager.ModifyAllStatData (cdMod, parentSkillCategory, "cooldown", IgnoreStatusConditional, givenStatus);
    }
}
