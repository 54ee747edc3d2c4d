/*
 * Grants a held player a short burst of reduced cooldowns when damage leaves health at or below
 * the health bar's blink threshold. A damage event only sets a flag. The next health change checks
 * the threshold and may call ActivatePowerup, which applies cdMod to all cooldown stats, resets
 * cooldowns and starts a coroutine that runs the 5-second duration and 60-second cooldown
 * stopwatches. The stopwatches, itemActive and healthReqMet together decide the item bar state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FreeCooldownsAtLowHealth : Item
{
    public static string staticID = "FreeCooldownsAtLowHealth";

    private ChaosQuickStopwatch durationStopwatch = new ChaosQuickStopwatch(5f);
    private ChaosQuickStopwatch cooldownStopwatch = new ChaosQuickStopwatch(60f);
    private bool itemHeld = false;
    private bool itemActive = false;
    private bool damageTakenOnFrame = false;
    private bool healthReqMet = false;
    private float healthThreshold = 0;
    private NumVarStatMod cdMod;

    public FreeCooldownsAtLowHealth()
    {
        ID = staticID;
        category = Category.Misc;

        healthThreshold = PlayerStatusBar.healthBlinkThreshold;
        cdMod = new NumVarStatMod(ID, -0.95f, 10, VarStatModType.Multiplicative);
    }

    public override void Activate()
    {
        if (!SetParentAsPlayer() || parentPlayer.health == null)
            return;

        itemHeld = true;
        UpdateItemBar(ItemStatusBar.ItemState.Disabled);

        // Setting the damage flag here means the first health change after pickup can trigger the
        // powerup if health is already low.
        OnTakeDamage(null, null);

        parentPlayer.health.takeDamageEventHandlers -= OnTakeDamage;
        parentPlayer.health.takeDamageEventHandlers += OnTakeDamage;
        parentPlayer.health.healthStat.statChangedEventHandlers -= OnHealthChange;
        parentPlayer.health.healthStat.statChangedEventHandlers += OnHealthChange;
    }

    public override void Deactivate()
    {
        itemHeld = false;
        RemoveFromItemBar();

        parentPlayer.health.takeDamageEventHandlers -= OnTakeDamage;
        parentPlayer.health.healthStat.statChangedEventHandlers -= OnHealthChange;

        DeactivatePowerup();
    }

    public void ActivatePowerup()
    {
        // While the item is held, a running 60-second cooldown blocks a second trigger.
        if (itemHeld && cooldownStopwatch.IsRunning)
            return;

        itemActive = true;

        SetItemBarStatus();
        StatManager.ModifyAllStatData(cdMod, parentSkillCategory, "cooldown", IgnoreStatusConditional, true);
        parentEntity.StartCoroutine(StartDurationTimer());

        if (SetParentAsPlayer())
        {
            parentPlayer.ResetPlayerCooldowns();
            parentPlayer.overdriveEffects.Burst(40, false, true);
        }
    }

    public void DeactivatePowerup()
    {
        // While held, this returns during the 5-second duration, so only the coroutine ends the
        // effect; Deactivate clears itemHeld first so dropping the item removes the mod at once.
        if (itemHeld && durationStopwatch.IsRunning)
            return;

        itemActive = false;

        SetItemBarStatus();
        StatManager.ModifyAllStatData(cdMod, parentSkillCategory, "cooldown", IgnoreStatusConditional, false);
    }

    private void OnHealthChange()
    {
        healthReqMet = parentPlayer.health.HealthPercentage <= healthThreshold;
        SetItemBarStatus();

        // Only a health change that follows a damage event can activate the powerup, and clearing
        // the flag makes one hit lead to one check.
        if (!damageTakenOnFrame)
            return;

        damageTakenOnFrame = false;

        if (parentPlayer == null || parentPlayer.health == null)
            return;

        if (!itemActive && healthReqMet)
            ActivatePowerup();
    }

    private void OnTakeDamage(AttackInfo givenInfo, Entity givenEnt = null)
    {
        damageTakenOnFrame = true;
    }

    private void SetItemBarStatus()
    {
        if (!itemHeld)
            return;
        else if(itemActive)
            UpdateItemBar(ItemStatusBar.ItemState.Active);
        else if (!healthReqMet || cooldownStopwatch.IsRunning)
            UpdateItemBar(ItemStatusBar.ItemState.Disabled);
        else
            UpdateItemBar(ItemStatusBar.ItemState.Ready);
    }

    /// <summary>
    /// Example: triggered at t=0, the mod is removed near t=5 once the duration stopwatch stops,
    /// and near t=60 the bar is refreshed to Ready or Disabled depending on current health.
    /// </summary>
    private IEnumerator StartDurationTimer()
    {
        cooldownStopwatch.IsRunning = true;
        durationStopwatch.IsRunning = true;

        while (durationStopwatch.IsRunning)
        {
            yield return null;
        }

        DeactivatePowerup();

        while (cooldownStopwatch.IsRunning)
        {
            yield return null;
        }

        SetItemBarStatus();
    }
}
