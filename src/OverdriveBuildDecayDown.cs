/// <summary>
/// While held by a player, this item applies an Override mod of value 0 to overdriveBuildDecayRate,
/// and Deactivate removes it. Both calls do nothing unless SetParentAsPlayer succeeds.
/// </summary>
public class OverdriveBuildDecayDown : Item
{
    public static string staticID = "OverdriveBuildDecayDown";

    private NumVarStatMod odDecayMod;

    public OverdriveBuildDecayDown()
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

        parentPlayer.overdriveBuildDecayRate.Modify(odDecayMod,givenStatus);
    }
}
