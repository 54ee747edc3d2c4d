/*
 * Cursed item that lowers the holder's max health with a multiplicative stat mod while equipped,
 * and heals 2 health at a time while health is at or below 20%. ModWithHP watches health and calls
 * ActivatePowerup or DeactivatePowerup only when the threshold is crossed. ActivatePowerup starts
 * the Regen coroutine, which keeps healing until the shared activated flag clears or the holder
 * dies.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Decrease max HP and regen 2 HP per tick while HP is at 20% or lower
/// </summary>
public class MaxHPDownRegenAtLowHP : ModWithHP
{
    #region Statics.

    public static string staticID = "MaxHPDownRegenAtLowHP";

    #endregion

    private ChaosQuickStopwatch regenStopwatch = new ChaosQuickStopwatch(1.25f);
    private int regenPerTick = 2;

    public MaxHPDownRegenAtLowHP()
        : base()
    {
        ID = staticID;
        category = Item.Category.Defense;

        isCursed = true;

        comparisonType = IntComparisonType.LessThanEquals;
        HPThreshold = 0.2f;

        statMod = new NumVarStatMod(ID, -0.4f, 10, VarStatModType.Multiplicative, false, false);
    }

    public override void Activate()
    {
        // Set before base.Activate, which may find health already in range and switch the bar to
        // Active; setting Disabled afterwards would overwrite that.
        UpdateItemBar(ItemStatusBar.ItemState.Disabled);

        base.Activate();

        SetModStatus(true);
    }

    public override void Deactivate()
    {
        base.Deactivate();

        // Runs after base.Deactivate, whose DeactivatePowerup sets the bar to Disabled, so the
        // entry ends up removed rather than disabled.
        RemoveFromItemBar();

        SetModStatus(false);
    }

    private void SetModStatus(bool givenStatus)
    {
        if (parentEntity != null)
            parentEntity.health.healthStat.Modify(statMod, givenStatus);
    }

    public override void ActivatePowerup()
    {
        // Started before base.ActivatePowerup sets activated. Unity runs the coroutine up to its
        // first yield at once, and Regen exits immediately if activated is already true.
        parentEntity.StartCoroutine(Regen());

        base.ActivatePowerup();
        UpdateItemBar(ItemStatusBar.ItemState.Active);
    }

    public override void DeactivatePowerup()
    {
        base.DeactivatePowerup();

        UpdateItemBar(ItemStatusBar.ItemState.Disabled);
    }

    private IEnumerator Regen()
    {
        if (activated)
            yield break;

        activated = true;
        while (activated)
        {
            // Clearing activated on death ends this loop and lets a later threshold crossing start
            // a fresh one.
            if (parentEntity == null || parentEntity.health == null || parentEntity.health.healthStat.CurrentValue <= 0 || parentEntity.fsm.currentState.name.Contains("Dead"))
            {
                activated = false;
                yield break;
            }

            // A heal happens only when the stopwatch is idle, so there is at most one heal per
            // stopwatch run, not one per frame.
            if (!regenStopwatch.IsRunning)
            {
                regenStopwatch.IsRunning = true;
                parentEntity.health.RestoreHealth(regenPerTick);
            }

            yield return null;   
        }
    }
}
