/*
 * Adds a multiplicative heal modifier of 0.4 to the owner's heal modifier stat while the item is
 * active. Activate and Deactivate pass true or false for the same modifier instance, so removal
 * targets exactly what was added.
 */
using UnityEngine;

public class DoctorPrescription : Item {

    #region ITEM_VARIABLES
    public static string staticID = "DoctorPrescription";

    private NumVarStatMod healMod;
    #endregion

    public DoctorPrescription() {
        ID = staticID;
        category = Category.Defense;
        combineOnly = true;
        healMod = new NumVarStatMod(ID, 0.4f, 10, VarStatModType.Multiplicative, false, false);
    }

    public override void Activate() {
        SetModStatus(true);
    }

    public override void Deactivate() {
        SetModStatus(false);
    }

    private void SetModStatus(bool givenStatus) {
        // With no owner, nothing changes, so activating an unowned item does nothing.
        if(parentEntity != null) {
            parentEntity.health.healModifierStat.Modify(healMod, givenStatus);
        }
    }
}
