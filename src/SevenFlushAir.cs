/*
 * Air set bonus: once the set is complete, applies a multiplicative 0.28 mod to move speed and an
 * additive 0.21 mod to evade, and on Air-element stat data overrides slowChance to 1 and adds 2 to
 * slowLevel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class SevenFlushAir : SevenFlush
{
    //data
    NumVarStatMod speedMod;
    NumVarStatMod evadeMod;
    Dictionary<string, NumVarStatMod> fieldModDict;
    public static string staticID = "SevenFlushAir";

    //init
    public SevenFlushAir () : base (staticID, ElementType.Air)
    {
        category = Category.Defense;
        speedMod = new NumVarStatMod (staticID, 0.28f, modPriority, VarStatModType.Multiplicative, false, false);
        evadeMod = new NumVarStatMod (staticID, 0.21f, modPriority, VarStatModType.Additive, false, false);
        fieldModDict = new Dictionary<string, NumVarStatMod> ()
        {
            { "slowChance", new NumVarStatMod(staticID, 1f, modPriority, VarStatModType.Override, false, false) },
            { "slowLevel", new NumVarStatMod(staticID, 2f, modPriority, VarStatModType.Additive, false, false) },
        };
    }

    //methods
    public override void ApplyMods (bool givenStatus)
    {
        parentPlayer.movement.moveSpeedStat.Modify (speedMod, givenStatus);
        parentPlayer.health.evadeStat.Modify (evadeMod, givenStatus);
        // Each dictionary key names the stat data field its mod targets, filtered by
        // ElementAndStatusConditional.
        StatManager.ModifyAllStatData (fieldModDict, parentSkillCategory, ElementAndStatusConditional, givenStatus);
    }
}
