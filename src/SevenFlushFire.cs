/*
 * Fire set bonus: once the set is complete, applies a multiplicative 0.21 damage mod and overrides
 * burnChance to 1 on the player's Fire-element skill data.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class SevenFlushFire : SevenFlush
{
    //data
    Dictionary<string, NumVarStatMod> fieldModDict;
    public static string staticID = "SevenFlushFire";

    //init
    public SevenFlushFire () : base (staticID, ElementType.Fire)
    {
        category = Category.Offense;
        fieldModDict = new Dictionary<string, NumVarStatMod> ()
        {
            { "damage", new NumVarStatMod(staticID, 0.21f, modPriority, VarStatModType.Multiplicative, false, false) },
            { "burnChance", new NumVarStatMod(staticID, 1f, modPriority, VarStatModType.Override, false, false) },
        };
    }

    //methods
    public override void ApplyMods(bool givenStatus)
    {
        StatManager.ModifyAllStatData(fieldModDict, parentSkillCategory, ApplyConditional, givenStatus);
    }

    bool ApplyConditional(StatData givenSD)
    {
        // Also requires a positive "damage" value, read with -1 as its second argument, so entries
        // without damage are left alone.
        return ElementAndStatusConditional(givenSD) && givenSD.GetValue<int>("damage", -1) > 0;            //ignore damage from status effects
    }
}
