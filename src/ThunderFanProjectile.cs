/*
 * A lightning projectile that decelerates from its starting speed to 3 along a quadratic curve
 * timed by an externally supplied stopwatch. On reset it plays a small lightning burst. If it is
 * empowered and empTrans is closer than 16 units with a clear line past upper walls and obstacles,
 * it also spawns a LightningStream at its final position. That stream carries this projectile's
 * attack info at level 2 and targets empTrans.
 */
using UnityEngine;

public class ThunderFanProjectile : Projectile
{
    private static GameObject prefab;
    public static GameObject Prefab {
        get {
            return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/ThunderFanProjectile.prefab"));
        }
    }

    /// Speed fields
    [HideInInspector]
    public int speedStopwatchID = -1;
    private float speedLerpValue;
    private float maxSpeed;
    private float minSpeed = 3f;
    private bool speedLerpComplete;

    /// Capability fields
    public bool isEmpowered;
    [HideInInspector]
    public Transform empTrans;
    private LightningStream currentLS;
    private Vector2 currentPosition;
    private float maxDistance = 16f;

    // Actually only startup things
    public override void Start()
    {
        base.Start ();
        // Starting speed is captured after base.Start and becomes the top of the slowdown range.
        maxSpeed = moveSpeed;
    }

    public override void FixedUpdate()
    {
        base.FixedUpdate();

        if (!speedLerpComplete)
        {
            speedLerpValue = ChaosStopwatch.GetTimePercentage (speedStopwatchID);
            speedLerpComplete = speedLerpValue >= 1f;
            // Squaring makes the slowdown late-heavy. With a start speed of 15, at 50% the factor
            // is 0.25 and the speed is 12.
            moveSpeed = Mathf.Lerp (maxSpeed, minSpeed, speedLerpValue * speedLerpValue);
        }
    }

    public override void ResetProjectile()
    {
        base.ResetProjectile();
        currentPosition = transform.position;

        PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(2, currentPosition);
        SoundManager.PlayAudioWithDistance("LightningBurst", transform.position);

        // The cheaper null and distance checks run before the line-of-sight cast.
        if (isEmpowered && empTrans != null
                        && Vector2.Distance(currentPosition, empTrans.position) < maxDistance
                        && Entity.HasLineOfSight(currentPosition, empTrans.position, maxDistance,
                                                 ChaosCollisions.layerUpperWallAndObst))
        {
            currentLS = Globals.ChaosInst<LightningStream>(LightningStream.Prefab, transform.parent, currentPosition);
            // The level is raised before the info is copied, so the stream receives the level 2
            // values.
            attackBox.ChangeAttackInfoLevel(2);
            currentLS.attack.SetAttackInfo(attackBox.atkInfo);
            currentLS.hitCount = 1;
            currentLS.targetTrans = empTrans;
        }
    }
}
