/*
 * Runs a dash-grab combo skill in three phases. First the player dashes with a circular attack
 * attached. SetHitTarget catches the first entity hit, ends the dash and starts a repeating
 * stopwatch. On each tick FixedUpdate pulls the grabbed target in front of the player and
 * re-enables the attack. Update then fires a final explosion and exits after a delay. A dash that
 * hits nothing leaves for PlayerSlide instead. The bool flags set in OnEnter and SetHitTarget,
 * plus the shared comboStopwatchID, decide which phase Update and FixedUpdate run each frame.
 */
using UnityEngine;
using Chaos.AnimatorExtensions;

public partial class Player
{
    // UseBlazingBlitz
    public class UseBlazingBlitz : SkillState
    {
        public static string staticID = "UseBlazingBlitz";

        /// <summary>
        /// Set by SetHitTarget on a hit, or by FixedUpdate once DashToTarget reports the dash done;
        /// Update does nothing until then.
        /// </summary>
        private bool finishedDashing;

        private float dashDuration = 0.15f;
        /// <summary>
        /// Added to the movement dash-duration stat in OnEnter and removed in OnExit, so the 0.15
        /// second override only lasts while this state is active.
        /// </summary>
        private NumVarStatMod dashDurationMod;

        /// <summary>
        /// Counts down from baseParticleCount in HandleParticleTrail to shrink the dash trail over
        /// time.
        /// </summary>
        private int particleCounter;
        private int baseParticleCount = 15;

        private Entity targetEntity;

        private GameObject currentAttackObj;
        private Attack currentAttack;
        private FireBurst fireBurst;

        /// <summary>
        /// Reused for every phase: the repeating hit stopwatch, then the finish delay, then the
        /// exit delay.
        /// </summary>
        private int comboStopwatchID;

        private float comboHitDelay = 0.125f;
        private int comboHitCount = 6;

        private float comboFinishDelay = 0.25f;

        private float exitDelay = 0.25f;

        private bool targetHit;
        private bool targetIsAlive;
        private bool comboFinished;
        private bool finalAttackFinished;

        private bool targetGrabbed;
        /// <summary>
        /// Subtracted in SetHitTarget so the target's hurtbox ends up near the player's own height
        /// when it is pulled in front.
        /// </summary>
        private float playerHeightOffset = 0.9f;
        private Vector3 targetHeightOffset;

        /// <summary>
        /// Combo ticks stop early once the target's current health falls below this value.
        /// </summary>
        private int minHealthForExplosion = 25;

        public UseBlazingBlitz(FSM parentFSM, Player parentEnt) : base(staticID, parentFSM, parentEnt)
        {
            isMeleeSkill = true;
            isMovementSkill = true;

            SetAnimTimes(0.15f, 0.2f, 0.3f, 0.5f, 0.8f, 1f);

            // The last two arguments, 10 and OverrideWithMods, are passed through to NumVarStatMod
            // unchanged.
            dashDurationMod = new NumVarStatMod("dashOverride", dashDuration, 10, VarStatModType.OverrideWithMods);

            hasEmpowered = true;
        }

        /// <summary>
        /// Empowered gives 10 hits 0.1 s apart with shorter finish and exit delays; otherwise 6
        /// hits 0.125 s apart. The values are read when SetHitTarget and the later phases start
        /// their stopwatches.
        /// </summary>
        public override void SetEmpowered(bool givenStatus, BoolVarStatMod givenMod)
        {
            base.SetEmpowered(givenStatus, givenMod);
            if (IsEmpowered)
            {
                comboHitCount = 10;
                comboHitDelay = 0.1f;
                comboFinishDelay = 0.1f;
                exitDelay = 0.125f;
            }
            else
            {
                comboHitCount = 6;
                comboHitDelay = 0.125f;
                comboFinishDelay = 0.25f;
                exitDelay = 0.25f;
            }
        }

        public override void OnEnter()
        {
            BaseOnEnter();

            finishedDashing = false;

            // The mod must be in place before dashTimer is set from the same value, so both agree
            // on 0.15 seconds.
            parent.movement.dashDurationStat.AddMod(dashDurationMod);
            parent.movement.dashTimer = dashDuration;

            inputVector = GetInputVector(true, true, true);
            parent.movement.dashVector = inputVector;

            parent.anim.PlayDirectional(parent.DashAnimStr, -1, 0);

            // Fall prevention and enemy floor collisions stay off for the dash; SetHitTarget turns
            // fall prevention back on early, and OnExit restores both.
            parent.TogglePreventFallCollider(false);
            parent.ToggleEnemyFloorCollisions(false);

            particleCounter = baseParticleCount;

            // The circle attack is parented to the attack origin, but FixedUpdate also drives its
            // rigidbody to that point each physics step while dashing.
            currentAttackObj = Instantiate(Attack.CirclePrefab, parent.attackOriginTrans.position, Quaternion.identity, parent.attackOriginTrans);
            currentAttack = currentAttackObj.GetComponent<Attack>();
            currentAttack.SetAttackInfo(parent.skillCategory, skillID);
            // Removing before adding keeps a single SetHitTarget subscription; SetHitTarget
            // unsubscribes itself after the first hit.
            currentAttack.entityCollisionEventHandlers -= SetHitTarget;
            currentAttack.entityCollisionEventHandlers += SetHitTarget;

            targetHit = false;
            targetIsAlive = false;
            targetEntity = null;
            targetGrabbed = false;

            comboFinished = false;
            finalAttackFinished = false;

            fireBurst = Instantiate(FireBurst.Prefab).GetComponent<FireBurst>();
            fireBurst.SetSortLayer("Effect");

            SoundManager.PlayAudioWithDistance("FireWallStart", parent.transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
        }

        /// <summary>
        /// Walks the phases in order. If nothing was hit, it leaves for PlayerSlide. If the target
        /// has died or lost its hurtbox or rigidbody, it skips straight to the exit delay with no
        /// explosion. While the combo runs, only a dash cancel is checked. After the combo, the
        /// finish stopwatch triggers the explosion and then the exit stopwatch. Once both are done
        /// it cleans up and leaves.
        /// </summary>
        public override void Update()
        {
            if (!finishedDashing)
            {
                return;
            }

            if (!targetHit)
            {
                fsm.ChangeState("PlayerSlide");
                return;
            }
            else if (targetIsAlive)
            {
                if (targetEntity == null || targetEntity.currentStateName == "Dead" || targetEntity.hurtBoxTransform == null || targetEntity.rigidbody2D == null)
                {
                    targetIsAlive = false;
                    comboFinished = true;
                    finalAttackFinished = true;
                    comboStopwatchID = ChaosStopwatch.Begin(exitDelay);
                }
            }

            if (!comboFinished)
            {
                CancelToDash(enableButtonHeld: false);
                return;
            }
            else if (!finalAttackFinished)
            {
                parent.anim.PlayDirectional(parent.PBAoEAnimStr, -1, animStartTime);

                if (ChaosStopwatch.Check(comboStopwatchID))
                {
                    finalAttackFinished = true;
                    // The attack object may have been moved onto the target by MoveTargetEntity,
                    // so it is snapped back to the player before becoming the level-2 explosion.
                    currentAttackObj.transform.position = parent.attackOriginTrans.position;
                    currentAttack.ChangeAttackInfoLevel(2);
                    (currentAttack.collider as CircleCollider2D).radius = 2.5f;
                    currentAttackObj.SetActive(true);

                    FireExplosion.SpawnExplosion(parent.attackOriginTrans.position, 2.5f, 1f, 50, 50);

                    SoundManager.PlayAudioWithDistance("BlazingBlitzEnd", parent.transform.position, null, 24f);

                    comboStopwatchID = ChaosStopwatch.Begin(exitDelay);
                }
                return;
            }
            else
            {
                CleanUpObjects();
                // CleanUpObjects runs on every frame of this last phase, not only once.
                if (ChaosStopwatch.Check(comboStopwatchID)) // combo finish
                {
                    ExitToSkillOrRunOrIdle();
                }
            }
        }

        /// <summary>
        /// Handles the physics side: the dash, then the timed combo hits. A null targetEntity here
        /// means the dash ended without a hit, so the finish delay starts directly.
        /// </summary>
        public override void FixedUpdate()
        {
            if (!finishedDashing)
            {
                currentAttack.rigidbody2D.MovePosition(parent.attackOriginTrans.position);
                HandleParticleTrail();

                if (!parent.movement.DashToTarget())
                {
                    return;
                }

                finishedDashing = true;
            }

            if (!comboFinished)
            {
                if (targetEntity == null)
                {
                    currentAttackObj.SetActive(false);
                    comboFinished = true;
                    comboStopwatchID = ChaosStopwatch.Begin(comboFinishDelay);
                    return;
                }

                // The stopwatch from SetHitTarget reports Running between ticks, when the attack
                // is kept off. On each Ready tick the attack turns on for one hit. Done ends the
                // combo.
                switch (ChaosStopwatch.CheckInterval(comboStopwatchID))
                {
                    case StopwatchState.Running:
                        currentAttackObj.SetActive(false);
                        break;

                    case StopwatchState.Ready:
                        // Stopping the stopwatch skips this and later hits once the target's
                        // health drops below 25; a target with no health component never stops
                        // early.
                        if (targetEntity.health != null && targetEntity.health.CurrentHealthValue < minHealthForExplosion)
                        {
                            ChaosStopwatch.Stop(comboStopwatchID);
                            return;
                        }

                        parent.anim.PlayDirectional(parent.NextHandAnimStr, -1, animExecTime);
                        // Pulls the target one input vector ahead of the player, shifted by
                        // targetHeightOffset so the hurtbox lines up with the player.
                        MoveTargetEntity(parent.gameObject.transform.position + (Vector3)inputVector + targetHeightOffset);
                        currentAttackObj.SetActive(true);

                        SoundManager.PlayAudioWithDistance("FlameLight", parent.transform.position, null, 24f);

                        fireBurst.EmitSingle(5, parent.attackOriginTrans.position, default, Globals.GetRotationVector(inputVector));
                        break;

                    case StopwatchState.Done:
                        currentAttackObj.SetActive(false);
                        CameraController.ShakeCamera(1f, false);
                        parent.anim.PlayDirectional(parent.PBAoEAnimStr, -1, animStartTime);
                        // The last pull leaves the target half a unit ahead, without the height
                        // offset.
                        MoveTargetEntity(parent.gameObject.transform.position + (Vector3)inputVector * 0.5f);
                        comboFinished = true;
                        comboStopwatchID = ChaosStopwatch.Begin(comboFinishDelay);
                        break;

                    default:
                        break;
                }
            }
        }

        public override void OnExit()
        {
            base.OnExit();

            parent.TogglePreventFallCollider(true);
            parent.ToggleEnemyFloorCollisions(true);

            parent.movement.dashDurationStat.RemoveMod(dashDurationMod);

            CleanUpObjects();
        }

        /// <summary>
        /// The attack object goes 0.05 s later, and the fire burst lingers 2 s after cleanup.
        /// </summary>
        private void CleanUpObjects()
        {
            if (currentAttackObj != null)
            {
                Destroy(currentAttackObj, 0.05f);
            }

            if (fireBurst != null && fireBurst.gameObject != null)
            {
                Destroy(fireBurst.gameObject, 2f);
            }
        }

        private void HandleParticleTrail()
        {
            // Starting at 15, the first call emits 14 particles, one fewer each physics step, and
            // settles at 2 after 13 steps.
            particleCounter = Mathf.Max(2, particleCounter - 1);
            // Particles spawn 1.5 units ahead along the aim and point opposite to it.
            fireBurst.EmitSingle(particleCounter, parent.attackOriginTrans.position + ((Vector3)inputVector * 1.5f), default, Globals.GetRotationVector(-inputVector));
        }

        /// <summary>
        /// Runs on the attack's collision event during the dash. Only the first non-null entity
        /// counts, and it becomes the combo target. Grabbing needs a health component without
        /// ignoreGrab. Example: a hurtbox 1.4 above its transform gives a y offset of 1.4 - 0.9 =
        /// 0.5.
        /// </summary>
        private void SetHitTarget(Entity ent)
        {
            if (ent == null || targetHit)
            {
                return;
            }

            targetHit = true;
            targetIsAlive = true;

            // Setting finishedDashing here stops FixedUpdate from calling DashToTarget again, and
            // EndMovement halts the dash itself.
            finishedDashing = true;

            parent.TogglePreventFallCollider(true);
            parent.movement.EndMovement();

            targetEntity = ent;
            targetGrabbed = targetEntity.health != null && !targetEntity.health.ignoreGrab;

            targetHeightOffset = new Vector3(0f, targetEntity.hurtBoxTransform.position.y - targetEntity.transform.position.y - playerHeightOffset);

            (currentAttack.collider as CircleCollider2D).radius = odPauseValue;
            currentAttack.entityCollisionEventHandlers -= SetHitTarget;

            currentAttackObj.SetActive(false);
            parent.anim.PlayDirectional(parent.NextHandAnimStr, -1, animExecTime);

            // Starts the repeating hit stopwatch with comboHitCount - 1 as its count: 5 normally,
            // 9 empowered. The first hit's animation already plays here.
            comboStopwatchID = ChaosStopwatch.Begin(comboHitDelay, true, comboHitDelay, comboHitCount - 1);
        }

        /// <summary>
        /// Moves the target only when it was grabbed and does not ignore knockback. Otherwise the
        /// target stays put and the attack sits one input vector ahead of the attack origin.
        /// </summary>
        private void MoveTargetEntity(Vector2 givenPosition)
        {
            if (targetEntity != null && targetGrabbed && !targetEntity.health.IgnoreKnockback)
            {
                targetEntity.rigidbody2D.MovePosition(givenPosition);
                currentAttackObj.transform.position = targetEntity.hurtBoxTransform.position;
            }
            else
            {
                currentAttackObj.transform.position = parent.attackOriginTrans.position + (Vector3)inputVector;
            }
        }
    }
}
