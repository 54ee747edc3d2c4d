/*
 * Water set bonus: once the set is complete, applies a multiplicative 0.49 mod to the heal
 * modifier and a multiplicative -0.28 mod to the "cooldown" field of Water-element skill data.
 */
using UnityEngine;
using UnityEngine.Events;

public class SevenFlushWater : SevenFlush
{
    //data
    NumVarStatMod cdMod;
    NumVarStatMod healMod;
    public static string staticID = "SevenFlushWater";

    //init
    public SevenFlushWater () : base (staticID, ElementType.Water)
    {
        category = Category.Misc;
        // ID is already staticID here because the base constructor runs first.
        cdMod = new NumVarStatMod (ID, -0.28f, modPriority, VarStatModType.Multiplicative, false, false);
        healMod = new NumVarStatMod (ID, 0.49f, modPriority, VarStatModType.Multiplicative, false, false);
    }

    //methods
    public override void ApplyMods(bool givenStatus)
    {
        parentPlayer.health.healModifierStat.Modify(healMod, givenStatus);
        StatManager.ModifyAllStatData(cdMod, parentSkillCategory, "cooldown", ElementAndStatusConditional, givenStatus);
    }
}
