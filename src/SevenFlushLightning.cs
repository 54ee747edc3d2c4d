/*
 * Lightning set bonus: once the set is complete, adds 0.28 to criticalHitChance, overrides
 * shockChance to 1 and adds 1 to shockLevel on the player's Lightning-element skill data.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class SevenFlushLightning : SevenFlush
{
    //data
    Dictionary<string, NumVarStatMod> fieldModDict;
    public static string staticID = "SevenFlushLightning";

    //init
    public SevenFlushLightning () : base (staticID, ElementType.Lightning)
    {
        category = Category.Offense;
        fieldModDict = new Dictionary<string, NumVarStatMod> ()
        {
            { "criticalHitChance", new NumVarStatMod(staticID, 0.28f, modPriority, VarStatModType.Additive, false, false) },
            { "shockChance", new NumVarStatMod(staticID, 1f, modPriority, VarStatModType.Override, false, false) },
            { "shockLevel", new NumVarStatMod(staticID, 1f, modPriority, VarStatModType.Additive, false, false) },
        };
    }

    //methods
    public override void ApplyMods(bool givenStatus)
    {
        StatManager.ModifyAllStatData (fieldModDict, parentSkillCategory, ApplyConditional, givenStatus);
    }

    bool ApplyConditional(StatData givenSD)
    {
        // This is the same filter as the Fire item: an element match, passing
        // IgnoreStatusConditional and a positive "damage" value, so only damaging entries gain
        // crit and shock.
        return ElementAndStatusConditional(givenSD) && givenSD.GetValue<int>("damage", -1) > 0;
    }
}
