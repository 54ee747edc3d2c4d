/*
 * Base for items whose powerup switches on or off with the player's health percentage. On equip it
 * checks at once and then re-checks every time the health stat reports a change. The powerup
 * switches only on a transition, and subclasses react by overriding ActivatePowerup and
 * DeactivatePowerup. The activated flag is shared with subclasses.
 */
using UnityEngine;

public class ModWithHP : Item
{
    protected NumVarStatMod statMod;
    /// <summary>
    /// True while the powerup is on; subclasses may also read and clear it.
    /// </summary>
    protected bool activated;

    protected IntComparisonType comparisonType;
    /// <summary>
    /// Compared against HealthPercentage, so it is a fraction, e.g. 0.2 for 20%.
    /// </summary>
    protected float HPThreshold = 0.1f;

    public override void Activate()
    {
        if (!SetParentAsPlayer())
            return;

        // Checked immediately so a holder already in range gets the powerup without waiting for a
        // stat change.
        CheckActivatePowerup();

        parentPlayer.health.healthStat.statChangedEventHandlers -= CheckActivatePowerup;
        parentPlayer.health.healthStat.statChangedEventHandlers += CheckActivatePowerup;
    }

    public override void Deactivate()
    {
        if (!SetParentAsPlayer())
            return;

        // Called whether or not the powerup is on, so subclasses' DeactivatePowerup must tolerate
        // that.
        DeactivatePowerup();
        parentPlayer.health.healthStat.statChangedEventHandlers -= CheckActivatePowerup;
    }

    public virtual void CheckActivatePowerup()
    {
        if (parentPlayer == null || parentPlayer.health == null)
            return;

        // The powerup is switched on only when it is off and health is in range, and switched off
        // only when it is on and health is out of range.
        bool inRange = comparisonType == 0 && parentPlayer.health.HealthPercentage == HPThreshold || comparisonType == IntComparisonType.LessThan && parentPlayer.health.HealthPercentage < HPThreshold || comparisonType == IntComparisonType.GreaterThan && parentPlayer.health.HealthPercentage > HPThreshold || comparisonType == IntComparisonType.LessThanEquals && parentPlayer.health.HealthPercentage <= HPThreshold || comparisonType == IntComparisonType.GreaterThanEquals && parentPlayer.health.HealthPercentage >= HPThreshold || comparisonType == IntComparisonType.NotEquals && parentPlayer.health.HealthPercentage != HPThreshold;
        if (!activated && inRange)
            ActivatePowerup();
        else if (activated && !inRange)
            DeactivatePowerup();
    }

    public virtual void ActivatePowerup()
    {
        activated = true;
    }

    public virtual void DeactivatePowerup()
    {
        activated = false;
    }
}
