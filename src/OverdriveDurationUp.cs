/// <summary>
/// While held by a player, this item applies an Override mod of value 0 to
/// overdriveActiveDecayRate, and Deactivate removes it. Both calls do nothing unless the parent is
/// a player.
/// </summary>
public class OverdriveDurationUp : Item
{
    public static string staticID = "OverdriveDurationUp";

    private NumVarStatMod odDecayMod;

    public OverdriveDurationUp()
    {
        ID = staticID;
        category = Item.Category.Misc;
        odDecayMod = new NumVarStatMod(ID,0f,10,VarStatModType.Override,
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
        if(!SetParentAsPlayer())
        {
            return;
        }

        parentPlayer.overdriveActiveDecayRate.Modify(odDecayMod,givenStatus);
    }
}
