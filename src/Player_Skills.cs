using UnityEngine;
using Chaos;
using System;
using Chaos.AnimatorExtensions;

public partial class Player : Entity {

    public partial class UseEarthRebound : BaseJumpState {
        public static string staticID = "UseEarthRebound";

        public override void OnLanding() {
            // If we landed with no target hit, do nothing
            if (!targetHit || hasLanded) {
                return;
            }

            // If we are transitioning to a nextState automatically (hurt or dead) give that state 
            // priority and bypass the unnecessary land attack we dont really need to do in the event
            // we got hurt dying during an ER attack
            if ( fsm.nextStateName.Contains("Hurt") || fsm.nextStateName.Contains("Dead")) {
                return;
            }

            // Base landing logic runs only when a target was hit and no hurt or dead transition is
            // queued.
            base.OnLanding();

            // Play the finish animation
            parent.anim.PlayDirectional(parent.GSlamAnimStr, -1, 0.3f);

            // Visual effect
            PoolManager.GetPoolItem<ParticleEffect>("FloorCrater").
                Emit(1, parent.transform.position);

            // Audio
            SoundManager.PlayAudioWithDistance(gslamAnimStr, parent.transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);

            // Player movement updates
            parent.movement.moveVector = -inputVector;
            parent.movement.MoveToMoveVector();               // Quick bounce back

            // Detonate all related ER objects
            for (int i = erList.Count - 1; i >= 0; i--) {
                // Entries may already be destroyed, so each one is null-checked before it is used.
                if (erList[i] != null) {
                    erList[i].Detonate();
                }
            }

            // Clearing here means the crumble loop in OnExit only reaches rebounds that were never
            // detonated.
            erList.Clear();
        }

        /// <summary>
        /// Rebounds still tracked when the state leaves are crumbled rather than detonated.
        /// </summary>
        public override void OnExit() {
            base.OnExit();

            // Crumble any remaining ERs
            for (int i = erList.Count - 1; i >= 0; i--) {
                if (erList[i] != null) {
                    erList[i].Crumble();
                }
            }
        }

        // Spawn the object that will act as the main way for us to track distance
        void CreateEarthRebound() {
            // Object Setup and Position
            currentER = this.ChaosInst<EarthRebound>(EarthRebound.Prefab, 
                parent.attackOriginTrans.position+(Vector3)inputVector);

            // Latch onto player's position and attack box
            currentER.attack.SetAttackInfo(parent.skillCategory, skillID, 1, false);
            // The knockback and the follow offset use the same inputVector as the spawn offset, so
            // the rebound stays where it spawned relative to the attack origin.
            currentER.attack.knockbackOverwriteVector = inputVector;
            currentER.followTrans = parent.attackOriginTrans;
            currentER.followOffset = inputVector;

            // Assign the stopwatch
            currentER.lerpStopwatch = attackStopwatch;

            // Assign the Attack Box Delegate
            currentER.attack.entityCollisionEventHandlers -= OnTargetHit;
            // Removing before adding leaves OnTargetHit subscribed only once on this attack, even
            // if this runs again for the same object.
            currentER.attack.entityCollisionEventHandlers += OnTargetHit;

            // Every rebound is tracked so that landing can detonate it or exit can crumble it.
            erList.Add(currentER);
        }

        // When we hit the bounce-up attack, set the flag to hit state
        void OnTargetHit(Entity givenEntity) {
            // Every hit halts movement, but only the hit that reaches maxComboCount arms the
            // landing attack.
            parent.movement.EndMovement();

            // Determine when to fall
            if (comboCounter >= maxComboCount) {
                // OnLanding checks this flag. Without it, landing does nothing and the rebounds
                // are crumbled in OnExit instead of detonated.
                targetHit = true;
            }
        }

        // If all the prerequisites are done, initialize the jump and all related variables for it!
        // This uses the Throwing script to physically move the player to the jump position
        // Stopwatches are used to track the jump and landing times
        void InitJump() {
            // The jump goes opposite to the input, toward startPosition - inputVector * jumpRange.
            // A wall and obstacle linecast shapes the target, and the result is then moved half a
            // step back along inputVector. For example, with input (1,0), start (0,0), range 5 and
            // nothing in the way, the target is (-4.5,0).
            jumpStarted = true;
            // startPosition from base is the player world pos
            startPosition = parent.transform.position;

            //Set up flags that mark the player as "airborne"
            parent.spriteRenderer.sortingLayerName = "UI";

            // Set the throw script variables
            SetThrowValues();

            // The Player Throwing script does the Throw/Jump calculation
            parent.throwScript.ThrowToTargetVector(Globals.GetLinecastVector(startPosition,
                startPosition - inputVector * jumpRange, ChaosCollisions.layerAllWallAndObst) + inputVector * 0.5f);

            // Fire a jump sound effect
            SoundManager.PlayAudioWithDistance("StandardJump", startPosition, null, 24f);

            // Player begins jumping higher. Spawn a puff of dust at their foot.
            PoolManager.GetPoolItem<DustEmitter>().
                EmitCircle(50, 0.25f, emitPosition: startPosition + Vector2.up * 0.5f);

            // Flags
            hasLanded = false;
            collidersEnabled = false;
            ToggleObjects(false);

            // Removing before adding keeps OnLanding subscribed only once, even across repeated
            // jumps.
            parentThrow.onLandingEventHandlers -= OnLanding;
            parentThrow.onLandingEventHandlers += OnLanding;

            // Reset and start the landing stopwatch
            landingStopwatch.SetDelay(0.1f);
        }
    }

    public class UseEarthShield : SkillState {
        public static string staticID = "UseEarthShield";
        int normalGuardCount = 3;

        BoulderShield curShield;
        Vector3 targetVector;

        // Used to determine the guard refund
        bool guardOccurred = false;
        bool reflectOccurred = false;
        /// <summary>
        /// For input (1,0), the shield sits 0.66 units ahead of the attack origin.
        /// </summary>
        float shieldOffset = 0.66f;

        public UseEarthShield(FSM fsm, Player parentPlayer) : base(staticID, fsm, parentPlayer) {
            isHoldSkill = true;
            animHoldTime = 0f;
            animStartTime = 0.1f;

            cancelThreshold = 0.55f;
            runThreshold = odPauseValue;

            InitChargeSkillSettings(normalGuardCount, 0.0f, skillData, this);
        }

        public override void OnEnter() {
            // Main Setup
            base.OnEnter();

            // Clearing out flag
            guardOccurred = false;
            // The state object is reused across uses, so both flags are reset on every entry.
            reflectOccurred = false;

            // Shield Spawn setup
            curShield = this.ChaosInst<BoulderShield>(BoulderShield.Prefab,
                parent.attackOriginTrans.position+(Vector3)inputVector*shieldOffset);
            curShield.disableOrbit = true;
            curShield.audioPlayed = true;
            curShield.anim.Play("Hold", -1, 0f);
            curShield.destroyDelay = 0.25f;
            curShield.playFXOnDestroy = false;
            // The shield takes no damage of its own, and guarding goes through the player's guard
            // count.
            curShield.health.enabled = false;
            curShield.health.showDamageNumbers = true;
            curShield.hurtBoxCollider.enabled = false;
            UpdateShieldAndPlayer();

            // This increment is undone at most once per use: by ExecuteSkill when no guard
            // occurred, or by OnExit when the skill neither executed nor guarded. When a guard
            // occurred, neither of them decrements it.
            parent.health.guardCountStat.CurrentValue++;

            // Stop the attack hitbox
            curShield.attack.collider.enabled = false;
            curShield.attack.SetAttackInfo(parent.skillCategory, staticID);

            // Add Delegates
            parent.health.guardEventHandlers += OnGuardEvent;
            curShield.negateProjectiles.reflectEventHandlers += OnReflect;
        }

        public override void Update() {
            // Main Setup
            base.Update();

            // Check if we can cancel; preempts OD Skills and Dash
            if (CancelToSkills(false)) {
                return;
            }

            // Once the skill has gone off, leave the state
            if (SkillExecuted) {
                ExitToSkillOrRunOrIdle();
                return;
            }

            UpdateShieldAndPlayer();
        }

        // Happens when an attack is mitigated via man-at-arms
        public override void ExecuteSkill() {
            // Besides the hit, this launches the player along targetVector. For a unit vector
            // (1,0) and a dash duration stat of 0.15, the velocity is 26 * 0.15 * 4 = 15.6 along
            // x.
            base.ExecuteSkill();

            if (!guardOccurred) {
                parent.health.guardCountStat.CurrentValue--;
            }
            curShield.attack.transform.position = parent.attackOriginTrans.position + targetVector;
            curShield.attack.knockbackOverwriteVector = (Vector2)targetVector;
            ((CircleCollider2D)curShield.attack.collider).radius = 1.25f;

            // Activate the attack
            curShield.attack.EnableForOneFrame();

            // Initial ODShift!
            parent.rigidbody2D.velocity = (Vector2)targetVector * 26f *
                parent.movement.dashDurationStat.CurrentValue * 4;

            // Destroy the shield
            DestroyShield();
        }

        // Rotation and Positioning updates for both objects
        public void UpdateShieldAndPlayer(Vector3 targetPos = default(Vector3)) {
            // A zero targetPos means "no attacker", and the shield then follows inputVector. A
            // target lying exactly at the world origin is treated the same way.
            if (targetPos != Vector3.zero) {
                parent.FaceTarget(targetPos, 4, false);
                targetVector = (targetPos - parent.transform.position).normalized;
            }
            else {
                targetVector = inputVector;
            }

            // This is replayed from animStartTime on every update, so the pose is held for as long
            // as the shield is up.
            parent.anim.PlayDirectional(parent.BackhandAnimStr, -1, animStartTime);

            curShield.transform.position = 
                parent.attackOriginTrans.position + targetVector*shieldOffset;
            curShield.UpdateShieldSprite(targetVector);
        }

        // Call execution with the position of the attacker
        void OnGuardEvent(AttackInfo givenAtkInfo) {
            // Guard and reflect each block their own repeat and each other. Only the first of the
            // two per use runs ExecuteSkill.
            if (guardOccurred) {
                return;
            }

            // The flag is set before the reflect check. This means ExecuteSkill and OnExit skip
            // their decrement even when a reflect has already executed the skill.
            guardOccurred = true;
            if (reflectOccurred) {
                return;
            }
            UpdateShieldAndPlayer(givenAtkInfo.attackVec);
            ExecuteSkill();
        }

        void OnReflect(NegateProjectiles negate, Collider2D other) {
            if (reflectOccurred) {
                return;
            }

            reflectOccurred = true;
            if ( guardOccurred) {
                return;
            }

            UpdateShieldAndPlayer(other.transform.position);
            ExecuteSkill();
        }

        // Destroys the shield 
        void DestroyShield() {
            // destroyQueued makes repeat calls harmless. This runs from ExecuteSkill and again
            // from OnExit.
            if (curShield != null && !curShield.destroyQueued) {
                PoolManager.GetPoolItem< RockBurstDirectionalEffect>("RockBurstDirectionalEffect").EmitSingle(
                    RockDebrisType.Default, 4,
                    curShield.transform.position + targetVector, null,
                    Globals.GetRotationVector(targetVector));

                PoolManager.GetPoolItem<RockDebrisEmitter>().Emit(6,
                    curShield.transform.position + targetVector,
                    RockDebrisEmitter.SmallCircleFastExplosionOverride);

                // Cleanup
                parent.health.guardEventHandlers -= OnGuardEvent;
                curShield.negateProjectiles.reflectEventHandlers -= OnReflect;
                curShield.spriteRenderer.enabled = false;

                // Set up Pooling
                curShield.Reset();
            }
        }

        // If we cancel out early, we need to be able to clean these objects!
        public override void OnExit() {
            DestroyShield();
            // This balances the increment in OnEnter for a use that ended with no execution and no
            // guard. The other path is ExecuteSkill's decrement, so the count is never lowered
            // twice.
            if (!SkillExecuted && !guardOccurred) {
                parent.health.guardCountStat.CurrentValue--;
            }
        }
    }

    // The aura that permeates around you
    public class UseElectricAura : SkillState {
        public static string staticID = "UseElectricAura";
        ElectricAura currentEA;

        float duration;

        public UseElectricAura(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity) {
            hasEmpowered = true;
            isBuffSkill = true;
            SetAnimTimes(0.2f, 0.2f, 0.3f, 0.5f, 0.7f, 1f);
        }

        public override string OnEnterAnimStr {
            get {
                return parent.PBAoEAnimStr;
            }
        }

        /// <summary>
        /// Only one aura can be active at a time. After the aura object is destroyed, Unity's null
        /// check lets the skill be ready again.
        /// </summary>
        public override bool IsReady() {
            // Buff Skill validity check
            return currentEA == null && base.IsReady();
        }

        // Once we are entirely done, spawn the aura object
        public override void ExecuteSkill() {
            base.ExecuteSkill();

            // Object setup
            currentEA = this.ChaosInst<ElectricAura>(ElectricAura.Prefab,
                null, null, parent.spriteRenderer.transform);

            // Positional Updates
            currentEA.transform.localPosition = Vector3.up * 0.9f;    // Arbitrary "highest point" for the spawn point of this skill

            // Attach this object to the player
            currentEA.parentEntity = parent;
            currentEA.attack.SetAttackInfo(parent.skillCategory, skillID);
            currentEA.isEmpowered = IsEmpowered;

            // A single value drives both the aura's lifetime and the cast bar countdown.
            duration = skillData.GetValue<float>("duration");
            currentEA.duration = duration;

            parent.hud.castBar.StartCountDown(duration);

            // Audio
            SoundManager.PlayAudioWithDistance("LightningStrike", parent.attackOriginTrans.position);

            // Camera
            CameraController.ShakeCamera(0.5f, false);
        }
    }
    public class UseExplosiveCharge : SkillState {
        public static string staticID = "UseExplosiveCharge";

        static GameObject _prefab;

        public static GameObject Prefab {
            get {
                // The prefab loads once and is shared by every instance through the static field.
                return _prefab ?? (_prefab = ChaosBundle.Get("Assets/Prefabs/PlayerSkills/ExplosiveCharge.prefab"));
            }
        }

        // LOCALS -------
        float curFuseTime;
        bool finishedDashing = false;

        // Object Related
        GameObject attackObj;
        Attack attack;
        Rigidbody2D attackRigidbody2D;
        ParticleEffect effectEmitter;
        ParticleSystemOverride pSysOverride;

        // VarStatMods
        NumVarStatMod dashDurationMod, dashSpeedMod;

        // Changes with level
        float fuseTimeIncrement = 0.1f;
        /// <summary>
        /// These defaults match the non-empowered branch of SetEmpowered.
        /// </summary>
        float startFuseTime = 0.8f;
        float maxFuseTime = 1.1f;
        float dashDuration = 0.15f;
        float dashSpeed = 24f;

        public UseExplosiveCharge(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity) {
            isMeleeSkill = true;
            isMovementSkill = true;
            allowSelfTransition = true;
            hasEmpowered = true;

            SetAnimTimes(0.25f, 0.2f, 0.3f, 0.6f, 0.8f, 1f);

            dashDurationMod = new NumVarStatMod(skillID, dashDuration, 10,
                VarStatModType.OverrideWithMods);
            dashSpeedMod = new NumVarStatMod(skillID, dashSpeed, 10,
                VarStatModType.OverrideWithMods);

            pSysOverride = new ParticleSystemOverride() {
                radius = 0.25f
            };
            InitChargeSkillSettings(3, 0.0f, skillData, this);
        }

        // Setting up empowered variables here
        public override void SetEmpowered(bool givenStatus, BoolVarStatMod givenMod) {
            base.SetEmpowered(givenStatus, givenMod);
            if (IsEmpowered) {
                startFuseTime = 0.6f;
                maxFuseTime = 0.9f;
                dashDuration = 0.2f;
            }
            else {
                startFuseTime = 0.8f;
                maxFuseTime = 1.1f;
                dashDuration = 0.15f;
            }

            // Only the duration mod follows the empowered state. The speed mod stays at 24.
            dashDurationMod.modValue = dashDuration;

        }

        // Setting skill values
        public override void OnEnter() {
            base.OnEnter();
            // The fuse restarts at its base on every entry, including self transitions.
            curFuseTime = startFuseTime;
            finishedDashing = false;
            parent.movement.dashDurationStat.AddMod(dashDurationMod);
            parent.movement.dashSpeedStat.AddMod(dashSpeedMod);
            // The timer is set from the raw field, not from the stat that the mod was just added
            // to.
            parent.movement.dashTimer = dashDuration;

            inputVector = GetInputVector(true, true, true);
            parent.movement.dashVector = inputVector;

            // Remove the preventFall collider from the object
            parent.TogglePreventFallCollider(false);
            // And turn off the area around the enemy where you can stand
            parent.ToggleEnemyFloorCollisions(false);

            // Audio
            SoundManager.PlayAudioWithDistance("FireWallStart", parent.transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);

            attackObj = Globals.ChaosInst<Transform>(Attack.CirclePrefab, parent.playerObjTrans,
                parent.attackOriginTrans.position).gameObject;
            attack = attackObj.GetComponent<Attack>();
            attackRigidbody2D = attackObj.GetComponent<Rigidbody2D>();
            // A new attack object is created on each entry, so this subscription needs no earlier
            // removal.
            attack.entityCollisionEventHandlers += HitEvent;
            attack.SetAttackInfo(parent.skillCategory, staticID);
            attack.knockbackOverwriteVector = inputVector;

            // Camera
            CameraController.ShakeCamera(0.3f, false);

            // FX at start of animation
            PoolManager.GetPoolItem<FireBurst>().EmitSingle(3,
                parent.attackOriginTrans.position + (Vector3)inputVector * 0.5f, null,
                Globals.GetRotationVector(inputVector));

            // Setup the FX for the duration of the skill
            effectEmitter = PoolManager.GetPoolItem<ParticleEffect>("FlameCircleBurstEmitter");
            effectEmitter.reqFollowTrans = true;
            effectEmitter.Play(overdriveMaxValue, parent.attackOriginTrans.position,
                pSysOverride, followTransform: parent.attackOriginTrans, loop: true);
        }

        // Forceful execution; cancellation options are OR in TransitionStates / Transition to self
        public override void Update() {
            // Until the dash ends, no cancel or transition is taken. After it ends, a chain into a
            // skill is tried first, and PlayerSlide is the fallback.
            UpdateRepeatLock();
            if (!finishedDashing) {
                return;
            }

            // Transition to skills
            if (parent.TransitionToSkill(skillSlot, true)) {
                return;
            }

            // Exit!
            fsm.ChangeState("PlayerSlide", false);
        }

        public override void FixedUpdate() {
            if (!finishedDashing) {
                // The hitbox is pinned 0.5 units ahead of the attack origin on every physics step
                // of the dash.
                attackRigidbody2D.MovePosition(parent.attackOriginTrans.position +
                    (Vector3)inputVector * 0.5f);

                // The dash keeps running while this returns false.
                if (!parent.movement.DashToTarget(null, false, false, true)) {
                    return;
                }

                // Once the dash is exhausted, we exit and delete the collider
                finishedDashing = true;
                // OnExit destroys this object again only if it still exists, so both paths can
                // run.
                MonoBehaviour.Destroy(attackObj);
            }
        }

        // When we exit, we make sure everything is in order
        public override void OnExit() {
            base.OnExit();

            // Re-Add the preventFall collider
            parent.ToggleEnemyFloorCollisions(true);
            parent.TogglePreventFallCollider(true);

            // Get rid of any mods
            parent.movement.dashDurationStat.RemoveMod(dashDurationMod);
            parent.movement.dashSpeedStat.RemoveMod(dashSpeedMod);

            // Remove the attack object
            if (attackObj != null) {
                MonoBehaviour.Destroy(attackObj);
            }

            // Stop the FX
            if (effectEmitter != null) {
                effectEmitter.Stop();
            }

        }

        public void HitEvent(Entity ent) {
            // Spawn a hitzone
            FireBomb.SpawnFireBomb(ent.hurtBoxTransform.position, parent.skillCategory, staticID, ent, curFuseTime, IsEmpowered, (Vector3?)inputVector);

            // Each hit lengthens the fuse of the next bomb by 0.1, up to the max. Normal use gives
            // 0.8, 0.9, 1.0, 1.1, 1.1. Empowered use gives 0.6, 0.7, 0.8, 0.9, 0.9.
            curFuseTime = Mathf.Clamp(curFuseTime + fuseTimeIncrement, 0f, maxFuseTime);
        }
    }

    // Fire Blast Idea is the same as the flameburst ball thing you throw in MMZ
    public class UseFireBlastState : SkillState {
        public static string staticID = "UseFireBlast";
        FireBlast currentFB;

        // OD Variables
        int ultStopwatchID;
        float ultDuration;
        AudioSource odLoopAudio;

        public UseFireBlastState(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity) {
            SetAnimTimes(0.1f, 0.6f, 0.2f, 0.8f, 0.9f, 1f);
            hasEmpowered = true;
            hasSignatureVariant = true;
        }

        public override string OnEnterAnimStr {
            get {
                return parent.PBAoEAnimStr;
            }
        }

        public override void OnEnter() {
            base.OnEnter();

            // The level is 3 for the ultimate, 2 when empowered, and 1 otherwise.
            SetSkillLevel(isUltimate ? 3 : IsEmpowered ? 2 : 1);
        }

        // Creates the object at the terrain interden
        public override void ExecuteSkill() {
            base.ExecuteSkill();

            // Create the object at our position
            currentFB = this.ChaosInst<FireBlast>(FireBlast.Prefab, givenQuaternion:
                Globals.GetRotationQuaternion(inputVector));

            currentFB.attack.SetAttackInfo(parent.skillCategory, skillID, currentLevel, isUltimate);
            currentFB.attack.knockbackOverwriteVector = inputVector;

            if (isUltimate) {
                currentFB.CircleBlast();

                ultDuration = skillData.GetValue<float>("duration", currentLevel);
                parent.hud.castBar.StartCountDown(ultDuration);

                ultStopwatchID = ChaosStopwatch.Begin(ultDuration);
                PlayAudio();
            }
            else {
                currentFB.Blast();
                // Camera
                CameraController.ShakeCamera(0.4f, false);
            }
        }

        public override void ConcludeSkill() {

            // During the ultimate's timed window, the blast follows the player and can be
            // re-aimed. After the window closes, or for a normal cast, the state exits.
            if (isUltimate && !ChaosStopwatch.Check(ultStopwatchID)) {
                // Check if we can cancel; preempts OD Skills and Dash
                if (CancelToDash(false)) {
                    return;
                }

                if (currentFB == null) {
                    return;
                }

                // Audio
                PlayAudio();

                // Position
                currentFB.transform.position = parent.attackOriginTrans.position;

                // Input
                inputVector = GetInputVector(true, true, false);

                // Animation Directional
                parent.anim.PlayDirectional(parent.PBAoEAnimStr, -1, animHoldTime);

                // If we don't get input, make sure we don't accidentally
                if (inputVector == Vector2.zero) {
                    // With no input, the blast keeps its last direction.
                    return;
                }

                // Direction
                currentFB.attack.knockbackOverwriteVector = inputVector;
                currentFB.transform.localEulerAngles = Globals.GetRotationVector(inputVector);
            }
            else {
                ExitToSkillOrRunOrIdle();
                StopAudio();
            }
        }

        // If this is the form we have when we end, we do nothing
        public override void OnExit() {
            base.OnExit();

            parent.hud.castBar.StopCasting();

            if (currentFB != null) {
                currentFB.EndAllAttacks();
            }

            StopAudio();

        }

        void PlayAudio() {
            // This runs every ConcludeSkill frame, so a new loop starts only when none is playing,
            // which avoids stacking sources.
            if (odLoopAudio == null || !odLoopAudio.isPlaying) {
                odLoopAudio = SoundManager.PlayAudioWithDistance("FireBlastODLoop",
                    originTrans: parent.transform);
            }
        }

        void StopAudio() {
            // The end sound plays only if a loop was playing. Clearing the field stops a second
            // call, from ConcludeSkill and then OnExit, from playing it twice.
            if (odLoopAudio != null) {
                odLoopAudio.Stop();
                odLoopAudio = null;

                SoundManager.PlayAudioWithDistance("FireBlastODEnd",
                    parent.transform.position);
            }
        }

    }

    // Flame Bounce is a bouncing fire ball with lots of like knockback possibilities. It flies through terrain and fires until you tell it to stop a-la Charm cast
    public class FireBounceBasic : MeleeAttackState {
        public static string staticID = "FireBounceBasic";
        FireBounce currentFB;

        public FireBounceBasic(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity) {
            isBasic = true;
            isProjectileSkill = true;
            hasEmpowered = true;
            // The projectile is not parented to the player and is not destroyed on exit, so it
            // outlives this state.
            setParent = false;
            destroyAttackObjectOnExit = false;
            maxComboCount = 3;
            animStartTime = 0.1f;
            animExecTime = 0.25f;

            baseCancelThreshold = 0.4f;
            finalCancelThreshold = 0.6f;

            baseRunThreshold = 0.7f;
            finalRunThreshold = 0.8f;

            baseExitThreshold = 1f;
            finalExitThreshold = 1f;

            finalAttackScale = 1.25f;
            flipObjectForBackhand = false;

            // Initial
            attackMoveSpeedMod = new NumVarStatMod(attackMoveModString, 1f, 10,
                VarStatModType.OverrideWithMods);
            // Final
            finalAttackMoveSpeedMod = attackMoveSpeedMod;
        }

        // Makes a hit scan and attacks what it finds
        public override void ExecuteAttack() {

            // Stop the user for a bit
            parent.movement.EndMovement();

            // Combo count and self transition are handled before the projectile is spawned, so
            // each attack in the combo spawns its own fireball.
            HandleComboCount(comboCounter);
            HandleSelfTransition(comboCounter);

            CreateFireBounce();
        }

        // Creates the FireBounce Projectile
        void CreateFireBounce() {
            currentFB = this.ChaosInst<FireBounce>(FireBounce.Prefab, parent.transform.position);

            // Set up the object as a projectile and attack things
            currentFB.parentObject = parent.gameObject;
            currentFB.parentEntity = parent;
            currentFB.attackBox.SetAttackInfo(parent.skillCategory, skillID, currentLevel);
            currentFB.attackBox.knockbackOverwriteVector = inputVector;
            currentFB.moveVector = inputVector;
            currentFB.isEmpowered = IsEmpowered;

            PoolManager.GetPoolItem<FireBurst>().EmitSingle(3, parent.attackOriginTrans.position,
                null, Globals.GetRotationVector(inputVector));
        }
    }

    // FireMinion is a trailing minion that fires at any enemy unfortunate enough to provoke it
    public class UseFireMinion : BaseSummonState {
        public UseFireMinion(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity) {
            hasEmpowered = true;
            minionPrefab = FireMinion.Prefab;
            maxSummonCount = 3;
        }

        public override string OnEnterAnimStr {
            get {
                return parent.PBAoEAnimStr;
            }
        }
        /// <summary>
        /// Static initialisation runs before any constructor, so declaring this after the
        /// constructor is harmless.
        /// </summary>
        public static string staticID = "UseFireMinion";
    }

    // Flame Buster is a fire ball directed toward a targeted enemy that fires after a charge up with huge knockback
    public class UseFlameBuster : ProjectileAttackState {
        public static string staticID = "UseFlameBuster";

        FlameBuster currentFB;
        GameObject primaryAtkObj;
        Vector2 atkPosition;

        bool primaryFired = false;

        // Hold on primary completion and slightly slow the player while firing the second shot
        NumVarStatMod attackMoveSpeedMod;

        public UseFlameBuster(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity) {
            hasEmpowered = true;

            SetAnimVars();
            // A priority 10 override sets move speed to 12 while firing, and OnExit removes it.
            attackMoveSpeedMod = new NumVarStatMod(skillID, 12f, 10, VarStatModType.OverrideWithMods);
        }

        public override string OnEnterAnimStr {
            get {
                return parent.ForehandAnimStr;
            }
        }

        void SetAnimVars(bool isPrimary = true) {

            // Trigger the forehand animation
            if (isPrimary) {
                SetAnimTimes(0.1f, 0.2f, 0.3f, 0.4f, 0.6f, 1f);
            }
            else {
                SetAnimTimes(0.1f, 0.2f, 0.25f, 0.6f, 0.8f, 1f);
            }
        }

        public override void OnEnter() {
            // Primary timings are restored before base.OnEnter. A previous use may have left the
            // secondary timings set.
            SetAnimVars();
            base.OnEnter();
            primaryFired = false;
            parent.movement.moveSpeedStat.AddMod(attackMoveSpeedMod);
        }

        public override void Update() {
            // Cancelling is only offered after a shot has actually fired.
            if (SkillExecuted && CancelToSkills(false)) {
                return;
            }

            base.Update();
        }

        public override void ExecuteSkill() {
            base.ExecuteSkill();

            // We fire the weak version first if this is the first activation
            ShootBuster(!primaryFired);


            // Camera shake as well
            CameraController.ShakeCamera(0.25f, false);
        }

        // Override the run method to allow us to retrigger the skill animation after the primary launch has happened
        public override void ConcludeSkill() {

            // The second time through, the skill has finished and the state leaves.
            if (primaryFired) {
                ExitToSkillOrRunOrIdle();
                return;
            }

            // When the run threshold is reached, clearing SkillExecuted lets ExecuteSkill fire a
            // second time, and that second shot is the secondary.
            if (parent.anim.AnimPlayed(runThreshold)) {
                primaryFired = true;
                SkillExecuted = false;

                inputVector = GetInputVector(true, true, true);
                parent.movement.moveVector = inputVector;
                parent.movement.MoveToMoveVector();

                // The secondary timings must be set before the kick animation restarts from
                // animStartTime.
                SetAnimVars(false);
                parent.anim.PlayDirectional(parent.KickAnimStr, -1, animStartTime);

                // Camera shake when the attack comes out
                CameraController.ShakeCamera(0.25f, false);
            }
        }

        public override void OnExit() {
            base.OnExit();
            parent.movement.moveSpeedStat.RemoveMod(attackMoveSpeedMod);
        }
        void ShootBuster(bool isPrimary = true) {

            // Use the appropriate level
            SetSkillLevel(isPrimary ? 1 : 2);

            // Calc the attack position for the initial point where the shot will spawn
            atkPosition = parent.attackOriginTrans.position;

            // Create the object and set the OD Mag pos
            currentFB = (FlameBuster)base.CreateProjectile(FlameBuster.Prefab, atkPosition);
            currentFB.isEmpowered = IsEmpowered;
            currentFB.isPrimary = isPrimary;

            // Since the primary attacks are the pushvectors for the secondaries, we need a few modifications to make things clean
            if (isPrimary) {
                // The primary's attack box is kept so the next secondary shot can be handed it.
                primaryAtkObj = currentFB.attackBox.gameObject;

                // We move the object in the direction of the input by half a unit to account for logic with the options providing a terminate velocity of 0
                currentFB.transform.position += (Vector3)inputVector * 0.5f;

                // Spawn the ending fx at the old position
                PoolManager.GetPoolItem<FireBurst>().EmitSingle(10,
                    atkPosition - inputVector * odPauseValue, null, Globals.GetRotationVector(inputVector));
            }
            else {
                // We move it along message to the initial attack (primary completion message)
                currentFB.primaryAtkObj = primaryAtkObj;

                // Spawn initial FX at the new position
                PoolManager.GetPoolItem<FireBurst>().EmitSingle(5, atkPosition,
                    null, Globals.GetRotationVector(inputVector));
            }

            base.FireProjectile(currentFB, inputVector, true, 0f);
        }
    }

    // Flame Leap is a forward jump that falls while striking all nearby enemies
    public partial class UseFlameLeap : BaseJumpState {
        FlameLeap currentFL;
        Vector2 currentPosition;

        // Control Flags
        bool fallAnimPlayed = false;
        bool attackQueued = false;
        bool attackFirstFrame = false;

        // ODEffect FireRapidEffect
        FireRapidEffect frEffect;
        string jumpAnimName = "Jump";
        string fallAnimName = "Fall";

        // Empowered
        float attackScale = 2.5f;

        public UseFlameLeap(FSM fsm, Player parentPlayer) : base(staticID, fsm, parentPlayer) {
            isMeleeSkill = true;
            hasEmpowered = true;

            animStartTime = 0f;
            animExecTime = 0.3f;

            jumpRange = 7f;
            jumpTime = 0.35f;
            jumpHeight = 2.5f;
            jumpBalance = 0.625f;
            landingDelay = 0.35f;

        }
    }
}
