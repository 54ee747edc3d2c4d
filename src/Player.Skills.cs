/*
 * Implements several player skill states as classes nested in Player, each built on a shared base
 * state (melee attack, projectile attack, generic skill or jump) that the FSM passed in drives.
 * Constructors set animation timings and flags, and OnEnter resets the per-use fields, since one
 * state object serves every use. Update, FixedUpdate or ExecuteSkill then step through phases
 * guarded by boolean flags and quick stopwatches. They spawn attack objects, projectiles and
 * effects, and finally hand control back through base-class exit or execute logic. Empowered
 * status changes counts, animations or adds spawns, and the spike ring's ultimate variant runs a
 * timed sequence of hits.
 */
using Chaos;
using Chaos.AnimatorExtensions;
using System;
using UnityEngine;

public partial class Player : Entity
{
    public partial class UseSlicingBarrage : MeleeAttackState
    {
        public static string staticID = "UseSlicingBarrage";
        /// <summary>
        /// Degrees added to each slash's z rotation, picked by comboCounter % 3, so successive
        /// slashes cycle through -40, 0 and +40; for example comboCounter 4 picks index 1 and adds
        /// 0.
        /// </summary>
        private float[] angleOffsets = new float[] { -40, 0, 40 };
        /// <summary>
        /// Combo lengths for normal and empowered use; SetEmpowered copies one of them into
        /// maxComboCount.
        /// </summary>
        private int baseComboCount = 7;
        private int empComboCount = 10;

        /// <summary>
        /// Sets up the melee base: prefab, cancel/run/exit thresholds as fractions of the
        /// animation, forced movement that continues through the combo, and move-speed overrides of
        /// 8 for normal hits and 14 for the final hit.
        /// </summary>
        public UseSlicingBarrage(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            isMeleeSkill = true;
            hasEmpowered = true;

            // With setParent false, the ExecuteAttack ternary places the final projectile under
            // the player's parent transform instead of attackOriginTrans.
            setParent = false;
            attackPrefab = ChaosBundle.Get("Assets/Prefabs/PlayerSkills/SlicingBarrage.prefab");

            destroyAttackObjectOnExit = false;
            maxComboCount = baseComboCount;
            animStartTime = 0.25f;
            animExecTime = 0.30f;
            baseCancelThreshold = 0.35f;
            finalCancelThreshold = 0.50f;
            baseRunThreshold = 0.80f;
            finalRunThreshold = 0.90f;
            baseExitThreshold = 1.00f;
            finalExitThreshold = 1.00f;
            baseAttackScale = 1.00f;
            penultimateAttackScale = 1.00f;
            finalAttackScale = 1.00f;
            autoSingleCombo = true;
            updateSkillLevel = false;
            allowDirectionChange = false;
            forceMovement = true;
            continueMovement = true;
            attackMoveSpeedMod = new NumVarStatMod(attackMoveModString, 8, 10, VarStatModType.OverrideWithMods);
            finalAttackMoveSpeedMod = new NumVarStatMod(attackMoveModString, 14, 10, VarStatModType.OverrideWithMods);
        }

        public override void SetEmpowered(bool givenStatus, BoolVarStatMod givenMod)
        {
            base.SetEmpowered(givenStatus, givenMod);
            // Recomputed on every empowered change, so the combo length always follows the current
            // status; a change mid-combo moves which hit counts as the final one.
            maxComboCount = IsEmpowered ? empComboCount : baseComboCount;
        }

        public override void OnEnter()
        {
            base.OnEnter();
            // The first slash is spawned on entry, and attackExecuted is set so the state treats
            // this hit as already done.
            attackExecuted = true;
            ExecuteAttack();
        }

        public override void ExecuteAttack()
        {
            // When the counter equals maxComboCount (7 normally, 10 empowered), the hit is a wind
            // slash projectile instead of a slash object.
            if (comboCounter == maxComboCount)
            {
                // The projectile spawns 1.5 times spawnOffset from the attack origin, travels
                // along inputVector, knocks back in that same direction and carries attack level
                // 2.
                WindSlashProjectile currentWSP = Globals.ChaosInst<WindSlashProjectile>(WindSlashProjectile.Prefab,
                    setParent ? parent.attackOriginTrans : parent.transform.parent,
                    parent.attackOriginTrans.position + (spawnOffset * 1.5f));
                currentWSP.moveVector = inputVector;
                currentWSP.attackBox.SetAttackInfo(parent.skillCategory, skillID, 2, isUltimate);
                currentWSP.attackBox.knockbackOverwriteVector = inputVector;
                // Volume is random in the range from odPauseValue to 0.85.
                SoundManager.PlayAudioWithDistance("WindArrowEnd", parent.transform.position, overrideVol: UnityEngine.Random.Range(odPauseValue, 0.85f));
            }
            else
            {
                base.ExecuteAttack();
                // Pushes the slash a quarter unit along the input direction.
                currentAttackObject.transform.position += (Vector3)inputVector * 0.25f;
                // localEulerAngles returns a Vector3 copy, so the z offset is applied to a copy
                // held in a field and then written back.
                angleOffsetVector = currentAttackObject.transform.localEulerAngles;
                angleOffsetVector.z += angleOffsets[comboCounter % 3];
                currentAttackObject.transform.localEulerAngles = angleOffsetVector;
                currentAttackObject.anim.speed = odPauseValue;

                // The first combo step always uses the large slash; later steps use it only when
                // empowered and otherwise use the medium one.
                switch (calcComboCounter)
                {
                    case 0:
                        currentAttackObject.anim.Play("LargeSlashAdvancing", -1, 0);
                        break;
                    default:
                        if (IsEmpowered)
                            currentAttackObject.anim.Play("LargeSlashAdvancing", -1, 0);
                        else
                            currentAttackObject.anim.Play("MedSlashAdvancing", -1, 0);
                        break;
                }

                SoundManager.PlayAudioWithDistance("WindSlashBasic", parent.transform.position);
            }

            // Two dust bursts spawn half a unit ahead of the player, 0.25 units to either side
            // along the perpendicular, and both aim opposite the input direction.
            Vector3 offsetPosition = (Vector3)Globals.GetPerpendicular(inputVector) * 0.25f;
            PoolManager.GetPoolItem<DustEmitter>().EmitDirBurst(particleCount: 4, targetAngle: Globals.GetRotationVector(-inputVector).z, startSpeed: 4,
                emitPosition: parent.transform.position + ((Vector3)inputVector * 0.5f) + offsetPosition);
            PoolManager.GetPoolItem<DustEmitter>().EmitDirBurst(particleCount: 4, targetAngle: Globals.GetRotationVector(-inputVector).z, startSpeed: 4,
                emitPosition: parent.transform.position + ((Vector3)inputVector * 0.5f) - offsetPosition);

            // The camera shakes only on the hit where comboCounter is 1, so once per combo.
            if (comboCounter == 1) CameraController.ShakeCamera(0.40f);
        }
    }

    /// <summary>
    /// Ground-slam wave skill. A normal use spawns one ring at level 1, or level 2 if empowered.
    /// The ultimate fires ultHitCount rings ultInterval apart with alternating facing, then a
    /// delayed, larger final ring.
    /// </summary>
    public class UseSpikeRing : SkillState
    {
        public static string staticID = "UseSpikeRing";
        private SpikeRing currentSR;
        private const int baseSpawnCount = 6;
        private int ultStopwatchID;
        private bool ultTimerStarted;
        private bool ultFinalQueued;
        private bool switchDirection;
        /// <summary>
        /// 150 ms expressed in seconds, 0.15.
        /// </summary>
        private float ultInterval = 150 / 1000f;
        private int ultHitCount = 5;
        /// <summary>
        /// Ultimate rings that also crack the floor; OnEnter resets it because CreateSpikeRing
        /// counts it down.
        /// </summary>
        private int floorCrackCount = 2;

        public UseSpikeRing(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            isWaveSkill = true;
            hasEmpowered = true;
            hasSignatureVariant = true;
            SetAnimTimes(0.15f, 0.20f, 0.3f, 0.8f, 0.9f, 1);
        }

        public override string OnEnterAnimStr => parent.GSlamAnimStr;

        public override void OnEnter()
        {
            base.OnEnter();

            // The ultimate flags are reset on each entry, and switchDirection starts from the
            // current facing so the first slam faces the same way.
            if (isUltimate)
            {
                ultTimerStarted = false;
                ultFinalQueued = false;
                floorCrackCount = 2;
                switchDirection = parent.isFacingRight;
                SetSkillLevel(3);
            }
            else
            {
                SetSkillLevel(IsEmpowered ? 2 : 1);
            }
        }

        public override void ExecuteSkill()
        {
            if (isUltimate)
            {
                // The stopwatch is started on the first ExecuteSkill call, and the flag keeps
                // later calls from restarting it.
                if (!ultTimerStarted)
                {
                    ultTimerStarted = true;
                    ultStopwatchID = ChaosStopwatch.Begin(0, true, ultInterval, ultHitCount);
                }

                // On each Ready, PlayAnim flips switchDirection before CreateSpikeRing reads it.
                // Trace for a player facing right: true is flipped to false, so the ring gets
                // offsetSpawn false; the next slam faces left, flips to true and the ring is
                // offset.
                switch (ChaosStopwatch.CheckInterval(ultStopwatchID, true))
                {
                    case StopwatchState.Running:
                        break;
                    case StopwatchState.Ready:
                        PlayAnim(animExecTime);
                        CreateSpikeRing(switchDirection);
                        break;
                    // The first Done queues the final ring: level 2 and a new single-interval
                    // stopwatch with 0.35 in its first argument. That ring is spawned on its Ready
                    // while ultFinalQueued is true. The second Done calls base.ExecuteSkill, and
                    // returning here skips CancelToDash.
                    case StopwatchState.Done:
                        if (!ultFinalQueued)
                        {
                            // trigger the final spike ring
                            ultFinalQueued = true;
                            SetSkillLevel(2);
                            ultStopwatchID = ChaosStopwatch.Begin(0.35f, true, ultInterval, 1);
                        }
                        else
                        {
                            base.ExecuteSkill();
                        }
                        return;
                }

                // Reached on both Running and Ready, so CancelToDash(false) is called on every
                // step of the sequence before Done.
                CancelToDash(false);
            }
            else
            {
                base.ExecuteSkill();
                CreateSpikeRing();
            }
        }

        public override void OnExit()
        {
            base.OnExit();
            // Turns the player back toward the input direction after the alternating slams.
            parent.FaceTarget(parent.transform.position + (Vector3)inputVector, 4);
        }

        private void PlayAnim(float givenTime)
        {
            parent.FaceTarget(parent.transform.position + (switchDirection ? Vector3.right : Vector3.left), 4);
            parent.anim.PlayDirectional(parent.GSlamAnimStr, startTime: givenTime);
            switchDirection = !switchDirection;
        }

        private void CreateSpikeRing(bool givenStatus = false)
        {
            // The ring spawns at the player's 2D position with the current level, which OnEnter or
            // the final-ring step set.
            currentSR = this.ChaosInst<SpikeRing>(SpikeRing.Prefab, (Vector2)parent.transform.position);
            currentSR.SetSkillData(parent.skillCategory, skillID, currentLevel, isUltimate, false);
            currentSR.isEmpowered = IsEmpowered;

            if (isUltimate)
            {
                if (ultFinalQueued)
                {
                    // Final ultimate ring: larger radius step, no offset, forced floor crack, 9
                    // initial spawns and a full-volume explosion sound.
                    currentSR.ringRadiusIncrement += 0.25f;
                    currentSR.offsetSpawn = false;
                    currentSR.useFloorCrack = true;
                    currentSR.initSpawnCount = 9;
                    SoundManager.PlayAudioWithDistance("EarthExplosion", parent.transform.position, overrideVol: 1f);
                }
                else
                {
                    currentSR.ringRadiusIncrement += 0.125f;
                    currentSR.offsetSpawn = givenStatus;
                    // With floorCrackCount starting at 2, the first two rings crack the floor (2
                    // then 1), and later ones see 0 or less and do not; the count keeps going
                    // below zero.
                    currentSR.useFloorCrack = floorCrackCount > 0;
                    floorCrackCount--;
                }
            }
        }
    }

    /// <summary>
    /// Summons a boulder behind the player, slides it toward the throwing position while the summon
    /// stopwatch runs, waits a short delay, then fires it along the input direction.
    /// </summary>
    public class UseThrowBoulder : ProjectileAttackState
    {
        public static string staticID = "UseThrowBoulder";
        private Boulder currentTB;
        private Vector2 boulderSpawnLoc;
        private Vector2 boulderThrowLoc;
        /// <summary>
        /// Slide duration of 0.125 s, then a 0.03125 s pause before the throw.
        /// </summary>
        private ChaosQuickStopwatch summonStopwatch = new ChaosQuickStopwatch(0.125f);
        private ChaosQuickStopwatch delayStopwatch = new ChaosQuickStopwatch(0.03125f);
        private bool boulderThrown;
        private bool boulderSummoned;
        private float throwSpeed = 36;

        private string animString;
        private Vector2 parentPosition;

        public UseThrowBoulder(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            hasEmpowered = true;
            SetAnimTimes(0, 0.20f, 0.30f, 0.6f, 0.8f, 1);
        }

        public override void OnEnter()
        {
            BaseOnEnter();
            inputVector = GetInputVector(true, true, true);
            parent.anim.PlayDirectional(parent.ForehandAnimStr, startTime: animStartTime);

            parentPosition = parent.transform.position;
            // The spawn point is set opposite the facing direction and then clamped by a linecast
            // against upper walls and obstacles. The same clamped offset is added to the attack
            // origin, so the boulder slides along a path parallel to the player's facing axis.
            boulderSpawnLoc = parentPosition - Entity.GetFacingDirectionVector(parent.facingDirection);
            Vector2 linecastVector = Globals.GetLinecastVector(parentPosition, boulderSpawnLoc, ChaosCollisions.layerUpperWallAndObst) - parentPosition;
            boulderSpawnLoc = linecastVector + parentPosition;
            boulderThrowLoc = linecastVector + (Vector2)parent.attackOriginTrans.position;

            // The boulder is created before the phase flags are cleared; summonStopwatch running
            // is what holds Update in its first phase.
            SummonBoulder(boulderSpawnLoc);
            boulderSummoned = false;
            boulderThrown = false;
            summonStopwatch.IsRunning = true;
        }

        /// <summary>
        /// Runs one phase per frame, each ending in a return. While summoning, the wind-up pose is
        /// held at animStartTime. On the first frame after, the boulder is marked summoned and the
        /// delay starts. When the delay ends, it is thrown at animExecTime. On the next frame the
        /// state exits.
        /// </summary>
        public override void Update()
        {
            if (!boulderThrown && currentTB != null)
                currentTB.RefreshFlightTime(false);

            if (summonStopwatch.IsRunning)
            {
                parent.anim.PlayDirectional(parent.ForehandAnimStr, startTime: animStartTime);
                return;
            }

            if (!boulderSummoned)
            {
                boulderSummoned = true;
                delayStopwatch.IsRunning = true;
                return;
            }

            if (!boulderThrown)
            {
                if (!delayStopwatch.IsRunning)
                {
                    parent.anim.PlayDirectional(parent.ForehandAnimStr, startTime: animExecTime);
                    boulderThrown = true;
                    ThrowBoulder();
                }
                return;
            }

            ExitToSkillOrRunOrIdle();
        }

        public override void FixedUpdate()
        {
            // Once boulderSummoned is set the slide stops, so the boulder stays where the last
            // lerp left it until ThrowBoulder moves it to the attack origin.
            if (boulderSummoned || currentTB == null)
                return;

            // rock will scroll toward the player's firing position
            currentTB.rigidbody2D.MovePosition(Vector2.Lerp(boulderSpawnLoc, boulderThrowLoc, summonStopwatch.TimePercentage));
        }

        public override void OnExit()
        {
            base.OnExit();

            // If the state is left before the throw, the held boulder is reset and the reference
            // cleared so a later entry cannot fire it.
            if (!boulderThrown && currentTB != null)
            {
                currentTB.ResetProjectile();
                currentTB = null;
            }
        }

        private void SummonBoulder(Vector2 givenSpawnLoc)
        {
            // While sliding, the boulder uses level 1, passes through walls, stays active on hit
            // and knocks targets opposite the facing direction.
            SetSkillLevel(1);
            currentTB = (Boulder)CreateProjectile(Boulder.Prefab, givenSpawnLoc);
            currentTB.attackBox.damageOverride = -1;
            currentTB.projectileCollisionModifier = 1;
            currentTB.UpdateCalculatedDamage(false);
            currentTB.goThroughWalls = true;
            currentTB.disableOnHit = false;
            currentTB.attackBox.knockbackOverwriteVector = -Entity.GetFacingDirectionVector(parent.facingDirection);

            SoundManager.PlayAudioWithDistance("SummonRock", givenSpawnLoc);
            PoolManager.GetPoolItem<FloorCrackEffect>().Crack(givenSpawnLoc, 0f, odPauseValue, fadeDuration: 0.5f);
            PoolManager.GetPoolItem<RockDebrisEmitter>().EmitSingle(10, givenSpawnLoc);
            CameraController.ShakeCamera(1);
            parent.dustEmitter.EmitCircle(40, 0.125f, emitPosition: givenSpawnLoc);
        }

        public void ThrowBoulder()
        {
            if (currentTB == null)
                return;

            // The throw switches to level 2, snaps the boulder to the attack origin and fires it
            // at speed 36; after that it is stopped by walls and disabled on hit.
            SetSkillLevel(2);
            currentTB.rigidbody2D.MovePosition(parent.attackOriginTrans.position);
            currentTB.attackBox.damageOverride = -1;

            FireProjectile(currentTB, inputVector, true, throwSpeed, 0.5f, "ThrowBoulder");
            currentTB.rotation = true;
            currentTB.goThroughWalls = false;
            currentTB.disableOnHit = true;
            currentTB.SetEmpowered(IsEmpowered);

            // An air burst appears two units ahead of the boulder along the throw direction.
            DashAirBurstPool.Burst(currentTB.transform.position + ((Vector3)inputVector * 2), inputVector);
            PoolManager.GetPoolItem<RockBurstDirectionalEffect>("RockBurstDirectionalEffect").EmitSingle(RockDebrisType.Default, particleCount: 3, position: parent.attackOriginTrans.position, localEulerAngles: Globals.GetRotationVector(inputVector));
        }
    }

    /// <summary>
    /// Charge skill that may transition to itself and repeat. Each execution spawns an anchor a
    /// quarter unit ahead of the player and throws it toward a point throwRange units along the
    /// input.
    /// </summary>
    public class UseThunderAnchor : SkillState
    {
        public static string staticID = "UseThunderAnchor";
        private ThunderAnchor currentTA;
        private Vector2 spawnPosition;
        private float throwRange = 7;

        public UseThunderAnchor(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            hasEmpowered = true;
            allowSelfTransition = true;
            allowRepeating = true;
            SetAnimTimes(0, 0.20f, 0.25f, 0.6f, odPauseValue, 1);
            InitChargeSkillSettings(2, 0.25f, skillData, this);
        }

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();
            // The position is captured once, so spawn and target share one origin; for example, at
            // (0,0) with input (1,0) the anchor spawns at (0.25,0) and is thrown toward (7,0).
            spawnPosition = parent.transform.position;
            currentTA = this.ChaosInst<ThunderAnchor>(ThunderAnchor.Prefab, spawnPosition + (inputVector * 0.25f));
            currentTA.SetSkillInfo(parent.hurtBoxTransform, parent.health, parent.skillCategory, skillID, 1);
            currentTA.positionOffset = -inputVector * odPauseValue;
            currentTA.ThrowToTargetVector(spawnPosition + (inputVector * throwRange));
            currentTA.isEmpowered = IsEmpowered;
        }
    }

    /// <summary>
    /// Lightning drop: the hidden player is slid to a target point over 0.125 s, then thrown in
    /// place from jumpHeight. Visuals return when the fall starts, and landing queues a lightning
    /// burst at the drop point, plus a thunder blast when empowered.
    /// </summary>
    public class UseThunderDrop : BaseJumpState
    {
        public static string staticID = "UseThunderDrop";
        private Vector2 dropPosition;
        private float moveLerpValue;
        private bool moveCompleted;
        private bool dropStarted;
        private bool attackQueued;
        private bool attackFirstFrame;
        private ParticleEffect lightningField;
        private ThunderBlast currentTB;
        private ChaosQuickStopwatch moveStopwatch = new ChaosQuickStopwatch(0.125f);
        private float dropRange = 6;
        private float attackRadius = 3;

        public UseThunderDrop(FSM fsm, Player parentPlayer) : base(staticID, fsm, parentPlayer)
        {
            isMeleeSkill = true;
            hasEmpowered = true;
            // Zero jump range and speed, so the throw in InitThunderDrop only targets
            // dropPosition.
            jumpRange = 0;
            jumpSpeed = 0;
            jumpTime = 0.25f;
            jumpHeight = 4;
            jumpBalance = 0.5f;
            landingDelay = 0.3f;
        }

        public override void OnEnter()
        {
            BaseOnEnter();
            inputVector = GetInputVector(true, true, true);
            startPosition = parent.transform.position;
            // The target is linecast-clamped against all walls and pulled half a unit back along
            // the input. With no wall in the way, a start of (0,0) and input (1,0) give roughly
            // (5.5,0).
            dropPosition = Globals.GetLinecastVector(startPosition, startPosition + (inputVector * dropRange), ChaosCollisions.layerAllWall) - (inputVector * 0.5f);

            // make sprite always visible
            parent.spriteRenderer.sortingLayerName = "UI";

            // get ready to land
            hasLanded = false;
            collidersEnabled = false;
            // Removing before adding keeps repeated entries from stacking OnLanding handlers;
            // removing a handler that is absent does nothing.
            parentThrow.onLandingEventHandlers -= OnLanding;
            parentThrow.onLandingEventHandlers += OnLanding;
            landingStopwatch.SetDelay(landingDelay, false, false);

            PlayAnim(0.5f);
            moveStopwatch.IsRunning = true;
            moveCompleted = false;
            dropStarted = false;
            attackQueued = false;
            attackFirstFrame = true;
            SetThrowValues();

            lightningField = PoolManager.GetPoolItem<ParticleEffect>("LightningField");
            lightningField.Play(30, dropPosition, new ParticleSystemOverride { radius = 1.5f });
            // Hides the player's objects and visuals for the slide; Update turns the visuals back
            // on when the fall begins.
            ToggleObjects(false);
            Globals.ChaosInst<LightningStrike>(LightningStrike.Prefab, null, startPosition);
            PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(10, parent.attackOriginTrans.position);
        }

        public override void Update()
        {
            // Nothing happens until FixedUpdate finishes the slide and starts the drop.
            if (!moveCompleted) return;

            if (!hasLanded)
            {
                // On the first frame the throw reports falling, the visuals return and the slam
                // animation restarts at 0.2; the flag limits this to once.
                if (!dropStarted && parentThrow.isFalling)
                {
                    dropStarted = true;
                    ToggleVisuals(true);
                    PlayAnim(0.2f);
                    PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(10, parent.spriteRenderer.transform.position, null, null, 0f, jumpHeight * -1);
                }
                return;
            }

            // The attack takes two frames after landing. The first plays the slam at 0.375 and
            // returns; the next clears the queue and spawns the level 1 burst of radius 3 at
            // dropPosition, with a shake, sound and strike.
            if (attackQueued)
            {
                if (attackFirstFrame)
                {
                    attackFirstFrame = false;
                    PlayAnim(0.375f);
                    return;
                }

                attackQueued = false;

                LightningBurst.CreateBurst(dropPosition, parent.skillCategory, skillID, 1, attackRadius);
                CameraController.ShakeCamera(1);
                SoundManager.PlayAudioWithDistance("ThunderClap", dropPosition, overrideVol: 1f);
                Globals.ChaosInst<LightningStrike>(LightningStrike.Prefab, null, dropPosition);

                if (IsEmpowered)
                {
                    currentTB = this.ChaosInst<ThunderBlast>(ThunderBlast.Prefab, dropPosition);
                    currentTB.SetSkillData(parent.skillCategory, skillID, 2);
                    currentTB.delayTime = odPauseValue;
                }
                return;
            }

            // The base jump update runs only after the attack is handled; while the landing
            // stopwatch runs, the animation is held at 0.6 once it gets there.
            base.Update();

            if (landingStopwatch.IsRunning && parent.anim.AnimPlayed(0.6f))
                PlayAnim(0.6f);
        }

        public override void FixedUpdate()
        {
            if (!moveCompleted)
            {
                // Moves the player along a straight lerp from start to drop point by the
                // stopwatch's fraction; the drop begins on the step where that fraction reaches 1.
                moveLerpValue = moveStopwatch.TimePercentage;
                parent.rigidbody2D.MovePosition(Vector2.Lerp(startPosition, dropPosition, moveLerpValue));

                if (moveLerpValue >= 1)
                {
                    moveCompleted = true;
                    // Sets the transform directly to dropPosition before throwing, so the drop
                    // starts from the exact target.
                    InitThunderDrop();
                }
            }
        }

        public override void OnLanding()
        {
            base.OnLanding();
            // Landing queues the burst for Update, removes the airborne modifier, re-enables the
            // prevent-fall collider and stops the lightning field once.
            attackQueued = true;
            parent.airborneStat.RemoveMod(airborneStatMod);
            parent.TogglePreventFallCollider(true);

            if (lightningField != null)
            {
                lightningField.Stop();
                lightningField = null;
            }
        }

        public override void ToggleObjects(bool givenStatus)
        {
            base.ToggleObjects(givenStatus);
            ToggleVisuals(givenStatus);
        }

        private void ToggleVisuals(bool givenStatus)
        {
            parent.spriteRenderer.gameObject.SetActive(givenStatus);
            parent.shadowSprite.gameObject.SetActive(givenStatus);
            // The sprite trail returns only if overdriveReady is also true.
            parent.spriteTrail.Toggle(givenStatus && parent.overdriveReady);
        }

        private void InitThunderDrop()
        {
            parent.transform.position = dropPosition;
            parentThrow.ThrowToTargetVector(dropPosition);
        }

        private void PlayAnim(float givenTime)
        {
            parent.anim.PlayDirectional(parent.GSlamAnimStr, startTime: givenTime);
        }
    }

    /// <summary>
    /// Two-stage fan throw. On entry the player moves along the input at speed 12. The first stage
    /// throws three projectiles once, then at the cancel threshold switches to the next-hand
    /// animation and moves again. The second stage throws four projectiles and hands off to
    /// base.ExecuteSkill.
    /// </summary>
    public class UseThunderFan : ProjectileAttackState
    {
        public static string staticID = "UseThunderFan";

        private int totalPosCount = 15;
        private int halfPosCount;
        private ThunderFanProjectile currentFP;
        private Vector2 attackPosition;
        private float parentMoveSpeed = 12;
        private bool isFirstFan;
        private bool throwCompleted;

        private ChaosQuickStopwatch speedStopwatch = new ChaosQuickStopwatch(0.5f);

        public UseThunderFan(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            hasEmpowered = true;
            SetAnimTimes(0.15f, 0.2f, 0.3f, 0.5f, odPauseValue, 1);
        }

        public override void OnEnter()
        {
            base.OnEnter();
            isFirstFan = true;
            throwCompleted = false;
            parent.movement.moveVector = inputVector;
            parent.movement.MoveToMoveVector(parentMoveSpeed, false);
        }

        public override void ExecuteSkill()
        {
            if (isFirstFan)
            {
                // ExecuteSkill may run more than once in the first stage; throwCompleted makes the
                // first fan fire once while the threshold check repeats.
                if (!throwCompleted)
                {
                    throwCompleted = true;
                    ThrowFan();
                }

                if (parent.anim.AnimPlayed(cancelThreshold))
                {
                    isFirstFan = false;
                    parent.anim.PlayDirectional(parent.NextHandAnimStr, startTime: animStartTime);
                    parent.movement.MoveToMoveVector(parentMoveSpeed, false);
                }
            }
            else
            {
                ThrowFan();
                base.ExecuteSkill();
            }
        }

        private void PlayAudio(Vector2 givenPosition)
        {
            SoundManager.PlayAudioWithDistance("BallLightningEnd", givenPosition, overrideVol: 1.25f);
            SoundManager.PlayAudioWithDistance("BoltClaymore", givenPosition);
        }

        private void ThrowFan()
        {
            parent.movement.EndMovement();
            PlayAudio(parent.attackOriginTrans.position);

            attackPosition = parent.attackOriginTrans.position;
            // The stopwatch is restarted on every fan, and each projectile stores its ID, so all
            // projectiles in one fan share the same timing.
            speedStopwatch.IsRunning = true;
            if (isFirstFan)
            {
                for (int j = -1; j <= 1; j++)
                {
                    // Indices -1, 0 and 1 on a 17-step circle (totalPosCount + 2) rotated to the
                    // input give three adjacent directions centered on it.
                    ThrowFanProjectile(attackPosition, Globals.GetRotatedCircleVector(totalPosCount + 2, j, inputVector));
                }
            }
            else
            {
                // halfPosCount = ceil(7.5) + 2 = 10, so j runs 6 to 9: four directions on a
                // 15-step circle rotated to the opposite of the input.
                halfPosCount = Mathf.CeilToInt(totalPosCount * 0.5f) + 2;
                for (int j = halfPosCount - 4; j < halfPosCount; j++)
                {
                    ThrowFanProjectile(attackPosition, Globals.GetRotatedCircleVector(totalPosCount, j, -inputVector));
                }
            }
        }

        private void ThrowFanProjectile(Vector2 givenPosition, Vector2 givenVector)
        {
            // Each projectile spawns one direction vector away from the attack point, rotated to
            // face outward, and is fired with a speed argument of 0.
            currentFP = (ThunderFanProjectile)CreateProjectile(ThunderFanProjectile.Prefab, givenPosition + givenVector, Globals.GetRotationQuaternion(givenVector));
            currentFP.speedStopwatchID = speedStopwatch.ID;
            currentFP.isEmpowered = IsEmpowered;
            currentFP.empTrans = parent.attackOriginTrans;
            FireProjectile(currentFP, givenVector, true, 0f, 0f, string.Empty, false);

            PoolManager.GetPoolItem<ParticleEffect>("LightningStart").Emit(1, givenPosition + givenVector, null, Globals.GetRotationVector(givenVector));
        }
    }

    public partial class UseTornadoKick : SkillState
    {
        private TornadoKickBase currentTK;
        private Attack currentAtk;
        private CircleCollider2D currentAtkCol;
        private Vector2 attackVector;
        private Vector2 currentPosition;
        private ChaosQuickStopwatch dashStopwatch = new ChaosQuickStopwatch(0.125f);
        private ChaosQuickStopwatch kickStopwatch = new ChaosQuickStopwatch(0.2f);
        private ChaosQuickStopwatch postStopwatch = new ChaosQuickStopwatch(0.1f);
        private bool kickStarted;
        private bool tornadoCreated;
        private bool targetHit;
        private string animStr;
        /// <summary>
        /// Dash speed is multiplied by 0.25 and dash duration is overridden to 0.125; dashTimer is
        /// set to the same value at entry.
        /// </summary>
        private const float dashSpeedMultiplier = 0.25f;
        private const float dashDuration = 0.125f;
        private float dashForceEnd = 20f;
        private float dashForceStart;
        private NumVarStatMod dashSpeedMod;
        private NumVarStatMod dashDurationMod;
        private bool finishedDashing;

        public UseTornadoKick(FSM parentFSM, Player parentEnt) : base(staticID, parentFSM, parentEnt)
        {
            isMeleeSkill = true;
            isMovementSkill = true;
            hasEmpowered = true;
            SetAnimTimes(0.2f, 0.2f, 0.5f, 0.8f, 0.9f, 1f);
            dashSpeedMod = new NumVarStatMod("dashOverride", dashSpeedMultiplier, 10, VarStatModType.Multiplicative);
            dashDurationMod = new NumVarStatMod("dashOverride", dashDuration, 10, VarStatModType.OverrideWithMods);
        }

        /// <summary>
        /// A point 1.75 units along the input from the attack origin; for example, origin (2,1) and
        /// input (0,1) give (2,2.75).
        /// </summary>
        private Vector2 AttackPosition => attackVector + (Vector2)parent.attackOriginTrans.position;

        public override void OnEnter()
        {
            BaseOnEnter();
            inputVector = GetInputVector(true, true, true);
            attackVector = inputVector * 1.75f;

            // Current movement is ended before the dash modifiers are added and the dash timer and
            // vector are written directly.
            parent.movement.EndMovement();
            parent.movement.dashSpeedStat.AddMod(dashSpeedMod);
            parent.movement.dashDurationStat.AddMod(dashDurationMod);
            parent.movement.dashTimer = dashDuration;
            parent.movement.dashVector = inputVector;
            // Fall prevention and enemy floor collisions are turned off for the kick.
            parent.TogglePreventFallCollider(false);
            parent.ToggleEnemyFloorCollisions(false);

            animStr = parent.KickAnimStr;

            // The 0.2 s kick stopwatch starts on entry, and the phase flags are reset so each use
            // starts fresh.
            kickStopwatch.IsRunning = true;
            kickStarted = false;
            tornadoCreated = false;
            finishedDashing = true;
            targetHit = false;
        }
    }
}
