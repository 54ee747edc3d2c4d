/*
 * Item that raises the player's max health by 2 each time the holder takes real damage, up to a
 * total of 75. Setting activateOnActual makes the OnTakeDamageItem base subscribe
 * OnTakeDamageActual. The running total sits in a static dictionary keyed by player ID, so it
 * survives re-equipping within a run and is cleared on run reset. The equip hooks only reload the
 * stored value into the mod.
 */
using System.Collections.Generic;
using UnityEngine;

public class MaxHealthUpOnTakeDamage : OnTakeDamageItem
{
    #region Statics.

    public static string staticID = "MaxHealthUpOnTakeDamage";

    /// <summary>
    /// One total per playerID, shared by every instance of this item.
    /// </summary>
    private static Dictionary<int, float> idHealthDict = new Dictionary<int, float>();

    private static void OnRunReset()
    {
        idHealthDict.Clear();
    }

    #endregion
    
    private NumVarStatMod healthMod;
    private int maxIncrease = 75;
    private int healthIncrease = 2;
    private int parentID = -1;

    private float HealthModValue
    {
        get { return idHealthDict.ContainsKey(parentID) ? idHealthDict[parentID] : 0; }
        set
        {
            idHealthDict[parentID] = value;
            healthMod.modValue = value;
        }
    }

    public MaxHealthUpOnTakeDamage()
        : base()
    {
        ID = staticID;
        category = Item.Category.Defense;

        // Must be set before Activate runs, since the base class reads it when deciding which
        // damage event to subscribe to.
        activateOnActual = true;

        // Removing before adding the static handler avoids stacking a subscription per constructed
        // instance.
        GameController.runResetEventHandlers -= OnRunReset;
        GameController.runResetEventHandlers += OnRunReset;

        healthMod = new NumVarStatMod(ID, 0, 10, VarStatModType.Additive, false, false);
    }

    /// <summary>
    /// Called when there is a change in item equip.
    /// </summary>
    public override void Activate()
    {
        // The base call subscribes the damage handler, and SetModStatus then applies the stored
        // bonus.
        base.Activate();

        SetModStatus(true);
    }

    public override void Deactivate()
    {
        base.Deactivate();

        SetModStatus(false);
    }

    public override void OnTakeDamageActual(AttackInfo givenAtkInfo, Entity givenEnt)
    {
        // Hits with no damage, and hits whose skillID contains "Status", add nothing.
        if (parentPlayer == null || givenAtkInfo == null || givenAtkInfo.damage <= 0 || givenAtkInfo.skillID.Contains("Status"))
            return;

        // Example: 37 qualifying hits give 74; the 38th gives min(76, 75) = 75.
        ApplyHealthMod(true, healthIncrease);
    }

    private void SetModStatus(bool givenStatus)
    {
        if (!SetParentAsPlayer())
            return;
        // Must be set before ApplyHealthMod, because HealthModValue looks up its total by this ID.
        parentID = parentPlayer.playerID;

        //Apply the mod.
        ApplyHealthMod(givenStatus);
    }

    private void ApplyHealthMod(bool givenStatus, int givenValue = 0)
    {
        if (givenStatus)
            HealthModValue = Mathf.Min(HealthModValue + givenValue, maxIncrease);
        parentPlayer.health.healthStat.Modify(healthMod, givenStatus);
    }
}
