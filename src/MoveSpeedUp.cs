/*
 * Item that multiplies the holder's move speed by a 0.12 multiplicative mod while equipped. It
 * applies the mod on equip and removes it on unequip. Nothing happens if the item has no parent
 * entity.
 */
using UnityEngine;

public class MoveSpeedUp : Item
{
    #region Statics.

    public static string staticID = "MoveSpeedUp";

    #endregion

    private NumVarStatMod speedMod;

    public MoveSpeedUp()
        : base()
    {
        ID = staticID;
        category = Item.Category.Defense;

        speedMod = new NumVarStatMod(ID, 0.12f, 10, VarStatModType.Multiplicative, false, false);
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
        if (parentEntity != null)
            parentEntity.movement.moveSpeedStat.Modify(speedMod, givenStatus);
    }
}
