/*
 * A rock projectile that first rises from its spawn point toward an offset position and waits out
 * a delay. It then enables its hit and wall colliders and flies along targetVector. Update and
 * FixedUpdate skip the base projectile until the delay completes. On reset it leaves debris and a
 * dust sound where it stopped.
 */
using UnityEngine;

public class EarthShot : Projectile
{
    static GameObject prefab;
    public static GameObject Prefab
    { get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/EarthShot.prefab")); } }
    public float riseTime = 0.2f;
    public float delayTime = 0.30f;

    int riseStopwatchID;
    int delayStopwatchID;
    bool riseCompleted;
    bool delayCompleted;
    public Vector2 spawnOffset;
    Vector2 spawnPosition;
    public Vector2 targetVector;

    public override void Start()
    {
        base.Start();
        spawnPosition = transform.position;
        // Turns the relative offset into an absolute rise target. For example, spawn (2,0) with
        // offset (0,1) rises to (2,1).
        spawnOffset += spawnPosition;
        riseStopwatchID = ChaosStopwatch.Begin(riseTime);
        delayStopwatchID = ChaosStopwatch.Begin(delayTime);
    }

    public override void Update()
    {
        if (delayCompleted)
        {
            base.Update();
        }
    }

    public override void FixedUpdate()
    {
        if (!delayCompleted)
        {
            delayCompleted = ChaosStopwatch.Check(delayStopwatchID);
            // The position follows the rise stopwatch's fraction of the way from spawnPosition to
            // the target.
            transform.position = Vector2.Lerp(spawnPosition, spawnOffset, ChaosStopwatch.GetTimePercentage(riseStopwatchID));
            if (delayCompleted)
            {
                ReleaseProjectile();
            }
        }
        else
        {
            base.FixedUpdate();
        }
    }

    public override void ResetProjectile()
    {
        // Reuses spawnPosition to hold the final location, which places the debris and the
        // randomly pitched sound.
        spawnPosition = transform.position;
        PoolManager.GetPoolItem<RockDebrisEmitter>()
                .EmitSingle(2, spawnPosition, RockDebrisEmitter.SmallCircleFastExplosionOverride);
        SoundManager.PlayAudioWithDistance("EarthDust", spawnPosition, overridePitch: Random.Range(1.1f, 1.2f));
        base.ResetProjectile();
    }

    void ReleaseProjectile()
    {
        moveVector = targetVector;
        attackBox.GetComponent<Collider2D>().enabled = true;
        // Knockback is forced along the release direction.
        attackBox.knockbackOverwriteVector = moveVector;
        wallCollider.enabled = true;
    }
}
