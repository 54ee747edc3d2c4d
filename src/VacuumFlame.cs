/*
 * A fire projectile that charges before launch and then drains its charge in timed damage pulses
 * at the point of impact. Unreleased, it sets a warm emitter's rate from currentCharge/maxCharge.
 * On release, it enables its colliders, sets damage to baseDamage times charge, and scales speed
 * by the charge fraction. A target hit, or a reset while flying, stops it in place, enlarges the
 * attack radius, raises the attack level to 2, and starts six fire vortex effects plus an interval
 * stopwatch. Each Ready interval spends one charge and briefly enables the attack collider. When
 * the stopwatch is Done, the projectile hides, puffs smoke and is destroyed a second later.
 * Projectile collisions trade damage and recompute the charge.
 */
using UnityEngine;

public class VacuumFlame : Projectile
{
    private static GameObject prefab;

    public static GameObject Prefab {
        get {
            return prefab ?? (prefab = ChaosBundle.Get ("Assets/Prefabs/Projectiles/VacuumFlame.prefab"));
        }
    }

    /// Component fields
    protected VortexParticleEffect[] fireVortexEffects;
    protected Vector2[] fireVortexAngles;
    private CircleCollider2D[] circCols;
    public ParticleSystem warmEmitter;
    private ParticleSystem.EmissionModule warmEmitMod;
    private CircleCollider2D attackCollider;

    /// Damage fields
    [HideInInspector]
    public int baseDamage;

    /// Release fields
    private bool releaseVarsSet;

    /// Charge field
    [HideInInspector]
    public int maxCharge = 10;
    [HideInInspector]
    public bool released;
    [HideInInspector]
    public int currentCharge;
    private float LerpValue { get { return (float)currentCharge/(float)maxCharge; } }
    private float chargeProgress;
    [HideInInspector]
    public bool fullyCharged;

    /// Collision fields
    private bool targetHit;
    private float hitDelay = 0.125f;
    private int hitStopwatchID;
    private bool destroyQueued;


    public override void Awake()
    {
        base.Awake();
        fireVortexEffects = new VortexParticleEffect[6];
        fireVortexAngles = new Vector2[6];

        for (int i = 0; i < fireVortexEffects.Length; i++)
            fireVortexAngles[i] = Vector2.one * 120 * i;

        circCols = GetComponentsInChildren<CircleCollider2D> ();
        attackCollider = attackBox.GetComponent<CircleCollider2D> ();
        // Colliders stay off while charging; SetReleaseVars turns them on.
        EnableColliders (false);

        warmEmitMod = warmEmitter.emission;
    }

    // 1. Calls base.Start
    public override void Start()
    {
        base.Start();

        attackBox.attackCollisionEventHandlers += OnTargetHit;
    }

    // 2. Calls base.Update after initial Charge mechanic
    public override void Update()
    {
        // Charging
        if (!released)
        {
            chargeProgress = LerpValue;
            // Exact equality, so only currentCharge == maxCharge (for example 10/10) counts as
            // fully charged.
            fullyCharged = chargeProgress == 1f;
            HandleChargeProgress (chargeProgress);
        }
        else
        {
            if (!releaseVarsSet)
            {
                releaseVarsSet = true;
                SetReleaseVars ();
                // Runs once, using the last charging value. A charge of 5/10 halves the speed, and
                // a release before any charging Update leaves chargeProgress at 0, so speed
                // becomes 0.
                moveSpeed *= chargeProgress;
            }

            // After a hit the base update is skipped, so the projectile stays at the impact point.
            if (!targetHit)
                base.Update();
        }
    }

    // 3. Maintains hitstop, damage loss, and destroy mechanic
    public override void FixedUpdate()
    {
        base.FixedUpdate();

        if (targetHit && !destroyQueued)
        {
            // The stopwatch begun in OnTargetHit drives this: Ready on each pulse, Running between
            // pulses, and Done when the pulses run out.
            switch (ChaosStopwatch.CheckInterval(hitStopwatchID))
            {
                case StopwatchState.Ready:
                    currentCharge--;
                    SoundManager.PlayAudioWithDistance("FireWallStart", transform.position);
                    // fullyCharged was fixed during charging, but currentCharge may have been
                    // reset by OnProjectileCollision, so only a full charge that drains to exactly
                    // 0 here explodes.
                    if (fullyCharged && currentCharge == 0)
                    {
                        attackBox.ChangeAttackInfoLevel(3);
                        FireExplosion.SpawnExplosion(transform.position, 2f, 1f, 100, 100);
                        SoundManager.PlayAudioWithDistance("CombustionWaveEnd", transform.position, null, 24f, -1f, 1f);
                    }
                    // The collider is on only in the Ready step and off while Running, so each
                    // interval hits once.
                    attackCollider.enabled = true;
                    break;
                case StopwatchState.Running:
                    attackCollider.enabled = false;
                    break;
                case StopwatchState.Done:
                    ResetProjectile();
					break;
            }
        }
    }

    public override void OnProjectileCollision(Collider2D other, Projectile otherProjectile, bool doCalculations=true)
    {
        if (doCalculations)
        {
            // Example: this projectile at 50 and the other at 30 gives delta 20. The other drops
            // to -20 and this keeps 20. Passing false makes a VacuumFlame on the other side skip
            // this subtraction.
            var delta = calculatedDamage - otherProjectile.calculatedDamage;
            otherProjectile.calculatedDamage -= calculatedDamage;
            calculatedDamage = delta;
            otherProjectile.OnProjectileCollision (other, this, false);
        }

        if (calculatedDamage > 10)
        {
            // Charge is rebuilt from the remaining damage, rounded up: 20 damage with baseDamage 6
            // gives 4.
            currentCharge = Mathf.CeilToInt((float)calculatedDamage/(float)baseDamage);
            otherProjectile.calculatedDamage = 0;
        }
        else
        {
            // At 10 or less the projectile loses all charge and damage, and the ordinary collision
            // handling runs.
            currentCharge = 0;
            calculatedDamage = 0;
            HandleCollision(other);
        }

        collidedProjectiles.Add (otherProjectile);
    }

    public override void ResetProjectile()
    {
        // A flying projectile that is reset starts the impact sequence instead of vanishing;
        // otherwise the destruction path runs.
        if (!targetHit && released)
            OnTargetHit(null);
        else
        {
            // Guards the teardown so that repeated resets during the final second do nothing.
            if (destroyQueued)
                return;
            
            destroyQueued = true;
            warmEmitter.Stop ();
			projectileSpriteRenderer.enabled = false;
            projectileLight.SetActive (false);
            for (int i = 0; i < fireVortexEffects.Length; i++)
            {
                if (fireVortexEffects[i] == null)
                    continue;

                fireVortexEffects [i].Stop ();
            }
            ParticleEffect smokeEmitter = PoolManager.GetPoolItem<ParticleEffect> ("SmokeEmitter");
            // Smoke bursts at four local corners, 1.2 up or down and 1 left or right, plus one at
            // the centre.
            smokeEmitter.Emit (4, transform.TransformPoint (Vector3.up * 1.2f + Vector3.left), SmokeEmitter.SmokeMedOverride);
            smokeEmitter.Emit (4, transform.TransformPoint (Vector3.up * 1.2f + Vector3.right), SmokeEmitter.SmokeMedOverride);
            smokeEmitter.Emit (4, transform.TransformPoint (Vector3.down * 1.2f + Vector3.right), SmokeEmitter.SmokeMedOverride);
            smokeEmitter.Emit (4, transform.TransformPoint (Vector3.down * 1.2f + Vector3.left), SmokeEmitter.SmokeMedOverride);
            smokeEmitter.Emit (4, transform.position, SmokeEmitter.SmokeMedOverride);
            attackCollider.enabled = false;
            moveSpeed = 0f;
            // The object stays visible for one second of lingering effects before it is removed.
            Destroy (gameObject, 1f);
        }
    }

    public void EnableColliders(bool status = true)
    {
        for (int i = 0; i < circCols.Length; i++)
        {
            circCols [i].enabled = status;
        }
    }

    private void HandleChargeProgress(float givenValue)
    {
        // Maps 0–1 charge to 0–80 particles per second, truncated; half charge gives 40.
        warmEmitMod.rateOverTime = (int)Mathf.Lerp (0, 80, givenValue);
    }

    private void SetReleaseVars()
    {
        EnableColliders (true);
        // For example, baseDamage 6 and a charge of 10 give 60 damage.
        calculatedDamage = baseDamage * currentCharge;
    }

    // When collider hits something
    private void OnTargetHit(Collider2D col)
    {
        // Also reached from ResetProjectile with a null collider; the flag makes the impact setup
        // run only once.
        if (targetHit)
            return;

        targetHit = true;
        moveSpeed = 0f;
        wallCollider.enabled = false;
        attackCollider.enabled = false;
        // The interval count is currentCharge at impact, so a higher charge means more pulses
        // before Done.
        hitStopwatchID = ChaosStopwatch.Begin(0f, true, hitDelay, currentCharge);
        attackBox.ChangeAttackInfoLevel (2);
        (attackBox.collider as CircleCollider2D).radius = 2.5f;
        ignoreProjectileCollisions = true;

        for (int i = 0; i < fireVortexEffects.Length; i++)
        {
            fireVortexEffects [i] = PoolManager.GetPoolItem <VortexParticleEffect>("FireVortexEffect");
            VortexParticleEffect vorPartEff = fireVortexEffects [i];
            vorPartEff.startAngleRange = fireVortexAngles [i];
            vorPartEff.rotationTime = 0.5f;
            // The first three vortices start at once and the last three after a 0.25 offset.
            vorPartEff.Play (transform, i < 3 ? 0f : 0.25f);
        }
    }
}
