/*
 * Tracks one skill cooldown by holding ChaosStopwatch IDs rather than times, so every time query
 * goes through the stopwatch. A plain cooldown is ready once its charging flag clears; a charge
 * skill is ready when it has a stored charge and its delay stopwatch is not running. Durations
 * come from StatData when present, otherwise from a stored value.
 */
using UnityEngine;

public class Cooldown {

    public string ID;
    public int remainingTimeStopwatchID = -1;
    private float maxTime = 1f;
    private bool isCharging;
    public bool queueCDPing;
    public bool isChargeSkill;
    public NumVarStat maxChargeStat;
    public int chargeCount;
    public float chargeDelayTime;
    public int delayStopwatchID;
    public StatData statData;
    public Player.SkillState skillState;

    public Cooldown() {
        ID = string.Empty;
        remainingTimeStopwatchID = -1;
        delayStopwatchID = -1;
        chargeDelayTime = 0;
        MaxTime = 1;
    }

    public Cooldown(string givenID, float givenMaxTime, StatData givenData = null, Player.SkillState givenSkill = null) {
        ID = givenID;
        remainingTimeStopwatchID = -1;
        delayStopwatchID = -1;
        chargeDelayTime = 0;
        // Runs before statData is assigned, so the given time is always stored, though the getter
        // ignores it whenever statData is set.
        MaxTime = givenMaxTime;
        statData = givenData;
        skillState = givenSkill;
    }

    // Properties for UI to access
    public float RemainingTime {
        get { return ChaosStopwatch.GetRemainingTime(remainingTimeStopwatchID); }
    }

    public float TimePercentage {
        get { return ChaosStopwatch.GetTimePercentage(remainingTimeStopwatchID); }
    }

    public bool Ready {
        get { return isChargeSkill ? !OnChargeDelay && chargeCount > 0 : !IsCharging; }
    }

    public bool IsCharging {
        // Latches: once ChaosStopwatch.Check returns true for the stopwatch, the flag drops to
        // false and stays false until set again.
        get { return isCharging = (isCharging) ? isCharging = (!ChaosStopwatch.Check(remainingTimeStopwatchID)) : false; }
        set { isCharging = value; }
    }

    public int MaxChargeCount {
        // Rounds the stat up, so a modified value of 2.1 gives 3 charges.
        get { return Mathf.CeilToInt(maxChargeStat.ModifiedValue); }
        set { maxChargeStat = new NumVarStat(value, true); }
    }

    public int ChargesMissing {
        get { return MaxChargeCount - chargeCount; }
    }

    public bool OnChargeDelay {
        get { return isChargeSkill && !ChaosStopwatch.Check(delayStopwatchID); }
    }

    public float RemainingDelayTime {
        get { return ChaosStopwatch.GetRemainingTime(delayStopwatchID); }
    }

    public float TotalChargePercentage {
        // With 2 of 3 charges and the current recharge half done: (0.5 + 2) / 3 ≈ 0.83.
        get { return (TimePercentage + chargeCount) / MaxChargeCount; }
    }

    public float MaxTime {
        get { return statData != null ? (skillState == null ? statData.GetValue<float>("cooldown", -1) : statData.GetValue<float>("cooldown", skillState.currentLevel)) : maxTime; }
        set { if (statData == null) { maxTime = value; } }
    }

    public void Reset() {
        ChaosStopwatch.Stop(remainingTimeStopwatchID);
        remainingTimeStopwatchID = -1;
        ChaosStopwatch.Stop(delayStopwatchID);
        delayStopwatchID = -1;

        if (isChargeSkill) { chargeCount = MaxChargeCount; }
    }

    public void ReduceRemainingTime(float givenValue) {
        ChaosStopwatch.ReduceTimeRemaining(remainingTimeStopwatchID, givenValue);
    }
}
