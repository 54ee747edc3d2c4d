/*
 * Configures the inherited skill-prevention item for five enemy types, the mage variants and
 * Summoner, as a Misc item kept out of sale whose mod carries this class's ID.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class ClothEnemyPreventSkills : PreventEnemySkills
{
    //data
    public static string staticID = "ClothEnemyPreventSkills";

    //init
    public ClothEnemyPreventSkills ()
    {
        ID = staticID;
        category = Category.Misc;
        notForSale = true;
        preventSkillMod.ID = staticID;
        preventTypes = new Type[] { typeof(Mage), typeof(EarthMage), typeof(FlameMage), typeof(FrostMage), typeof(Summoner) };
    }
}
