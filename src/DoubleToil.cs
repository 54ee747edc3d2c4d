/// <summary>
/// Cursed item that, while active, adds a multiplicative modifier of 1 to the owner's damage-taken
/// stat and a multiplicative modifier of -0.5 to every cooldown field in the owner's skill
/// category. SetModStatus applies or withdraws both together.
/// </summary>
public class DoubleToil : Item {

    #region ITEM_VARIABLES
    public static string staticID = "DoubleToil";

    private NumVarStatMod damageMod;
    private NumVarStatMod cdMod;
    #endregion

    public DoubleToil() {
        ID = staticID;
        category = Category.Offense;
        isCursed = true;
        damageMod = new NumVarStatMod(ID, 1f, 10, VarStatModType.Multiplicative, false, false);
        cdMod = new NumVarStatMod(ID, -0.5f, 10, VarStatModType.Multiplicative, false, false);
    }

    public override void Activate() {
        SetModStatus(true);
    }

    public override void Deactivate() {
        SetModStatus(false);
    }

    //Enables/disables bonus
    private void SetModStatus(bool givenStatus) {
        if(parentEntity == null) {
            return;
        }

        parentEntity.health.damageTakenStat.Modify(damageMod, givenStatus);
        // Which cooldown entries change is decided by IgnoreStatusConditional.
        StatManager.ModifyAllStatData(cdMod, parentSkillCategory, "cooldown", IgnoreStatusConditional, givenStatus);
    }
}
