/*
 * A cursed item that adds 0.15 to criticalHitChance across both the holder's skill category and
 * the global enemy skill category, so the holder and enemies gain the same amount. The same mod
 * object is applied to both categories, and Deactivate removes it from both.
 */
using UnityEngine;

public class PlayerEnemyCritChanceUp : Item
{
    public static string staticID = "PlayerEnemyCritChanceUp";
    private string critFieldStr = "criticalHitChance";

    private NumVarStatMod critMod;

    public PlayerEnemyCritChanceUp()
    {
        ID = staticID;
        category = Item.Category.Offense;
        isCursed = true;
        critMod = new NumVarStatMod(ID,0.15f,10,VarStatModType.Additive,
            false,false);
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
        StatManager.ModifyAllStatData(critMod,parentSkillCategory,
            critFieldStr,IgnoreStatusConditional,givenStatus);
        StatManager.ModifyAllStatData(critMod,
            Enemy.globalEnemySkillCategory,
            critFieldStr,IgnoreStatusConditional,givenStatus);
    }
}
