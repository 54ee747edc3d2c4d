/*
 * While held by a player, this item sets overdriveHealsInstead to true through a bool mod keyed to
 * this item's ID, and Deactivate removes that mod. Both calls do nothing when the parent is not a
 * player.
 */
using UnityEngine;

public class OverdriveToHealth : Item
{
    public static string staticID = "OverdriveToHealth";

    private BoolVarStatMod odHealMod;

    public OverdriveToHealth()
    {
        ID = staticID;
        category = Item.Category.Defense;
        odHealMod = new BoolVarStatMod(ID,true,10);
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

        parentPlayer.overdriveHealsInstead.Modify(odHealMod,
            givenStatus);
    }
}
