/*
 * A projectile that first circles a followed transform, speeding up and widening its orbit over a
 * windup, then flies straight once Release is called. Awake turns its circle colliders off, so
 * nothing is hit while it orbits, and Release turns them back on. Release also sets the flight
 * direction and knockback. Update orbits only while it is unreleased and has a follow target.
 * FixedUpdate ramps the orbit until the windup stopwatch started in Start completes. In ultimate
 * mode, each ResetProjectile also fires a full ring of ice shards outward.
 */
using System;
using Chaos.AnimatorExtensions;
using UnityEngine;

public class WaterBarrage : Projectile
{
    public bool clockwise = true;
    [HideInInspector]
    public float windupTime = 2f;
    [HideInInspector]
    public Transform followTrans;

    private static GameObject prefab;
    private Movement movement;
    private CircleCollider2D[] circCols;
    private int windupStopwatchID;
    private float windupLerpValue;
    private bool windupComplete;
    private float maxOrbitSpeed = 5f;
    private float maxOrbitRadius = 2.5f;
    private float minOrbitRadius = 1f;
    /// <summary>
    /// Left at its default of zero, so the windup ramps the orbit speed up from a standstill.
    /// </summary>
    private float minOrbitSpeed;
    private bool released;

    private int ultSpawnCount = 12;

    [HideInInspector]
    public bool isUltimate;
    private int ultSpawnSeed;
    private Vector2 ultVector;
    private static GameObject ultPrefab;
    private IceShard currentIS;

    public static GameObject Prefab
    {
        get
        {
            // Loaded on first access and cached in a static field shared by every instance.
            return prefab ?? (prefab = ChaosBundle.Get(@"Assets/Prefabs/Projectiles/WaterBarrage.prefab"));
        }
    }

    public override void Awake()
    {
        // The ice shard prefab is loaded once for the type and reused by the ultimate ring in
        // ResetProjectile.
        if(ultPrefab == null)
        {
            ultPrefab = ChaosBundle.Get(@"Assets/Prefabs/Projectiles/IceArrow.prefab");
        }
        base.Awake();
        movement = GetComponent<Movement>();
        circCols = GetComponentsInChildren<CircleCollider2D>();
        // Colliders stay off until Release, so the orbiting projectile cannot hit anything.
        EnableColliders(false);
    }

    public override void Start()
    {
        base.Start();
        if(followTrans != null)
        {
            // The offset from the follow target to this object sets the starting orbit angle, so
            // the orbit begins where the projectile spawned.
            movement.InitOrbitAngle((transform.position - followTrans.position).normalized, clockwise);
        }
        windupStopwatchID = ChaosStopwatch.Begin(windupTime, false);
        if (isUltimate)
            anim.Play("Frozen");
        PlayParticleEffect();
    }

    public override void Update() 
    {
        // Orbiting continues after the windup ends and stops only at Release; with no follow
        // target, the base flight update runs even before release.
        if (!released && followTrans != null)
        {
            movement.OrbitTarget(followTrans.position);
        }
        else
        {
            base.Update();
            // Passing through walls is allowed only for the first 12.5% of the flight time, then
            // turned off.
            if (goThroughWalls && ChaosStopwatch.GetTimePercentage(flyStopwatchID) > 0.125f)
            {
                goThroughWalls = false;
            }
        }
    }

    public override void FixedUpdate()
    {   
        // Windup example: with windupTime 2, at one second the progress is 0.5, giving orbit speed
        // 2.5 and radius 1.75; once the windup completes or the projectile is released, base
        // physics runs instead.
        if(!released && !windupComplete)
        {
            windupComplete = ChaosStopwatch.Check(windupStopwatchID);
            windupLerpValue = ChaosStopwatch.GetTimePercentage(windupStopwatchID);
            movement.orbitSpeed = Mathf.Lerp(minOrbitSpeed, maxOrbitSpeed, windupLerpValue);
            movement.orbitRadius = Mathf.Lerp(minOrbitRadius, maxOrbitRadius, windupLerpValue);
        }
        else
        {
            base.FixedUpdate();
        }
    }

    public override void ResetProjectile()
    {
        base.ResetProjectile();
        PlayParticleEffect();
        if(isUltimate)
        {
            // A random starting index rotates the ring, and the loop then steps through 12
            // consecutive circle positions from it.
            ultSpawnSeed = UnityEngine.Random.Range(0, ultSpawnCount);
            for (int i = 0; i < ultSpawnCount; i++)
            {
                ultVector = Globals.GetCirclePositionVector(ultSpawnCount, ultSpawnSeed + i);
                currentIS = Globals.ChaosInst<IceShard>(ultPrefab, transform.parent, transform.position);
                // Every shard copies this projectile's attack info, and its knockback is pushed
                // along its own outward direction.
                currentIS.attackBox.SetAttackInfo(attackBox.atkInfo);
                currentIS.moveSpeed = 25f;
                currentIS.flyTime = 0.15f;
                currentIS.PointIceShard(ultVector, true);
                currentIS.ReleaseIceShard(ultVector);
                currentIS.attackBox.knockbackOverwriteVector = ultVector;
            }
        }
    }

    public void Release(Vector3 givenLocation)
    {
        released = true;
        // A normalized direction toward the given point; knockback is set to match it, so hits
        // push along the flight line.
        moveVector = (givenLocation - transform.position).normalized;
        attackBox.knockbackOverwriteVector = moveVector;
        RefreshFlightTime(false);
        EnableColliders(true);
        if (isUltimate)
            PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(5, transform.position);
        else
            PoolManager.GetPoolItem<WaterHitEffect>().EmitSingle(1, transform.position + (Vector3)moveVector, null, Globals.GetRotationVector(-moveVector));
    }

    public void EnableColliders(bool status = true)
    {
        for (int i = 0; i < circCols.Length; i++)
        {
            circCols[i].enabled = status;
        }
    }

    private void PlayParticleEffect()
    {
        if (isUltimate)
            PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(30, transform.position);
        else
            PoolManager.GetPoolItem<ParticleEffect>("WaterExplosion").Emit(1, transform.position);
    }

}
