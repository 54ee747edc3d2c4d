/*
 * A projectile that sits still with its colliders off until an optional delay runs out, then
 * bursts debris and flies at the speed the prefab was configured with. SetReleaseVars supplies the
 * direction and delay and must run before Start, because Start reads the delay. Until release,
 * Update withholds all base projectile updates.
 */
using UnityEngine;

public class EarthCascade : Projectile
{
    static ParticleSystemOverride _shootEffectOverride;

    static ParticleSystemOverride ShootEffectOverride
    {
        // Built once on first access and shared by every instance.
        get => _shootEffectOverride ?? (_shootEffectOverride = new ParticleSystemOverride
        {
            startColor = new Color(1f, 1f, 1f, 0.25f),
            startLifetime = 0.15f
        });
    }

    static GameObject prefab;
    public static GameObject Prefab
    { get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/EarthCascade.prefab")); } }

    Collider2D[] colliders;
    float releaseDelay;
    float releaseMoveSpeed = 1f;
    int releaseStopwatchID = -1;
    bool released;

    public override void Awake()
    {
        base.Awake();
        colliders = GetComponentsInChildren<Collider2D>();
        EnableColliders(false);
        // Captures the prefab speed before Start zeroes it, so that release can restore it.
        releaseMoveSpeed = moveSpeed;
    }

    public override void Start()
    {
        base.Start();
        moveSpeed = 0;
        if (releaseDelay > 0)
        {
            releaseStopwatchID = ChaosStopwatch.Begin(releaseDelay);
        }
    }

    public override void Update()
    {
        if (!released)
        {
            if (ChaosStopwatch.Check(releaseStopwatchID))
            {
                released = true;
                PoolManager.GetPoolItem<RockBurstDirectionalEffect>("RockBurstDirectionalEffect")
                     .EmitSingle(RockDebrisType.Dark, 1, transform.position, localEulerAngles: Globals.GetRotationVector(moveVector));
                ReleaseProjectile();
            }
            else
            {
                // Returning here skips base.Update entirely, so the base projectile does not
                // update while it waits.
                return;
            }
        }
        base.Update();
    }

    public override void ResetProjectile()
    {
        base.ResetProjectile();
        PoolManager.GetPoolItem<RockBurstDirectionalEffect>("RockBurstDirectionalEffect")
                 .EmitSingle(RockDebrisType.Dark, 1, transform.position);
    }

    public void SetReleaseVars(Vector2 givenVector, float givenDelay = 0)
    {
        moveVector = givenVector;
        if (givenDelay > 0)
        {
            releaseDelay = givenDelay;
        }
    }

    void ReleaseProjectile()
    {
        InitTimers();
        moveSpeed = releaseMoveSpeed;
        EnableColliders();
        SoundManager.PlayAudioWithDistance("EarthDust", transform.position);
    }

    void EnableColliders(bool status = true)
    {
        foreach (Collider2D col in colliders)
        {
            col.enabled = status;
        }
    }
}
