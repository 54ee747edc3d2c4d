/*
 * Drives a projectile that grabs entities it touches and drags them along at its own velocity
 * while it slows over its flight, then hits them when it strikes a wall. Start subscribes
 * GrabTargetOnContact to the attack box's entity collisions, and that handler fills hitList.
 * FixedUpdate overwrites each listed entity's velocity every tick, drops entities that are gone or
 * out of range, and emits swirl and trail effects on a repeating stopwatch. HandleWallCollision
 * stops the shot, applies a level-2 attack to everything still listed and empties the list. The
 * empowered variant always wins collisions, bursts faster, leaves no trails and does not react in
 * OnProjectileCollision.
 */
using UnityEngine;
using System.Collections.Generic;

public class VacuumShot : Projectile {
    public bool isEmpowered;

    /// <summary>
    /// Distance from a grabbed entity's hurt box to the projectile beyond which FixedUpdate
    /// releases it.
    /// </summary>
    private float inRangeDist = 2f;
    private static GameObject prefab;
    private List<Entity> hitList = new List<Entity>();
    private Entity tempEnt;

    private float moveSpeedUpperBound;
    /// <summary>
    /// Seconds between swirl bursts; Start lowers it to 0.022 when empowered.
    /// </summary>
    private float burstInterval = 0.03f;
    private int burstStopwatchID;
    private bool hitWall;
    private Entity hitEnt;

    private float trailLifeTime = 0.35f;
    private Color trailColor = new Color(1f, 1f, 1f, 0.2f);
    private float lerpValue;
    private Vector2 dragVector;
    private bool attackDistabled;

    private int intervalCount;
    /// <summary>
    /// Attack level passed to GenerateAttackInfo for the damage dealt on wall impact.
    /// </summary>
    private int wallHitAtkLevel = 2;

    public static GameObject Prefab {
        get { return prefab ??= ChaosBundle.Get("Assets/Prefabs/Projectiles/VacuumShot.prefab"); }
    }

    private ParticleSystemOverride WindSwirlMedOverride {
        get {
            if (isEmpowered) {
                return ParticleEffectOverrides.StartLifeTime0p12;
            } else if (Random.value > 0.5) {
                return ParticleEffectOverrides.StartLifeTime0p15;
            }

            return ParticleEffectOverrides.StartLifeTime0p2;
        }
    }

    public override void Start() {
        base.Start();

        attackBox.entityCollisionEventHandlers += GrabTargetOnContact;

        if (isEmpowered) {
            alwaysWinCollision = true;
            burstInterval = 0.022f;
        } else {
            PoolManager.GetPoolItem<ParticleEffect>("AirWaveShockwave").Emit(1, transform.position, ParticleEffectOverrides.StartLifeTime0p5, Globals.GetRotationVector(moveVector));
        }

        // Repeating stopwatch with a random first delay up to one interval; the repeat count is
        // flyTime / burstInterval truncated, so flyTime 0.5 with 0.03 gives 16 bursts.
        burstStopwatchID = ChaosStopwatch.Begin(Random.Range(0, burstInterval), true, burstInterval, (int) (flyTime / burstInterval));

        //just for fun
        DashAirBurstPool.Burst(transform.position, moveVector);
        // Stores the launch speed as the start point of the deceleration curve in FixedUpdate.
        moveSpeedUpperBound = moveSpeed;
    }

    public override void FixedUpdate() {
        if (!hitWall) {
            lerpValue = ChaosStopwatch.GetTimePercentage(flyStopwatchID);
            // Speed falls as upperBound * (1 - t²): at t = 0.5 it is 75% of launch speed, at t =
            // 0.7 about 51%, and 0 at the end.
            moveSpeed = Mathf.Lerp(moveSpeedUpperBound, 0, lerpValue * lerpValue);

            // Past 70% of the flight the attack box and sprite are turned off, so nothing new is
            // grabbed, but entities already listed keep being dragged.
            if (!attackDistabled && lerpValue > 0.7f) {
                attackDistabled = true;
                attackBox.gameObject.SetActive(false);
                projectileSprite.SetActive(false);
            }

            dragVector = moveVector * moveSpeed;

            //negate wall physics impact by setting velocity every frame
            for (int i = hitList.Count - 1; i >= 0; i--) {
                tempEnt = hitList[i];
                // The null test also catches Unity objects that have been destroyed.
                if (tempEnt == null || Vector2.Distance(tempEnt.hurtBoxTransform.position, transform.position) > inRangeDist) {
                    hitList.RemoveAt(i);
                    continue;
                }

                // Overwritten every tick so that physics pushback cannot separate the entity from
                // the shot.
                tempEnt.rigidbody2D.velocity = dragVector;
            }

            StopwatchState state = ChaosStopwatch.CheckInterval(burstStopwatchID, true);
            switch (state) {
                case StopwatchState.Ready:
                    if (moveVector != Vector2.zero) {
                        intervalCount++;
                        PoolManager.GetPoolItem<ParticleEffect>("WindSwirlMed").Emit(1, transform.position, WindSwirlMedOverride, Globals.GetRotationVector(moveVector));

                        //leave trails only for non-empowered skills
                        if (intervalCount > 2 && !isEmpowered) {
                            SectionedTrailEmitter trail = PoolManager.GetPoolItem<SectionedTrailEmitter>("WindTrail");
                            // The trail segment runs from two to one moveVector lengths behind the
                            // current position.
                            trail.Emit(transform.position - (Vector3) moveVector * 2, transform.position - (Vector3) moveVector, -1, true, -1f, true, trailLifeTime, 0f, trailColor, true, Vector3.right);
                        }
                    }
                    break;
            }
        }

        // The base update still runs after a wall hit, when the drag and burst logic above is
        // skipped.
        base.FixedUpdate();
    }

    public override void ResetProjectile() {
        // A wall hit already emitted its own impact effects, so the dash burst plays only when the
        // shot ends some other way.
        if (!hitWall) {
            DashAirBurstPool.Burst(transform.position, moveVector);
        }

        base.ResetProjectile();
    }

    public override void HandleWallCollision(Collider2D other) {
        // Repeated wall contacts after the first are ignored, so the wall attack is applied once.
        if (hitWall) {
            return;
        }

        hitWall = true;
        projectileSpriteRenderer.enabled = false;

        // A large burst plays when entities were carried into the wall, a small wall-hit effect
        // otherwise.
        if (hitList.Count > 0) {
            PoolManager.GetPoolItem<ParticleEffect>("WindBurstEffect").Emit(8, transform.position);
            PoolManager.GetPoolItem<DustEmitter>().EmitCircle(80, 0.25f, emitPosition: transform.position);
        } else {
            PoolManager.GetPoolItem<ParticleEffect>("WindWallHitEffect").Emit(1, transform.position, localEulerAngles: Globals.GetRotationVector(moveVector));
        }

        AttackInfo hitWallAtk = attackBox.GenerateAttackInfo(attackBox.statData, wallHitAtkLevel, attackBox.atkInfo.isUltimate, true);
        // The knockback has to be built from moveVector before the next line zeroes it.
        hitWallAtk.knockbackVector = moveVector * hitWallAtk.knockbackMultiplier;
        moveVector = Vector2.zero;
        for (int i = hitList.Count - 1; i >= 0; i--) {
            if (hitList[i] != null) {
                hitList[i].health.TakeDamage(hitWallAtk);
            }
        }

        // Emptying the list, together with hitWall, stops the drag loop from touching these
        // entities again.
        hitList.Clear();

        base.HandleWallCollision(other);
    }

    public override void OnProjectileCollision(Collider2D other, Projectile otherProjectile, bool doCalculations = true) {
        //boosted skills don't destroy opponent projectiles
        if (isEmpowered) {
            return;
        }

        base.OnProjectileCollision(other, otherProjectile, doCalculations);
    }

    private void GrabTargetOnContact(Entity hitEnt) {
        // Rejects grabs after a wall hit, duplicates, missing or non-dynamic bodies, missing
        // health, and targets flagged ignoreGrab, invulnerable or IgnoreKnockback.
        if (hitWall || hitEnt == null || hitList.Contains(hitEnt) || hitEnt.rigidbody2D == null || hitEnt.rigidbody2D.bodyType != RigidbodyType2D.Dynamic || hitEnt.health == null ||
            hitEnt.health.ignoreGrab || hitEnt.health.invulnerable || hitEnt.health.IgnoreKnockback) {
            return;
        }

        hitList.Add(hitEnt);
    }
}
