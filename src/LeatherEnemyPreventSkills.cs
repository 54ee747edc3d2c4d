/*
 * Configures the inherited skill-prevention item for eight enemy types, the archer and rogue
 * variants, as a Misc item kept out of sale, with the shared mod tagged by this class's own ID.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class LeatherEnemyPreventSkills : PreventEnemySkills
{
    //data
    public static string staticID = "LeatherEnemyPreventSkills";

    //init
    public LeatherEnemyPreventSkills ()
    {
        ID = staticID;
        category = Category.Misc;
        notForSale = true;
        preventSkillMod.ID = staticID;
        preventTypes = new Type[] { typeof(Archer), typeof(EarthArcher), typeof(FlameArcher), typeof(FrostArcher),
            typeof(Rogue), typeof(EarthRogue), typeof(FlameRogue), typeof(FrostRogue) };
    }
}
