/*
 * A charged wind projectile that turns into a pulsing vortex when it hits. Before release, the
 * charge fraction currentCharge over maxCharge sets how strongly the trailing effect emits. On the
 * first update after release, damage is fixed as baseDamage times the charge, and speed is scaled
 * by the fraction. The first target hit, or the first reset after release, stops the ball and
 * starts an interval stopwatch. Each Ready tick of that stopwatch spends one charge and re-enables
 * the attack collider, and Done resets it. That second reset stops every effect and destroys the
 * object after a second.
 */
using System;
using UnityEngine;

public class WindBall : Projectile
{
    [HideInInspector]
    public int maxCharge = 10;
    [HideInInspector]
    public int currentCharge = 5;

    private static GameObject prefab;
    private static ParticleSystemOverride _airVortexOverride0;

    private CircleCollider2D[] circCols;
    [HideInInspector]
    public int baseDamage;
    private bool releaseVarsSet;
    [HideInInspector]
    public bool released;
    private float chargeProgress;
    [HideInInspector]
    public bool fullyCharged;

    private bool targetHit;
    private int hitStopwatchID;
    private float hitDelay = 0.125f;
    private float impactRadius = 4f;

    private bool destroyQueued;

    private CircleCollider2D attackCollider;
    private ParticleEffect windBallSmallEffect;
    private ParticleEffect airSpinnerBurstEffect;

    private ParticleEffect windTwirlEffect;
    /// <summary>
    /// Sized by the constant below: slot 0 is the centre burst, and slots 1 to 6 form a ring.
    /// </summary>
    private ParticleEffect[] windBallEffects = new ParticleEffect[windEffectCount];
    private const int windEffectCount = 7;
    private Vector2 effectRandomSeed;
    private Vector2 effectPosition;
    private float effectDistance;

    private AudioSource loopAudio;

    public static GameObject Prefab
    {
        get
        {
            return prefab ?? (prefab = ChaosBundle.Get(@"Assets/Prefabs/Projectiles/WindBall.prefab"));
        }
    }

    private static ParticleSystemOverride AirVortexOverride0
    {
        get
        {
            if(_airVortexOverride0 == null)
            {
                // Built once and shared, giving half-transparent vortex particles with a
                // half-second lifetime.
                _airVortexOverride0 = new ParticleSystemOverride()
                {
                    startColor = new Color(1, 1, 1, .5f),
                    startLifetime = .5f,
                };
            }
            return _airVortexOverride0;
        }
    }

    private float LerpValue
    {
        // Float casts avoid integer division: 5 of 10 charges gives 0.5.
        get { return (float)currentCharge / (float)maxCharge; }
    }

    public void EnableColliders(bool status = true)
    {
        for (int i = 0; i < circCols.Length; i++)
        {
            circCols[i].enabled = status;
        }
    }

    public override void Awake()
    {
        base.Awake();
        attackCollider = attackBox.transform.GetComponent<CircleCollider2D>();
        circCols = GetComponentsInChildren<CircleCollider2D>();
        EnableColliders(false);
    }

    public override void Start()
    {
        base.Start();
        // Attack box hits route into OnTargetHit, which starts the vortex.
        attackBox.attackCollisionEventHandlers += OnTargetHit;
        windBallSmallEffect = PoolManager.GetPoolItem<ParticleEffect>("WindBallSmallEffect");
        windBallSmallEffect.reqFollowTrans = true;
        windBallSmallEffect.Play(40, transform.position, followTransform: transform);
    }

    public override void Update()
    {
        if (!released)
        {
            chargeProgress = LerpValue;
            // True only when currentCharge equals maxCharge; only then do vortex particles and the
            // closing burst play.
            fullyCharged = chargeProgress == 1;
            HandleChargeProgress(chargeProgress);
        }
        else
        {
            if (!releaseVarsSet)
            {
                // Runs once, on the first update after release, using the charge fraction last
                // computed before it; a fraction of 0.5 halves moveSpeed.
                releaseVarsSet = true;
                SetReleaseVars();
                moveSpeed *= chargeProgress;
            }
            // After a hit, the base movement update is skipped so the vortex stays in place.
            if(!targetHit)
                base.Update();
        }
    }

    public override void FixedUpdate()
    {
        base.FixedUpdate();
        if (targetHit)
        {
            // While Running, the attack collider is off and the loop sound plays. Each Ready tick
            // re-enables the collider, so targets are struck in pulses. With maxCharge 10 and a
            // full charge, the tick that takes the charge from 10 to 9 emits floor(0.5)=0
            // particles. The tick that reaches 0 emits 5, then ends the sound and fires a
            // WindBurst.
            switch (ChaosStopwatch.CheckInterval(hitStopwatchID))
            {
                case StopwatchState.Running:
                    attackCollider.enabled = false;
                    loopAudio = SoundManager.PlayIfNotPlaying("TornadoLoop", loopAudio, transform);
                    break;
                case StopwatchState.Ready:
                    currentCharge--;
                    attackCollider.enabled = true;
                    if (fullyCharged)
                    {
                        PoolManager.GetPoolItem<ParticleEffect>("AirVortex").Emit((int)Mathf.FloorToInt((maxCharge - currentCharge) * 0.5f), transform.position, AirVortexOverride0, Vector3.zero);
                        if (currentCharge == 0)
                        {
                            SoundManager.PlayAudioWithDistance("TornadoEnd", transform.position);
                            WindBurst.CreateBurst(transform.position, attackBox.atkInfo.skillCategory, attackBox.atkInfo.skillID, 3, attackCollider.radius);
                        }
                    }
                    break;
                case StopwatchState.Done:
                    ResetProjectile();
                    break;
            }
        }
    }

    public override void OnProjectileCollision(Collider2D other, Projectile otherProjectile, bool doCalculations = true)
    {
        if (doCalculations)
        {
            // Damages cancel: this at 50 against another at 20 leaves this at 30 and the other at
            // -30. Above 10 the ball keeps flying, with its charge rebuilt from the remainder,
            // e.g. 30 over a baseDamage of 5 gives 6.
            int atkDif = calculatedDamage - otherProjectile.calculatedDamage;
            otherProjectile.calculatedDamage -= calculatedDamage;
            calculatedDamage = atkDif;
            // The other projectile is told of the collision with calculations off, so the
            // subtraction is not applied twice.
            otherProjectile.OnProjectileCollision(other, this, false);
        }
        if (calculatedDamage > 10)
        {
            currentCharge = Mathf.CeilToInt(calculatedDamage / baseDamage);
            otherProjectile.calculatedDamage = 0;
        }
        else
        {
            currentCharge = 0;
            calculatedDamage = 0;
            HandleCollision(other);
        }
        collidedProjectiles.Add(otherProjectile);
    }

    public override void ResetProjectile()
    {
        // The first reset of a released ball that has not hit anything turns it into a vortex
        // instead of removing it.
        if (!targetHit && released)
        {
            OnTargetHit();
        }
        else
        {
            // Guards against repeated resets while destruction is already queued.
            if (destroyQueued)
                return;

            destroyQueued = true;
            if (windBallSmallEffect != null)
                windBallSmallEffect.Stop();
            if (windTwirlEffect != null)
                windTwirlEffect.Stop();
            for (int i = 0; i < windEffectCount; i++)
            {
                if (windBallEffects[i] != null)
                    windBallEffects[i].Stop();
            }
            attackCollider.enabled = false;
            moveSpeed = 0f;
            Destroy(gameObject, 1f);
            if (loopAudio != null)
                loopAudio.Stop();
            loopAudio = null;
            SoundManager.PlayAudioWithDistance("WindArrowStart", transform.position, overrideVol: SoundManager.StandardPitchRange);
        }
    }

    private void SetReleaseVars()
    {
        EnableColliders();
        // E.g. 5 charges at a baseDamage of 4 gives 20 damage.
        calculatedDamage = baseDamage * currentCharge;
    }

    private void OnTargetHit(Collider2D col = null)
    {
        // Only the first hit starts the vortex; later attack box events are ignored.
        if (targetHit)
            return;

        targetHit = true;
        moveSpeed = 0f;
        PoolManager.GetPoolItem<DustEmitter>().EmitCircle(150, 2, emitPosition: transform.position);
        effectRandomSeed = UnityEngine.Random.insideUnitCircle.normalized;
        effectPosition = transform.position;
        // The ring radius scales with charge but is clamped: a fraction of 0.2 gives 0.5, raised
        // to 1, and a full charge gives 2.5.
        effectDistance = Mathf.Clamp(LerpValue * 2.5f, 1, 2.5f);
        for (int i = 0; i < windEffectCount; i++)
        {
            windBallEffects[i] = PoolManager.GetPoolItem<ParticleEffect>("WindBallEffect");
            if (i == 0)
            {
                windBallEffects[0].Play(25, effectPosition);
            }
            else
            {
                // The six ring puffs sit at circle positions rotated by a random direction, so the
                // pattern varies each hit.
                windBallEffects[i].Play(10, effectPosition + (Globals.GetRotatedCircleVector(6, i, effectRandomSeed) * effectDistance),
                                        ParticleEffectOverrides.StartColorAlpha0p25);
            }
        }
        windTwirlEffect = PoolManager.GetPoolItem<ParticleEffect>("WindTwirlEffect");
        windTwirlEffect.Play(3, transform.position);
        // The remaining charge goes to the stopwatch, and FixedUpdate counts currentCharge down on
        // each Ready tick.
        hitStopwatchID = ChaosStopwatch.Begin(hitDelay * 0.5f, true, hitDelay, currentCharge);
        // The attack radius grows from 2 to 4 with the charge fraction at the moment of impact.
        SetAttackAndEmitVars(LerpValue);
        windBallSmallEffect.Stop();
        attackBox.ChangeAttackInfoLevel(2);
        // Once it is a vortex, other projectiles no longer interact with it.
        ignoreProjectileCollisions = true;
        SoundManager.PlayAudioWithDistance("WindArrowEnd", transform.position, overrideVol: 0.8f);
    }

    private void HandleChargeProgress(float givenValue)
    {
        // Emission rises from 2 to 80 with the charge fraction; a fraction of 0.5 gives 41.
        windBallSmallEffect.emissionMod.rateOverTime = (int)Mathf.Lerp(2, 80, givenValue);
    }

    private void SetAttackAndEmitVars(float givenValue)
    {
        attackCollider.radius = Mathf.Lerp(2, 4, givenValue);
    }

}
