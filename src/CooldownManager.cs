using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CooldownManager {
    // Public. Not that it should matter.
    public Dictionary<string, Cooldown> cooldowns;

    // Callbacks
    public StartCDEventHandler startCDEventHandlers;
    public StartChargeEventHandler startChargeEventHandlers;

    public CooldownManager() { cooldowns = new Dictionary<string, Cooldown>(); }

    // Reset cooldowns
    public void ResetCooldown(string cooldownID)
    { cooldowns[cooldownID].Reset(); }

    // Resets all cooldowns
    public void ResetCooldowns()
    { foreach (Cooldown cooldown in cooldowns.Values) { cooldown.Reset(); } }

    // Checks for cooldown, returns whether it's ready to use or not.
    public bool CheckCooldown(string cooldownID)
    { return (cooldowns.ContainsKey(cooldownID)) ? cooldowns[cooldownID].Ready : false; }

    // Returns the remaining time of this cooldown
    public float GetRemainingTime(string cooldownID)
    { return (cooldowns.ContainsKey(cooldownID)) ? cooldowns[cooldownID].RemainingTime : 0; }

    // Gets the max time for this cooldown ID
    public float GetMaxTime(string cooldownID) {
        return (cooldowns.ContainsKey(cooldownID)) ? cooldowns[cooldownID].MaxTime : 0;
    }

    // Returns how far along the total charge is
    // Does not take delay into account, so a skill that has just had its delay lost will be at a touch above its current position
    public float GetTotalChargeSkillProgress(string cooldownID) {
        if (!cooldowns.ContainsKey(cooldownID) || !cooldowns[cooldownID].isChargeSkill) { return 0; }

        Cooldown cd = cooldowns[cooldownID];
        // Returns exactly 1 when full, since the running stopwatch percentage would otherwise push
        // the value past or short of it.
        return (cd.chargeCount == cd.MaxChargeCount) ? 1 : cooldowns[cooldownID].TotalChargePercentage;
    }

    // StartChargeCounter(string cooldownID)
    // Only for charge skills, just here for robustness
    public IEnumerator StartChargeCounter(string cooldownID) {
        if (!cooldowns.ContainsKey(cooldownID)) { yield break; }

        Cooldown cd = cooldowns[cooldownID];
        // Keeps the time left on a charge already in progress instead of restarting it at full
        // length.
        float remainingTime = (cd.IsCharging) ? ChaosStopwatch.GetRemainingTime(cd.remainingTimeStopwatchID) : cd.MaxTime;

        ChaosStopwatch.Stop(cd.remainingTimeStopwatchID);
        // Restarts as an interval stopwatch that repeats once per missing charge.
        cd.remainingTimeStopwatchID = ChaosStopwatch.Begin(remainingTime, true, cd.MaxTime, cd.ChargesMissing, 0);
        cd.IsCharging = true;

        // Only start counting the delay if we're partially recharged (we want to charge up to full incase our charge count is
        // Bigger than 1, but less than max and we don't want it to regenerate the delay knocking us down if we're already charged)
        if (cd.chargeCount > 0 && cd.chargeDelayTime > 0) {
            cd.delayStopwatchID = ChaosStopwatch.Begin(cd.chargeDelayTime, false, 0f, 0, 0);
        }

        // A later call replaces the stopwatch ID, which ends this loop so only one counter adds
        // charges.
        int currentStopwatchID = cd.remainingTimeStopwatchID;
        while (currentStopwatchID == cd.remainingTimeStopwatchID) {
            switch (ChaosStopwatch.CheckInterval(cd.remainingTimeStopwatchID, true)) {
                case StopwatchState.Running:
                    break;
                case StopwatchState.Ready:
                    // Going from zero to one charge queues the ready ping.
                    if (cd.chargeCount == 0) {
                        cd.queueCDPing = true;
                    }
                    ++cd.chargeCount;
                    break;
                case StopwatchState.Done:
                    yield break;
            }

            yield return null;
        }
    }

    // A useful function that lowers a skills cooldown by reductionAmount seconds
    public void LowerCoolDownTimer(string cooldownID, float reductionAmount, Player player = null, bool showCooldownPing = true) {
        if (cooldowns.ContainsKey(cooldownID)) {
            cooldowns[cooldownID].ReduceRemainingTime(reductionAmount);
            if (player != null && showCooldownPing) { player.hud.MiscPing("HourglassUI"); }
        }
    }

    // Goes through all cooldown times and lowers the remaining time left if allowed
    public void LowerAllCoolDownTimers(float reductionAmount, Player player = null, bool showCooldownPing = true) {
        foreach (string id in cooldowns.Keys) {
            // Passes no player, so each call skips its own ping and only one ping is shown below.
            LowerCoolDownTimer(id, reductionAmount);
        }

        if (showCooldownPing && player != null) { player.hud.MiscPing("HourglassUI"); }
    }

    // StartCooldownTimer(string cooldownID)
    // This starts a timer that the UI uses to figure out where it is when it's counting down.
    // The cooldownOverride is useful in cases where the cooldown of a skill might get changed
    public void StartCooldownTimer(string cooldownID, float cooldownOverride = -1) {
        if (!cooldowns.ContainsKey(cooldownID)) { return; }
        // Only a positive override replaces MaxTime; the default -1 falls back to it.
        cooldowns[cooldownID].remainingTimeStopwatchID = ChaosStopwatch.Begin((cooldownOverride > 0) ? cooldownOverride : cooldowns[cooldownID].MaxTime, false, 0f, 0, 0);
        cooldowns[cooldownID].IsCharging = true;
        AnnounceStartCDEvent(cooldownID);
    }

    public void Add(string givenID, float givenTime, StatData givenData = null, Player.SkillState givenSS = null) {
        // Replaces any existing cooldown with the same ID, dropping its stopwatch IDs and charges.
        cooldowns[givenID] = new Cooldown(givenID, givenTime, givenData, givenSS);
    }

    public void AnnounceStartCDEvent(string cooldownID) {
        if (startCDEventHandlers != null) { startCDEventHandlers(cooldownID); }
    }
    public void AnnounceStartChargeEvent(string cooldownID) {
        if (startChargeEventHandlers != null) { startChargeEventHandlers(cooldownID); }
    }

    public delegate void StartCDEventHandler(string cooldownID);
    public delegate void StartChargeEventHandler(string cooldownID);
}
