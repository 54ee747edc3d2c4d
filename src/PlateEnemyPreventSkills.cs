/*
 * Configures the inherited skill-prevention item for five enemy types, the knight variants and
 * Lancer, as a Misc item kept out of sale whose mod carries this class's ID.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class PlateEnemyPreventSkills : PreventEnemySkills
{
    //data
    public static string staticID = "PlateEnemyPreventSkills";

    //init
    public PlateEnemyPreventSkills ()
    {
        ID = staticID;
        category = Category.Misc;
        notForSale = true;
        preventSkillMod.ID = staticID;
        preventTypes = new Type[] { typeof(Knight), typeof(EarthKnight), typeof(FlameKnight), typeof(FrostKnight), typeof(Lancer) };
    }
}
