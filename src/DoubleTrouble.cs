/*
 * Cursed item that, while active, adds a multiplicative modifier of 1 to the owner's damage-taken
 * stat. Through modDict it also adds a multiplicative 1 to skill damage and -0.5 to overdrive
 * progress across the owner's skill category.
 */
using System.Collections.Generic;

public class DoubleTrouble : Item {

    #region ITEM_VARIABLES
    public static string staticID = "DoubleTrouble";

    NumVarStatMod damageMod;
    /// <summary>
    /// Maps stat field names to modifiers, so one ModifyAllStatData call covers both fields.
    /// </summary>
    Dictionary<string, NumVarStatMod> modDict;
    #endregion

    public DoubleTrouble() {
        ID = staticID;
        category = Category.Offense;
        isCursed = true;
        damageMod = new NumVarStatMod(ID, 1f, 10, VarStatModType.Multiplicative, false, false);
        // The same damageMod instance serves both the damage-taken stat and the skill damage
        // field, so changing its value changes both.
        modDict = new Dictionary<string, NumVarStatMod> { {"damage", damageMod},
                                                          {"overdriveProgressMultiplier", new NumVarStatMod(ID, -0.5f,
                                                                                                            10,
                                                                                                            VarStatModType.
                                                                                                            Multiplicative,
                                                                                                            false, false)}};
    }

    public override void Activate() {
        SetModStatus(true);
    }

    public override void Deactivate() {
        SetModStatus(false);
    }

    //Sets bonus status
    private void SetModStatus(bool givenStatus) {
        // Without an owner, neither the damage-taken change nor the skill stat changes are
        // applied.
        if(parentEntity == null) {
            return;
        }

        parentEntity.health.damageTakenStat.Modify(damageMod, givenStatus);
        StatManager.ModifyAllStatData(modDict, parentSkillCategory, IgnoreStatusConditional, givenStatus);
    }
}
