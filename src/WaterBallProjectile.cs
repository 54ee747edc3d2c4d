/*
 * Controls a charged water ball. Before release, Update scales sprite, speed, knockback, hit
 * radius and particles by currentCharge / maxCharge and keeps the base update from moving it; on
 * release it enables colliders and multiplies damage by the charge. The first target or wall
 * contact starts a repeating stopwatch: each interval reopens the attack box for one hit and
 * spends a charge, and when it finishes the projectile resets. Reset detaches the particles and,
 * for a fully charged ball, spawns a WaterBomb. Projectile clashes subtract damage both ways and
 * recompute the remaining charge.
 */
using UnityEngine;

public class WaterBallProjectile : Projectile {
    private static GameObject prefab;

    private CircleCollider2D[] circCols;
    private Vector3 spriteMin = new Vector3(0.125f, 0.125f, 1);
    private Vector3 spriteMax = Vector3.one;
    private Vector3 spriteScale;
    private CircleCollider2D attackCollider;
    private float hitDelay = 0.05f;
    private ParticleSystem partSys;
    private ParticleSystem.ShapeModule partSysShapeMod;
    private ParticleSystem.EmissionModule partSysEmitMod;
    private int baseDamage;
    private bool releaseVarsSet;

    [HideInInspector] public bool released;
    [HideInInspector] public int maxCharge;
    [HideInInspector] public int currentCharge;
    private float chargeProgress;

    [HideInInspector] public bool targetHit;
    private bool hitWall;
    [HideInInspector] public int hitStopwatchID;

    private WaterBomb currentWB;

    /// <summary>
    /// Charge fraction; 3 of 5 gives 0.6.
    /// </summary>
    private float LerpValue {
        get { return (float) currentCharge / (float) maxCharge; }
    }

    public static GameObject Prefab {
        get { return prefab ??= ChaosBundle.Get("Assets/Prefabs/Projectiles/WaterBall.prefab"); }
    }

    public override void Awake() {
        base.Awake();

        circCols = GetComponentsInChildren<CircleCollider2D>();
        // Colliders stay off during charging and are enabled on the first update after release.
        EnableColliders(false);
        Hide();
    }

    public override void Start() {
        base.Start();

        partSys = transform.Find("WaterEmitter").GetComponent<ParticleSystem>();
        partSysShapeMod = partSys.shape;
        partSysEmitMod = partSys.emission;
        // Damage at Start is kept as the per-charge unit for the release multiply and clash
        // recalculation.
        baseDamage = calculatedDamage;
        attackBox.attackCollisionEventHandlers += OnTargetHit;
        attackCollider = attackBox.collider as CircleCollider2D;
    }

    public override void Update() {
        if (!released) {
            chargeProgress = LerpValue;
            // At progress 0.6, scale is 0.125 + 0.875 * 0.6 = 0.65 and speed becomes 21.
            spriteScale = Vector3.Lerp(spriteMin, spriteMax, chargeProgress);
            projectileSprite.transform.localScale = spriteScale;
            anim.speed = Mathf.Lerp(0.5f, 2f, chargeProgress);
            moveSpeed = Mathf.Lerp(15, 25, chargeProgress);
            attackBox.knockbackMultiplierOverride = Mathf.Lerp(15, 30, chargeProgress);
            attackCollider.radius = Mathf.Lerp(0.5f, 1.25f, chargeProgress);
            partSysEmitMod.rateOverTime = spriteScale.x * 100f;
            partSysShapeMod.radius = Mathf.Lerp(0.5f, 1.25f, chargeProgress);

            if (!projectileSpriteRenderer.enabled) {
                Show();
            }

            // Returning early skips base.Update, so the ball does not fly while charging.
            return;
        }

        if (!releaseVarsSet) {
            releaseVarsSet = true;
            EnableColliders();
            // Set once on release: baseDamage 10 with charge 3 deals 30.
            calculatedDamage = baseDamage * currentCharge;
        }

        base.Update();
    }

    public override void FixedUpdate() {
        base.FixedUpdate();

        if (targetHit) {
            // Ready ticks reopen the attack box and spend a charge, Running ticks close it, and
            // Done ends the projectile, so one ball lands several hits.
            switch (ChaosStopwatch.CheckInterval(hitStopwatchID, true)) {
                case StopwatchState.Ready:
                    attackBox.gameObject.SetActive(true);
                    currentCharge--;

                    // Against a wall there is no target, so each tick plays its own spark and
                    // splash.
                    if (hitWall) {
                        PoolManager.GetPoolItem<HitSparkEmitter>().EmitSingle(HitSparkType.Small, transform.position, transform.position, null);
                        SoundManager.PlayAudioWithDistance("ImpactWater", transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
                    }

                    break;
                case StopwatchState.Running:
                    attackBox.gameObject.SetActive(false);
                    break;
                case StopwatchState.Done:
                    ResetProjectile();
                    break;
            }
        }
    }

    public override void ResetProjectile() {
        partSys.Stop();
        // The emitter is detached and destroyed after a second so its particles can fade after the
        // projectile goes.
        partSys.transform.SetParent(null);
        Destroy(partSys.gameObject, 1f);

        var partShape = partSysShapeMod.radius;
        WaterDropEmitter.EmitCircle(transform.position, 2, 18, partShape);
        SoundManager.PlayAudioWithDistance("WaterArcBasic", transform.position, null, 24f, -1f, Random.Range(0.85f, 0.95f));

        base.ResetProjectile();

        // Only a released ball at full charge turns into a WaterBomb carrying the level-2 attack
        // info.
        if (released && chargeProgress >= 1f) {
            attackBox.gameObject.SetActive(false);
            attackBox.ChangeAttackInfoLevel(2);
            currentWB = Globals.ChaosInst<WaterBomb>(WaterBomb.Prefab, transform.parent, transform.position);
            currentWB.attack.SetAttackInfo(attackBox.atkInfo);
            currentWB.initiateOnStart = true;
            currentWB.baseFlightTime = 0f;
        }
    }

    public override void HandleWallCollision(Collider2D other) {
        if (!hitWall) {
            // Stops the ball at the wall and changes its knockback settings before the repeated
            // hits begin.
            updateVelocity = false;
            rigidbody2D.velocity = Vector2.zero;

            attackBox.knockbackMultiplierOverride = -1;
            attackBox.atkInfo.knockbackMultiplier = -5;
            attackBox.atkInfo.knockbackOverwrite = false;
        }

        hitWall = true;

        if (!targetHit) {
            // A wall contact starts the same multi-hit sequence, with no collider.
            OnTargetHit(null);
        }
    }

    public override void OnProjectileCollision(Collider2D other, Projectile otherProjectile, bool doCalculations = true) {
        if (doCalculations) {
            // Mutual subtraction: 50 against 30 leaves this at 20 and the other at -10; the return
            // call passes false so the other does not subtract again.
            int remainingDamage = calculatedDamage - otherProjectile.calculatedDamage;
            otherProjectile.calculatedDamage -= calculatedDamage;
            calculatedDamage = remainingDamage;
            otherProjectile.OnProjectileCollision(other, this, false);
        }

        // Above 10 the ball keeps going with charge ceil(damage / base), e.g. 20 / 10 gives 2, and
        // zeroes the other projectile; otherwise it loses all charge and collides.
        if (calculatedDamage > 10) {
            currentCharge = Mathf.CeilToInt((float) calculatedDamage / baseDamage);

            otherProjectile.calculatedDamage = 0;
        } else {
            currentCharge = 0;
            calculatedDamage = 0;
            HandleCollision(other);
        }

        collidedProjectiles.Add(otherProjectile);
    }

    public void OnTargetHit(Collider2D col) {
        if (targetHit) {
            return;
        }

        targetHit = true;
        // One charge is spent on the first hit, and the rest set the repeat count, so charge 3
        // yields two further hits.
        currentCharge--;
        hitStopwatchID = ChaosStopwatch.Begin(hitDelay, true, hitDelay, currentCharge);
    }

    public void EnableColliders(bool status = true) {
        for (int i = 0; i < circCols.Length; i++) {
            circCols[i].enabled = status;
        }
    }
}
