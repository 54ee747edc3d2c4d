/*
 * Restores a tenth of the owner's modified maximum health each time a loading screen finishes. It
 * does this by keeping OnLoadComplete subscribed to the loading screen's completion event while
 * the item is active.
 */
using UnityEngine;

public class DoctorVial : Item {

    #region ITEM_VARIABLES
    public static string staticID = "DoctorVial";
    float healPercentage = 0.1f;
    #endregion

    public DoctorVial() {
        ID = staticID;
        category = Category.Misc;
        combineOnly = true;
    }

    public override void Activate() {
        SetEventHandlers(true);
    }

    public override void Deactivate() {
        SetEventHandlers(false);
    }

    private void SetEventHandlers(bool givenStatus) {
        // Unsubscribing first keeps at most one subscription, so repeated Activate calls never
        // heal twice for one load.
        GameController.loadingScreen.loadCompleteEventHandlers -= OnLoadComplete;
        if(givenStatus) {
            GameController.loadingScreen.loadCompleteEventHandlers += OnLoadComplete;
        }
    }

    private void OnLoadComplete() {
        if(parentEntity == null || parentEntity.health == null) {
            return;
        }

        // Example: a modified health stat of 95 restores ceil(9.5) = 10. Rounding up means any
        // positive stat heals at least 1.
        parentEntity.health.RestoreHealth(
                                          Mathf.CeilToInt(healPercentage * parentEntity.health.healthStat.ModifiedValue), 
                                          true, 
                                          true, 
                                          false, 
                                          true);
    }
}
