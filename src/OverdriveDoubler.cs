/*
 * While held by a player, this item sets overdriveDoubleStat to true. It also applies a 0.5
 * multiplicative mod to overdriveActiveDecayRate and a -0.25 multiplicative mod to
 * overdriveProgressMultiplier across the player's skill category stat data. All three mods share
 * this item's ID and are added or removed together by SetModStatus, which does nothing unless the
 * parent is a player.
 */
using UnityEngine;

public class OverdriveDoubler : Item
{
    public static string staticID = "OverdriveDoubler";

    private BoolVarStatMod doublerMod;
    private NumVarStatMod odDecayMod,odBuildMod;

    public OverdriveDoubler()
    {
        ID = staticID;
        category = Item.Category.Offense;
        doublerMod = new BoolVarStatMod(ID,true,10);
        odDecayMod = new NumVarStatMod(ID,0.5f,10,
            VarStatModType.Multiplicative,false,false);
        odBuildMod = new NumVarStatMod(ID,-0.25f,10,
            VarStatModType.Multiplicative,false,false);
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
        if(!SetParentAsPlayer())
        {
            return;
        }

        parentPlayer.overdriveDoubleStat.Modify(doublerMod,givenStatus);
        parentPlayer.overdriveActiveDecayRate.Modify(odDecayMod,givenStatus);
        StatManager.ModifyAllStatData(odBuildMod,
            parentPlayer.skillCategory,
            "overdriveProgressMultiplier",
            IgnoreStatusConditional,
            givenStatus);
    }
}
