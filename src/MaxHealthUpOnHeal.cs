/*
 * Item that raises the player's max health by 3 each time they receive a positive heal, up to a
 * total of 75. The running total lives in a static dictionary keyed by player ID. Unequipping and
 * re-equipping within a run therefore restores the total instead of starting from zero. A run
 * reset clears it.
 */
using System.Collections.Generic;
using UnityEngine;

public class MaxHealthUpOnHeal : Item
{
    #region Statics.

    public static string staticID = "MaxHealthUpOnHeal";

    /// <summary>
    /// Shared by all instances, keyed by playerID. Each instance reads and writes its player's
    /// total through HealthModValue.
    /// </summary>
    private static Dictionary<int, float> idHealthDict = new Dictionary<int, float>();

    private static void OnRunReset()
    {
        idHealthDict.Clear();
    }

    #endregion

    private NumVarStatMod healthMod;
    private int maxIncrease = 75;
    private int healthIncrease = 3;
    private int parentID = -1;

    private float HealthModValue
    {
        // A player with no entry yet counts as 0.
        get { return idHealthDict.ContainsKey(parentID) ? idHealthDict[parentID] : 0; }
        set
        {
            idHealthDict[parentID] = value;
            healthMod.modValue = value;
        }
    }

    public MaxHealthUpOnHeal()
        : base()
    {
        ID = staticID;
        category = Item.Category.Defense;

        // The handler is static, so removing it before adding keeps one subscription however many
        // instances are built.
        GameController.runResetEventHandlers -= OnRunReset;
        GameController.runResetEventHandlers += OnRunReset;

        healthMod = new NumVarStatMod(ID, 0, 10, VarStatModType.Additive, false, false);
    }

    public override void Activate()
    {
        SetEventHandlers(true);
    }

    public override void Deactivate()
    {
        SetEventHandlers(false);
    }

    private void SetEventHandlers(bool givenStatus)
    {
        if (!SetParentAsPlayer())
            return;
        // Must be set before ApplyHealthMod, because HealthModValue is looked up by this ID.
        parentID = parentPlayer.playerID;

        //Apply the mod.
        ApplyHealthMod(givenStatus);

        parentPlayer.health.healEnterEventHandlers -= OnHealEvent;
        if (givenStatus)
            parentPlayer.health.healEnterEventHandlers += OnHealEvent;
    }

    private void ApplyHealthMod(bool givenStatus, int givenValue = 0)
    {
        if (givenStatus)
            HealthModValue = Mathf.Min(HealthModValue + givenValue, maxIncrease);
        // Called on every heal as well as on equip, so the stat is modified again with the updated
        // value.
        parentPlayer.health.healthStat.Modify(healthMod, givenStatus);
    }

    private void OnHealEvent(ref int givenValue)
    {
        // Heals of zero or less add nothing.
        if (parentPlayer != null && givenValue > 0)
            ApplyHealthMod(true, healthIncrease);
    }
}
