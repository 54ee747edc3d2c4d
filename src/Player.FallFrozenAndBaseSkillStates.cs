/*
 * Nested Player states that handle falling into pits, recovering by a hidden teleport move,
 * breaking out of a freeze, and a set of skill states: base dash, jump, summon and ward states
 * plus several concrete skills built on them. PlayerFallState waits for its base FallState to
 * finish, applies fall damage once, and then picks a respawn point. That point is a co-op
 * partner's position, a free spot near the pre-fall position, or the last checkpoint. A living
 * player then requests a teleport move; a dead one is placed there directly. PlayerTeleToLocState
 * hides the player, lerps them to parent.reqTeleLocation, spawns an ally portal and returns to the
 * default state. Most states here switch colliders, stat modifiers or ally-list membership in
 * OnEnter and undo it in OnExit, so those pairs must be changed together.
 */
using Chaos;
using Chaos.AnimatorExtensions;
using Chaos.ListExtensions;
using System.Collections.Generic;
using System;
using UnityEngine;

public partial class Player : Entity
{
    #region PlayerFallState
    /// <summary>
    /// Player fall handling on top of FallState; nothing in Update runs until the base state
    /// reports finishedFalling.
    /// </summary>
    public class PlayerFallState : FallState
    {
        public Player parent;
        /// <summary>
        /// Result of the fall damage; false makes the respawn block run at once instead of waiting
        /// for fallDelay.
        /// </summary>
        bool playerAlive;
        bool damageTaken;
        /// <summary>
        /// Vector2.zero here means no eligible partner was found; it is reset on every entry
        /// because the state object is reused.
        /// </summary>
        Vector2 otherPlayerPos;
        int fallDelayStopwatchID;
        AttackInfo fallAtkInfo;
        Vector2 respawnLoc;
        /// <summary>
        /// Seconds between taking fall damage and respawning a player who survived.
        /// </summary>
        float fallDelay = 1f;
        public PlayerFallState(string stateName, FSM parentFSM, Player parentEntity) : base(stateName, parentFSM, parentEntity)
        {
            parent = parentEntity;
            // Built once and reused for every fall: 25 damage, no hit stun and no crit chance.
            fallAtkInfo = new AttackInfo();
            fallAtkInfo.skillID = "Pit";
            fallAtkInfo.damage = 25;
            fallAtkInfo.canHitStun = false;
            fallAtkInfo.critHitChance = 0;
        }

        public override void OnEnter()
        {
            base.OnEnter();
            otherPlayerPos = Vector2.zero;
            playerAlive = true;
            damageTaken = false;
            // The facing direction is appended to "Hurt" only when the player has per-direction
            // hurt animations.
            parent.anim.PlayDirectional("Hurt" + (parent.multiAnimHurt ? parent.facingDirection.ToString() : string.Empty));
            GameDataManager.gameData.gameStats.UpdateIntStatValue(GameData.Stat.Fall, 1);
            // The hurtbox is disabled and the player is removed from the ally list while falling;
            // OnExit restores both.
            parent.hurtBoxCollider.enabled = false;
            GameController.allies.Remove(parent.gameObject);
        }

        public override void Update()
        {
            base.Update();
            if (!finishedFalling) return;

            // take damage
            if (!damageTaken)
            {
                damageTaken = true;
                playerAlive = TakeFallDamage();
                fallDelayStopwatchID = ChaosStopwatch.Begin(fallDelay);
            }

            // Proceeds when the delay has elapsed or at once if the fall was fatal.
            if (ChaosStopwatch.Check(fallDelayStopwatchID) || !playerAlive)
            {
                // co-op
                if (GameController.coopOn && !GameController.pvpOn && !Application.loadedLevelName.Contains("PvP"))
                {
                    // Partners are looked for only in co-op, outside PvP and outside levels whose
                    // name contains "PvP". The loop keeps overwriting otherPlayerPos, so the last
                    // eligible player in activePlayers wins. Dead or falling partners are skipped.
                    foreach (Player player in GameController.activePlayers)
                    {
                        if (player.playerID != parent.playerID &&
                            !player.fsm.currentStateName.Contains("Dead") &&
                            !player.fsm.currentStateName.Contains("Fall"))
                        {
                            otherPlayerPos = player.transform.position;
                        }
                    }
                }

                // The partner's position is used only if one was found, the pit-layer circle check
                // at radius 0.25 returns true, and the partner is at least 10 units from the
                // fallen player. For example, a partner 12 units away becomes the respawn point,
                // while one 6 units away sends the code to the fallback.
                if (otherPlayerPos != Vector2.zero &&
                    Globals.CheckCircle(otherPlayerPos, 0.25f, ChaosCollisions.layerPit) &&
                    Vector2.Distance(parent.transform.position, otherPlayerPos) >= 10)
                {
                    respawnLoc = otherPlayerPos;
                }
                else
                {  // if otherPlayerPos is zero || otherPlayerPos is too close
                    // A free spot near where the player stood before falling; a zero result means
                    // none was found, so the last checkpoint is used.
                    respawnLoc = GetAvailableNearbyLocation(parent.fall.preFallPos, false, true);

                    if (respawnLoc == Vector2.zero)
                        respawnLoc = parent.lastCheckpoint;
                }

                // alive
                if (playerAlive) 
                {
                    // A surviving player is not moved here; the move is requested and carried out
                    // toward respawnLoc.
                    parent.RequestTeleportMoveToLocation(respawnLoc);
                }
                // dead
                else
                {
                    // A dead player is placed directly at the respawn point and an ally portal is
                    // spawned there.
                    parent.transform.position = respawnLoc;
                    SpawnAllyPortal(parent.transform.position, 1);
                }

                return;
            }
        }

        public override void OnExit()
        {
            base.OnExit();
            // Undoes the hurtbox and ally-list changes from OnEnter.
            parent.hurtBoxCollider.enabled = true;
            GameController.allies.Add(parent.gameObject);
        }

        /// <summary>
        /// Applies the pit damage without the usual hit spark and emits a medium spark aimed 2
        /// units downward instead. It returns true while health stays above zero; Update uses that
        /// to choose between the teleport and the death path.
        /// </summary>
        public bool TakeFallDamage()
        {
            // showHitSpark is turned off only around TakeDamage and then turned back on, so other
            // damage keeps its normal spark.
            parent.health.showHitSpark = false;
            parent.health.TakeDamage(fallAtkInfo, null);
            parent.health.showHitSpark = true;
            PoolManager.GetPoolItem<HitSparkEmitter>()
                       .EmitSingle(HitSparkType.Medium, parent.transform.position,
                                   parent.transform.position + (Vector3.down * 2), Health.playerHitSparkPSysOverride);
            return parent.health.healthStat.CurrentValue > 0;
        }
    }
    #endregion

    #region PlayerTeleToLocState
    /// <summary>
    /// Hides the player and slides them to parent.reqTeleLocation over a 0.2 second stopwatch, then
    /// spawns an ally portal and returns to the default state.
    /// </summary>
    public class PlayerTeleToLocState : State<Player>
    { 
        BoolVarStatMod airborneMod;
        FallMoveEffect currentFMEffect;
        bool moveCompleted;
        float moveLerpValue;
        /// <summary>
        /// Its TimePercentage drives the lerp in FixedUpdate; the move is complete once it reaches
        /// 1.
        /// </summary>
        ChaosQuickStopwatch moveStopwatch = new ChaosQuickStopwatch(0.2f);

        public PlayerTeleToLocState(string newName, FSM newFSM, Player newPlayer) : base(newName, newFSM, newPlayer) 
        {
            // The airborne modifier is keyed by the state's name and is applied or removed through
            // ToggleTeleVars.
            airborneMod = new BoolVarStatMod(newName, true, 10);
        }

        public override void OnEnter()
        {
            parent.anim.PlayDirectional("Hurt" + parent.facingDirection.ToString());
            // Hides the player and disables collisions for the move; OnExit passes true to reverse
            // every change.
            ToggleTeleVars(false);
            GameController.allies.Remove(parent.gameObject);
            moveStopwatch.IsRunning = true;
            moveCompleted = false;

            // Any effect left from a previous use is reset before a new one is spawned, so
            // currentFMEffect refers only to the latest one.
            if (currentFMEffect != null)
            {
                currentFMEffect.Reset();
            }
            currentFMEffect = Globals.ChaosInst<FallMoveEffect>(FallMoveEffect.Prefab, parent.playerObjTrans, parent.attackOriginTrans.position);
            // The effect follows the player's transform during the move.
            currentFMEffect.followTransform = parent.transform;

            SoundManager.PlayAudioWithDistance("FallRecover", parent.transform.position);
        }

        public override void Update() 
        {
            // FixedUpdate sets moveCompleted; the portal and the state change happen on the next
            // Update.
            if (moveCompleted) 
            {
                SpawnAllyPortal(parent.transform.position, 1);
                fsm.ChangeState(fsm.defaultStateName);
                return;
            }

        }

        public override void FixedUpdate()
        {
            if (moveCompleted) return;

            moveLerpValue = moveStopwatch.TimePercentage;
            // Lerps from the current position rather than the start, so the remaining gap shrinks
            // faster as t grows. At t = 0.5 the player covers half of what is left that step.
            // Vector2.Lerp clamps t, so at t >= 1 the player lands exactly on the target.
            parent.transform.position = Vector2.Lerp(parent.transform.position, parent.reqTeleLocation, moveLerpValue);

            if (moveLerpValue >= 1)
            {
                moveCompleted = true;
            }
        }

        public override void OnExit() 
        {
            // Restores visibility and collisions and re-adds the player to the ally list, even if
            // the move was interrupted.
            ToggleTeleVars(true);
            GameController.allies.Add(parent.gameObject);

            if (currentFMEffect != null)
            {
                currentFMEffect.Reset();
            }
        }

        /// <summary>
        /// With false it hides the sprite and shadow and disables the hurtbox, floor contact and
        /// fall-prevention collider; true restores them. The airborne modifier gets the inverse
        /// flag, so it goes with the hidden phase.
        /// </summary>
        private void ToggleTeleVars(bool givenStatus)
        {
            parent.spriteRenderer.enabled = givenStatus;
            parent.shadowSprite.enabled = givenStatus;
            parent.airborneStat.Modify(airborneMod, !givenStatus);
            parent.hurtBoxCollider.enabled = givenStatus;
            parent.floorContact.gameObject.SetActive(givenStatus);
            parent.TogglePreventFallCollider(givenStatus);
        }
    }
    #endregion

    #region PlayerFrozenState
    /// <summary>
    /// Freeze state the player can shorten by changing the input direction.
    /// </summary>
    public class PlayerFrozenState : FrozenState
    {
        public Player parent;
        FacingDirection lastInputDir;
        FacingDirection curInputDir;
        public PlayerFrozenState(string stateName, FSM parentFSM, Player parentEntity) : base(stateName, parentFSM, parentEntity)
        {
            parent = parentEntity;
        }

        public override void OnEnter()
        {
            // In PvP the duration multiplier is 0.375, otherwise 1. It is set before base.OnEnter
            // runs.
            durationMultiplier = (GameController.pvpOn) ? 0.375f : 1f;
            base.OnEnter();
            // The starting direction is recorded so input that is already held when the freeze
            // begins does not count as a change.
            lastInputDir = GetInputDirection(parent.inputDevice);
            parent.overheadPrompt.PlayShakeAnalog(2);
            SoundManager.PlayAudio("Frozen");
        }

        public override void Update()
        {
            // While the freeze stopwatch runs, every change of input direction plays the frozen
            // sound and cuts 0.05 s from the remaining time. For example, 10 changes remove 0.5 s.
            if (!ChaosStopwatch.Check(freezeStopwatchID))
            {
                curInputDir = GetInputDirection(parent.inputDevice);
                if (curInputDir != lastInputDir)
                {
                    SoundManager.PlayAudio("Frozen");
                    ChaosStopwatch.ReduceTimeRemaining(freezeStopwatchID, .05f);
                }
                // Updated every frame, so holding one direction counts as a single change.
                lastInputDir = curInputDir;
            }
            else
            {
                // Once the stopwatch expires the player returns to the default state.
                fsm.ChangeState(fsm.defaultStateName);
            }
        }

        public override void OnExit()
        {
            base.OnExit();
            // Hides the shake prompt shown on entry.
            parent.overheadPrompt.HidePrompt("ShakeAnalog");
        }
    }
    #endregion

    #region AirChannelDash
    /// <summary>
    /// Dash that makes a wind implosion at the start point and leaves an AirChannel behind when it
    /// ends.
    /// </summary>
    public class AirChannelDash : BaseDashState
    {
        public static string staticID = "AirChannelDash";
        WindBurst currentWB;
        AirChannel currentAC;
        Vector2 spawnPosition;
        /// <summary>
        /// Wind burst scale: 1.75 normally, 2 when empowered (see SetEmpowered).
        /// </summary>
        float burstScale = 1.75f;
        /// <summary>
        /// Particle overrides for the vortex effects; the large one has a bigger start size and a
        /// shorter lifetime.
        /// </summary>
        ParticleSystemOverride implosionOverride = new ParticleSystemOverride { startSize = 5.5f, startLifetime = .7f };
        ParticleSystemOverride implosionOverrideLarge = new ParticleSystemOverride { startSize = 6.5f, startLifetime = .6f };
        public AirChannelDash(FSM fsm, Player parentPlayer) : base(staticID, fsm, parentPlayer)
        {
            hasEmpowered = true;
            InitChargeSkillSettings(2, 0, skillData, this);
        }

        public override void SetEmpowered(bool givenStatus, BoolVarStatMod givenMod)
        {
            base.SetEmpowered(givenStatus, givenMod);
            // Recomputed whenever the empowered status changes, so the next implosion uses the
            // matching scale.
            burstScale = IsEmpowered ? 2 : 1.75f;
        }

        public override void OnEnter()
        {
            base.OnEnter();
            // cooldownReady is sampled in BaseDashState.OnEnter. The base state shows its generic
            // dash effects only when it is false, and this skill shows its own only when it is
            // true.
            if (cooldownReady)
            {
                // The start point is stored here; CreateAirChannel in OnExit still uses it, so the
                // channel begins where the dash started.
                spawnPosition = parent.attackOriginTrans.position;
                CreateImplosion();
                SoundManager.PlayAudioWithDistance("StandardHeavySwing", parent.transform.position, null, 24, -1, 1.4f);
                // Two wind trails run 5 input lengths ahead of the start; their last arguments are
                // 0.3 and 0.4.
                PoolManager.GetPoolItem<SectionedTrailEmitter>("WindTrail")
                    .Emit(spawnPosition, spawnPosition + (inputVector * 5), -1, false, -1, true, .3f);
                PoolManager.GetPoolItem<SectionedTrailEmitter>("WindTrail")
                    .Emit(spawnPosition, spawnPosition + (inputVector * 5), -1, false, -1, true, .4f);
            }
        }

        public override void OnExit()
        {
            base.OnExit();
            // No channel is made when the dash ends by going into a Hurt or Dead state.
            if (cooldownReady && !fsm.nextStateName.Contains("Hurt") && !fsm.nextStateName.Contains("Dead"))
            {
                CreateAirChannel();

                if (IsEmpowered)
                {
                    // When empowered, spawnPosition is moved to the end point after the channel is
                    // created, so a second implosion appears where the dash ended.
                    spawnPosition = parent.attackOriginTrans.position;
                    CreateImplosion();
                }
            }
        }

        /// <summary>
        /// Creates a wind burst scaled by burstScale with its own particles turned off, and draws
        /// the visuals by hand. Two vortices get rotations within 0–33° and 180–213°, two get fully
        /// random ones, and the last uses the larger override. A ring of dust follows.
        /// </summary>
        private void CreateImplosion()
        {
            currentWB = WindBurst.CreateBurst(spawnPosition, parent.skillCategory, skillID, 1, burstScale);
            currentWB.emitParticles = false;
            PoolManager.GetPoolItem<ParticleEffect>("WindBurstEffect").Emit(3, spawnPosition);
            PoolManager.GetPoolItem<ParticleEffect>("AirVortex").Emit(1, spawnPosition, implosionOverride, new Vector3(0, 0, UnityEngine.Random.Range(0f, 33f)));
            PoolManager.GetPoolItem<ParticleEffect>("AirVortex").Emit(1, spawnPosition, implosionOverride, new Vector3(0, 0, UnityEngine.Random.Range(180f, 213f)));
            PoolManager.GetPoolItem<ParticleEffect>("AirVortex").Emit(1, spawnPosition, implosionOverride, new Vector3(0, 0, UnityEngine.Random.Range(0f, 360f)));
            PoolManager.GetPoolItem<ParticleEffect>("AirVortex").Emit(1, spawnPosition, implosionOverrideLarge, new Vector3(0, 0, UnityEngine.Random.Range(0f, 360f)));
            PoolManager.GetPoolItem<DustEmitter>()
                        .EmitCircle(150, 2, -8f, -1, spawnPosition);
        }

        private void CreateAirChannel()
        {
            // The channel is rotated to face inputVector, and its attack knockback and travel
            // direction are both set to the dash direction.
            currentAC = this.ChaosInst<AirChannel>(AirChannel.Prefab, spawnPosition, Globals.GetRotationQuaternion(inputVector));
            currentAC.attack.SetAttackInfo(parent.skillCategory, skillID, 2);
            currentAC.attack.knockbackOverwriteVector = inputVector;
            currentAC.targetVector = inputVector;
        }
    }

    #endregion

    #region AirSpinBasic
    /// <summary>
    /// Three-step basic combo that spawns AirSpinner projectiles around the player; the final step
    /// spawns one at the attack origin.
    /// </summary>
    public class AirSpinBasic : MeleeAttackState
    {
        public static string staticID = "AirSpinBasic";
        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, this reads as comboCounter == max ||
        /// (repeatFinalHit &amp;&amp; comboCounter == max - 1). With maxComboCount 3, step 3 is
        /// final, and step 2 is also final when repeatFinalHit is set.
        /// </summary>
        public bool IsFinal { get { return comboCounter == maxComboCount || repeatFinalHit && comboCounter == maxComboCount - 1; } }
        AirSpinner currentAS;
        /// <summary>
        /// Distance from the attack origin at which spinners spawn; it is also passed to each
        /// spinner.
        /// </summary>
        float orbitRange = 1.75f;
        public AirSpinBasic(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            isBasic = true;
            isProjectileSkill = true;
            hasEmpowered = true;
            attackPrefab = AirSpinner.Prefab;
            // Spinners are not parented and not destroyed on exit, so they can outlive this state.
            setParent = false;
            destroyAttackObjectOnExit = false;
            maxComboCount = 3;
            animStartTime = .1f;
            animExecTime = .25f;
            baseCancelThreshold = .45f;
            finalCancelThreshold = .5f;
            baseRunThreshold = .65f;
            finalRunThreshold = .7f;
            baseExitThreshold = 1;
            finalExitThreshold = 1;
            flipObjectForBackhand = false;
            alwaysStartForehand = true;
            // Movement during the attack is overridden with 8; the final hit shares the same
            // modifier instance.
            attackMoveSpeedMod = new NumVarStatMod(attackMoveModString, 8, 10, VarStatModType.OverrideWithMods);
            finalAttackMoveSpeedMod = attackMoveSpeedMod;
        }

        public override void OnEnter()
        {
            base.OnEnter();
            // Enemy floor collisions stay off for the whole attack and are turned back on in
            // OnExit.
            parent.ToggleEnemyFloorCollisions(false);
        }

        public override void OnExit()
        {
            base.OnExit();
            parent.ToggleEnemyFloorCollisions(true);
            // A spinner is reset only when the attack is interrupted into a Hurt state; otherwise
            // it keeps going.
            if (currentAS != null && fsm.nextStateName.Contains("Hurt"))
            {
                currentAS.ResetProjectile();
            }
        }

        public override void ExecuteAttack()
        {
            HandleComboCount(comboCounter);
            HandleSelfTransition(comboCounter);

            // IsFinal is read after HandleComboCount and HandleSelfTransition have run for this
            // step.
            if (IsFinal)
            {
                CameraController.ShakeCamera(.25f);
                // The final spinner gets a zero vector, so it spawns at the attack origin itself,
                // with the final flag set.
                CreateAirSpinner(Vector2.zero, true);
                PoolManager.GetPoolItem<DustEmitter>()
                    .EmitCircle(50, 1.25f, -1, -1, parent.transform.position);
            }
            else
            {
                CreateAirSpinner(inputVector);

                if (IsEmpowered)
                {
                    // When empowered, a second spinner is spawned opposite the input direction.
                    CreateAirSpinner(-inputVector);
                }
            }
        }

        public override void PlayAnimation(int attackCount)
        {
            // The last combo step plays the point-blank area animation; other steps use the base
            // animation.
            if (attackCount == maxComboCount)
            {
                parent.anim.PlayDirectional(parent.PBAoEAnimStr);
            }
            else 
            {
                base.PlayAnimation(comboCounter);
            }
        }

        /// <summary>
        /// Spawns a spinner at the attack origin plus givenVector × 1.75; for example, input (1, 0)
        /// puts it 1.75 units to the right. Its attack uses 2 when final and 1 otherwise. Knockback
        /// always follows inputVector, even for the backward spinner. currentAS keeps only the most
        /// recently created spinner.
        /// </summary>
        private void CreateAirSpinner(Vector2 givenVector, bool givenFinal = false)
        {
            currentAS = this.ChaosInst<AirSpinner>(attackPrefab, (Vector2)parent.attackOriginTrans.position + (givenVector * orbitRange));
            currentAS.attackBox.SetAttackInfo(parent.skillCategory, skillID, givenFinal ? 2 : 1);
            currentAS.attackBox.knockbackOverwriteVector = inputVector;
            currentAS.parentObject = parent.gameObject;
            currentAS.parentEntity = parent;
            currentAS.parentTrans = parent.attackOriginTrans;
            currentAS.initVector = givenVector;
            currentAS.orbitRange = orbitRange;
            currentAS.isFinal = givenFinal;
        }
    }
    #endregion

    #region BaseDashState
    /// <summary>
    /// Dashes along the input for dashDuration, then leaves through ExitTransition, which goes to
    /// PlayerSlide unless a subclass overrides it.
    /// </summary>
    public class BaseDashState : SkillState
    {
        public bool cooldownReady;
        public bool finishedDashing;
        public NumVarStatMod dashDurationMod;
        public BoolVarStat forceEvadeStat;
        public NumVarStatMod evadeMod;
        public BoolVarStatMod airborneMod;
        public bool showEffects = true;
        public bool playSFX = true;
        /// <summary>
        /// Copied into dashDurationMod on every entry, so a subclass that changes this field
        /// affects later dashes.
        /// </summary>
        public float dashDuration = 0.125f;
        public BaseDashState(string skillID, FSM fsm, Player player) : base(skillID, fsm, player)
        {
            isDash = true;
            isMovementSkill = true;
            forceEvadeStat = new BoolVarStat(false);
            evadeMod = new NumVarStatMod("DashEvade", 1, 10, VarStatModType.Override);
            airborneMod = new BoolVarStatMod(staticID, true, 10);
            dashDurationMod = new NumVarStatMod("dashOverride", dashDuration, 10, VarStatModType.OverrideWithMods);
        }

        public override bool IsReady() 
        {
            // Readiness checks movement, repeat rules and overdrive for ultimates, but not the
            // cooldown. That is why OnEnter samples cooldownReady separately.
            return parent.MovementEnabled && (!allowSelfTransition || allowRepeating || !repeatLock) && (!isUltimate || IsOverdriveReady());
        } 

        public override void OnEnter()
        {
            // Sampled before BaseOnEnter; subclasses read cooldownReady in their own OnEnter and
            // OnExit.
            cooldownReady = cooldownRef.Ready;
            BaseOnEnter();
            // The evade override is added only when forceEvadeStat is true; OnExit removes it
            // under the same check.
            if (forceEvadeStat.CurrentValue) { parent.health.evadeStat.AddMod(evadeMod); }
            
            // state specific functionality - dash in direction of player input (for dodging)
            finishedDashing = false;
            dashDurationMod.modValue = dashDuration;
            parent.movement.dashDurationStat.AddMod(dashDurationMod);
            // The duration modifier and the dash timer both come from dashDuration, and the input
            // vector becomes the dash direction.
            parent.movement.dashTimer = dashDuration;
            inputVector = GetInputVector(true, false, true);
            parent.movement.dashVector = inputVector;
            parent.anim.PlayDirectional(parent.DashAnimStr);
            // Generic burst, dust and trails appear only when the cooldown was not ready at entry.
            if (showEffects && !cooldownReady)
            {
                DashAirBurstPool.Burst(parent.attackOriginTrans.position, inputVector);
                parent.dustEmitter.EmitDirBurst(15, Globals.GetRotationVector(-inputVector).z);
                parent.dashTrails.SetActive(true);
            }
            if (playSFX)
            {
                SoundManager.PlayAudioWithDistance("StandardDash", parent.transform.position, null, 24, -1, SoundManager.StandardPitchRange);
            }
            // These three changes are undone in DashFinished, which OnExit calls.
            parent.TogglePreventFallCollider(false);
            parent.ToggleEnemyFloorCollisions(false);
            parent.airborneStat.AddMod(airborneMod);
        }

        public override void Update()
        {
            // FixedUpdate reports completion and Update performs the transition.
            if (finishedDashing) { ExitTransition();}
        }

        public override void FixedUpdate()
        {
            if (!finishedDashing)
            {
                // DashToTarget returns true once the dash movement is complete.
                finishedDashing = parent.movement.DashToTarget();
            }
        }

        public override void OnExit()
        {
            base.OnExit();
            // The duration modifier is removed by its ID before DashFinished restores colliders
            // and the airborne state.
            parent.movement.dashDurationStat.RemoveMod(dashDurationMod.ID);
            DashFinished();
            if (forceEvadeStat.CurrentValue) { parent.health.evadeStat.RemoveMod(evadeMod); }
        }

        public virtual void DashFinished()
        {
            parent.dashTrails.SetActive(false);
            parent.TogglePreventFallCollider(true);
            parent.airborneStat.RemoveMod(airborneMod);
            parent.ToggleEnemyFloorCollisions(true);
            // Clears the trails, collider toggles and airborne modifier set in OnEnter, then ends
            // the movement.
            parent.movement.EndMovement();
        }

        public virtual void ExitTransition()
        {
            fsm.ChangeState("PlayerSlide");
        }
    }
    #endregion

    #region BaseJumpState
    /// <summary>
    /// Jumps by handing the arc to the player's ThrownItem script and waiting for its landing
    /// event. Collisions come back on landing, and the state exits after the landing stopwatch
    /// stops.
    /// </summary>
    public class BaseJumpState : SkillState
    {
        protected ThrownItem parentThrow;
        protected Vector2 startPosition;
        /// <summary>
        /// The values below are copied onto the throw script in SetThrowValues on every entry.
        /// </summary>
        protected bool useCalcValues;
        protected float jumpRange = 5.5f;
        protected float jumpSpeed = 32;
        protected float jumpTime = .5f;
        protected float jumpHeight = 1f;
        protected float jumpBalance = .5f;
        protected bool hasLanded;
        protected bool collidersEnabled;
        /// <summary>
        /// Applied to the landing stopwatch on each entry; it sets how long the state stays after
        /// touching down.
        /// </summary>
        protected float landingDelay;
        protected ChaosQuickStopwatch landingStopwatch = new ChaosQuickStopwatch(1);
        protected BoolVarStatMod airborneStatMod;

        public bool setInputVectorOnEnter = true;

        public BaseJumpState(string skillID, FSM fsm, Player player) : base(skillID, fsm, player)
        {
            isMovementSkill = true;
            parentThrow = parent.throwScript;
            airborneStatMod = new BoolVarStatMod(skillID, true, 3);
        }

        public override void OnEnter()
        {
            BaseOnEnter();
            // Subclasses can turn this off to set inputVector themselves before the jump.
            if (setInputVectorOnEnter) { inputVector = GetInputVector(); }
            startPosition = parent.transform.position;
            // The sprite draws on the UI sorting layer while airborne; OnLanding sets it back to
            // Actor.
            parent.spriteRenderer.sortingLayerName = "UI";
            SetThrowValues();
            // The target is start + inputVector × 5.5; with input (0, 1) the jump lands 5.5 units
            // up.
            parentThrow.ThrowToTargetVector(startPosition + (inputVector * jumpRange));          
            landingStopwatch.SetDelay(landingDelay);
            SoundManager.PlayAudioWithDistance("StandardJump", startPosition);

            PoolManager.GetPoolItem<DustEmitter>()
                .EmitCircle(50, 0.25f, -1, -1, startPosition);
            
            hasLanded = false;
            collidersEnabled = false;
            // Unsubscribing before subscribing keeps one handler even if the state is entered
            // again without OnExit removing it.
            parentThrow.onLandingEventHandlers -= OnLanding;
            parentThrow.onLandingEventHandlers += OnLanding;
            ToggleObjects(false);
        }

        public override void Update()
        {
            // After landing, collisions are turned back on once, and the state exits when the
            // landing stopwatch stops.
            if (hasLanded) 
            {
                if (!collidersEnabled)
                {
                    collidersEnabled = true;
                    ToggleObjects(true);
                }

                if (!landingStopwatch.IsRunning)
                {
                    ExitToSkillOrRunOrIdle();
                }
            }
        }

        public override void OnExit()
        {
            // Leaving before landing still runs OnLanding, so the sorting layer and the landed
            // flags are reset.
            if(!hasLanded) { OnLanding(); }
            base.OnExit();
            // Called unconditionally so objects are restored even if no Update ran after landing.
            ToggleObjects(true);
            parentThrow.onLandingEventHandlers -= OnLanding;
        }

        public virtual void OnLanding()
        {
            hasLanded = true;
            landingStopwatch.IsRunning = true;
            parent.spriteRenderer.sortingLayerName = "Actor";
        }

        public virtual void ToggleObjects(bool status)
        {
            // The airborne modifier gets the inverse flag, so it is active while the other objects
            // are turned off.
            parent.airborneStat.Modify(airborneStatMod, !status);
            parent.hurtBoxObj.SetActive(status);
            parent.floorContact.SetActive(status);
            parent.TogglePreventFallCollider(status);
        }

        public virtual void SetThrowValues()
        {
            parentThrow.useCalculatedValues = useCalcValues;
            parentThrow.moveSpeed = jumpSpeed;
            parentThrow.baseFlightTime = jumpTime;
            parentThrow.throwHeight = jumpHeight;
            parentThrow.isFallingThreshold = jumpBalance;
        }
    }
    #endregion

    #region BaseSummonState
    /// <summary>
    /// Spawns spawnCount minions around the player when the skill executes. minionList is capped at
    /// maxSummonCount by destroying the oldest minions first.
    /// </summary>
    public class BaseSummonState : SkillState
    {
        public GameObject minionPrefab;
        public BasicMinion currentMinion;
        public int summonCount;
        public int maxSummonCount;
        /// <summary>
        /// Index of the minion being spawned; GetSpawnLocation uses it to spread minions out.
        /// </summary>
        public int currentSummonCount;
        public Vector2 spawnLocation;
        public Vector2 spawnOffset;
        public List<BasicMinion> minionList = new List<BasicMinion>();

        public BaseSummonState(string newName, FSM newFSM, Player newPlayer) : base(newName, newFSM, newPlayer)
        {
            isSummonSkill = true;
            SetAnimTimes(0, 0.2f, 0.3f, .8f, .9f, 1);
            summonCount = skillData.GetValue<int>("spawnCount");
            // The cap is read once here, while summonCount is re-read from skill data on every
            // entry.
            maxSummonCount = summonCount;
        }

        public override void OnEnter()
        {
            summonCount = skillData.GetValue<int>("spawnCount");
            base.OnEnter();
            parent.odPauseStopwatch.IsRunning = true;
        }

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();
            // All minions of one cast are placed around the player's position at execute time.
            spawnLocation = parent.transform.position;
            SummonAllMinions();
            CameraController.ShakeCamera(.3f);
        }

        public virtual void LimitToMaxMinions()
        {
            // Removes at most one minion per call, the oldest. With a cap of 2 and two live
            // minions, the oldest is destroyed before a third spawns.
            if (minionList.Count >= maxSummonCount && minionList[0] != null)
            {
                minionList[0].DestroyMinion();
                minionList.RemoveAt(0);
            }
        }

        public virtual void SummonAllMinions()
        {
            // remove any destroyed minions from our internal list
            ListExtension.RemoveNullValues(minionList);
            parent.CleanUpPlayerSummonsList();
            
            // summon minions
            currentSummonCount = 0;
            // Each pass enforces the cap before spawning, so the list never grows past
            // maxSummonCount when spawnCount equals it.
            while (currentSummonCount < summonCount)
            {
                LimitToMaxMinions();
                SummonMinion();
                currentSummonCount++;
            }
        }

        public virtual BasicMinion SummonMinion()
        {
            currentMinion = this.ChaosInst<BasicMinion>(minionPrefab, GetSpawnLocation());
            // Named from the prefab name plus the skill category.
            currentMinion.gameObject.name = minionPrefab.name + parent.skillCategory;
            currentMinion.parentTrans = parent.transform;
            // The minion gets a reference to the player's summons list and is added to it below.
            currentMinion.parentSummonList = parent.playerSummonsList;
            currentMinion.SetSkillInfo(parent.skillCategory, skillID, currentLevel, isUltimate);
            currentMinion.summonDuration = skillData.GetValue<float>("duration");
            currentMinion.startingHealth = skillData.GetValue<int>("baseHealth");
            currentMinion.isEmpowered = IsEmpowered;
            ModifyMinion(currentMinion);
            minionList.Add(currentMinion);
            parent.playerSummonsList.Add(currentMinion.gameObject);
            return currentMinion;
        }

        public virtual Vector2 GetSpawnLocation()
        {
            // The offset comes from the total count, the current index and the input direction,
            // and is then moved to a nearby free spot. A zero result falls back to spawnLocation
            // itself.
            spawnOffset = GetAvailableNearbyLocation(spawnLocation + Globals.GetRotatedCircleVector(summonCount, currentSummonCount, inputVector), false, false);
            return spawnOffset == Vector2.zero ? spawnLocation : spawnOffset;
        }

        /// <summary>
        /// Empty hook for subclasses; it runs after the standard setup and before the minion is
        /// added to the lists.
        /// </summary>
        public virtual void ModifyMinion(BasicMinion givenMinion)
        {
        }
    }
    #endregion

    #region BaseWardState
    /// <summary>
    /// Places one ward a fixed distance ahead of the player, pulled back by walls and obstacles,
    /// and registers it as a player summon.
    /// </summary>
    public class BaseWardState : SkillState
    {
        public GameObject wardPrefab;
        public Ward currentWard;
        public Vector2 spawnPosition;
        /// <summary>
        /// Distance along the input direction at which the ward is placed.
        /// </summary>
        public float spawnRange = 2.5f;

        public BaseWardState(string newName, FSM newFSM, Player newPlayer) : base(newName, newFSM, newPlayer)
        {
            hasEmpowered = true;
            isWardSkill = true;
            isBuffSkill = true;
            isSummonSkill = true;
            SetAnimTimes(0, 0.2f, 0.3f, .8f, .9f, 1);
            InitChargeSkillSettings(2, 1, skillData, this);
        }

        public override string OnEnterAnimStr
        {
            // Ward skills play the ground slam animation when entered.
            get { return parent.GSlamAnimStr; }
        }

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();

            // The target is 2.5 units along the input, for example (2.5, 0) from the player for
            // input (1, 0). The linecast against walls and obstacles then replaces it with the
            // returned point.
            spawnPosition = (Vector2)parent.transform.position + (inputVector * spawnRange);
            spawnPosition = Globals.GetLinecastVector(parent.transform.position, spawnPosition, ChaosCollisions.layerAllWallAndObst);

            // summon ward minions
            currentWard = this.ChaosInst<Ward>(wardPrefab, spawnPosition);
            // The ward's duration comes from skill data, and its attack is set with 1.
            currentWard.duration = skillData.GetValue<float>("duration");
            currentWard.attack.SetAttackInfo(parent.skillCategory, skillID, 1);
            currentWard.isEmpowered = IsEmpowered;

            PlaySpawnEffect(spawnPosition);

            // remaining setup
            currentWard.gameObject.name = wardPrefab.name + parent.skillCategory;
            // Wards are added only to the player's summons list; this state keeps no cap of its
            // own.
            parent.playerSummonsList.Add(currentWard.gameObject);
        }

        /// <summary>
        /// The base spawn effect is a 0.4 camera shake; subclasses add to it.
        /// </summary>
        public virtual void PlaySpawnEffect(Vector2 givenPosition)
        {
            CameraController.ShakeCamera(.4f);
        }
    }
    #endregion

    #region UseLightningWard
    /// <summary>
    /// Lightning ward: spawns LightningWard and adds a lightning strike with a burst at the ward's
    /// position.
    /// </summary>
    public class UseLightningWard : BaseWardState
    {
        public static string staticID = "UseLightningWard";
        public UseLightningWard(FSM newFSM, Player newPlayer) : base(staticID, newFSM, newPlayer)
        {
            wardPrefab = LightningWard.Prefab;
        }

        public override void PlaySpawnEffect(Vector2 givenPosition)
        {
            base.PlaySpawnEffect(givenPosition);
            // The strike is created at the linecast-adjusted ward position after the base camera
            // shake.
            this.ChaosInst<LightningStrike>(LightningStrike.Prefab, givenPosition).spawnLightningBurst = true;
        }
    }
    #endregion

    #region UseEarthWard
    /// <summary>
    /// Earth ward: uses EarthWard.Prefab with the unchanged base ward behaviour.
    /// </summary>
    public class UseEarthWard : BaseWardState
    {
        public static string staticID = "UseEarthWard";
        public UseEarthWard(FSM newFSM, Player newPlayer) : base(staticID, newFSM, newPlayer)
        {
            wardPrefab = EarthWard.Prefab;
        }
    }
    #endregion

    #region UseFireWard
    public partial class UseFireWard : BaseWardState
    {
        /// <summary>
        /// Sets FireWard.Prefab as the ward to spawn; placement and setup come from BaseWardState.
        /// </summary>
        public UseFireWard(FSM newFSM, Player newPlayer) : base(staticID, newFSM, newPlayer)
        {
            wardPrefab = FireWard.Prefab;
        }
    }
    #endregion
}
