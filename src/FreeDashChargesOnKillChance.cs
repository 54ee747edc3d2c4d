/*
 * Gives charge-based dash skills a temporary override of their maximum charges on a random share
 * of valid kills. HandleKillEvent rolls the chance and starts BoostDashCharges. That coroutine
 * marks the 3.5-second stopwatch running and applies chargeMod through Player.ModifySkills to each
 * dash skill that uses charges. It then waits for the stopwatch to stop and removes the mod. The
 * item bar shows Active while the stopwatch runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FreeDashChargesOnKillChance : ModWithKills
{
    public static string staticID = "FreeDashChargesOnKillChance";

    private NumVarStatMod chargeMod;
    private int chargeIncrease = 99;
    private float activationChance = 0.2f;
    private ChaosQuickStopwatch durationStopwatch = new ChaosQuickStopwatch(3.5f);
    private bool itemHeld = false;

    public FreeDashChargesOnKillChance()
    {
        ID = staticID;
        category = Category.Misc;

        chargeMod = new NumVarStatMod(ID, chargeIncrease, 10, VarStatModType.Override);
    }

    public override void Activate()
    {
        base.Activate();

        itemHeld = true;
        SetItemBarStatus();
    }

    public override void Deactivate()
    {
        base.Deactivate();

        itemHeld = false;
        SetItemBarStatus();
    }

    private void SetItemBarStatus()
    {
        if (!itemHeld)
            RemoveFromItemBar();
        else if (durationStopwatch.IsRunning)
            UpdateItemBar(ItemStatusBar.ItemState.Active);
        else
            UpdateItemBar(ItemStatusBar.ItemState.Ready);
    }

    public override void HandleKillEvent(Entity givenEntity)
    {
        // Random.value lies in [0, 1], so a roll above 0.2 skips about 80% of kills; kills during
        // an active boost never restart or extend it.
        if (durationStopwatch.IsRunning || Random.value > activationChance || !IsValidKill(givenEntity))
            return;

        parentEntity.StartCoroutine(BoostDashCharges());
    }

    private IEnumerator BoostDashCharges()
    {
        durationStopwatch.IsRunning = true;

        SetModStatus(true);
        SetItemBarStatus();

        while (durationStopwatch.IsRunning)
        {
            yield return null;
        }

        SetModStatus(false);
        SetItemBarStatus();
    }

    private void SetModStatus(bool givenStatus)
    {
        Player.ModifySkills(parentPlayer, IsChargeDashConditional, ApplyChargeMod, givenStatus);
    }

    private bool IsChargeDashConditional(Player.SkillState givenSkill)
    {
        return givenSkill != null && givenSkill.isChargeSkill && givenSkill.isDash;
    }

    private void ApplyChargeMod(Player.SkillState givenSkill, bool givenStatus)
    {
        givenSkill.cooldownRef.maxChargeStat.Modify(chargeMod, givenStatus);

        // Enabling resets the skill's cooldown; disabling instead starts its cooldown timer,
        // passing the same chargeIncrease used to build chargeMod.
        if (givenStatus)
            givenSkill.cooldownRef.Reset();
        else
            givenSkill.StartCooldownTimer(chargeIncrease, true);
    }
}
