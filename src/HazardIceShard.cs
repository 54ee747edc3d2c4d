/*
 * Fires an ice shard from spawnVector along attackVector. Windup creates the shard at spawnVector
 * + attackVector, points and shows it, and pauses its flight stopwatch. Activation resumes the
 * stopwatch, releases the shard with speed and flight time set, then drops the reference.
 * Deactivation resets a shard that was wound up but never released.
 */
using UnityEngine;

public class HazardIceShard : Hazard
{
    private IceShard currentIS;
    public Vector2 spawnVector;
    public Vector2 attackVector;
    private bool altSkillLevel;
    public float attackSpeed = 20f;
    public float attackRange = 10f;

    public override void Start()
    {
        base.Start();
        spawnVector = transform.position;
    }

    public override void OnWindup()
    {
        currentIS = Globals.ChaosInst<IceShard>(IceShard.Prefab, transform, spawnVector + attackVector);
        currentIS.attackBox.SetAttackInfo(Hazard.hazardSkillCategory, skillID, altSkillLevel ? 2 : 1);
        currentIS.attackBox.knockbackOverwriteVector = attackVector;
        currentIS.PointIceShard(attackVector, true);
        currentIS.Show();
        ChaosStopwatch.Pause(currentIS.flyStopwatchID);
        // The level is toggled after use, so shards alternate 1, 2, 1, and so on.
        altSkillLevel = !altSkillLevel;
    }

    public override void OnActivated()
    {
        // No shard is held if activation comes without a windup or after a release.
        if (currentIS == null)
        {
            return;
        }
        ChaosStopwatch.Resume(currentIS.flyStopwatchID);
        currentIS.ReleaseIceShard(attackVector);
        currentIS.moveSpeed = attackSpeed;
        // Flight time is range over speed; the defaults 10 / 20 give 0.5 seconds.
        currentIS.flyTime = attackRange / attackSpeed;
        currentIS.RefreshFlightTime(false);
        currentIS = null;
    }

    public override void OnDeactivated()
    {
        if (currentIS != null)
        {
            currentIS.ResetProjectile();
        }
    }
}
