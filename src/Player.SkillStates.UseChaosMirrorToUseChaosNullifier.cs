/*
 * Defines the player's Chaos-region skills as nested SkillState classes that the player's state
 * machine enters and leaves. Each constructor sets flags such as empowered or wave behaviour and
 * the animation timings. ExecuteSkill then spawns the skill's object at the player or the attack
 * origin, aims it along inputVector and stamps it with the player's skill category and this
 * state's ID. The mirror listens to the parent's skill enter and exit events so it can replay the
 * last skill with extra modifiers and undo them when that skill ends. The stasis state and the
 * buster charge run as coroutines, the stasis one started on the parent Player so it keeps running
 * after the state exits.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Chaos.AnimatorExtensions;

public partial class Player : Entity
{
    
    #region Chaos

    /// <summary>
    /// Re-casts the player's most recent non-basic, non-dash skill in an empowered form with a
    /// forced status effect, then hands control to that skill's state.
    /// </summary>
    public class UseChaosMirror : SkillState
    {
        /// <summary>
        /// The constructor subscribes to the parent's skill enter and exit events, so every later
        /// skill use passes through RecordLastSkill and UnempowerLastSkill even when the mirror is
        /// not active.
        /// </summary>
        public UseChaosMirror(FSM fsm, Player parentPlayer) : base(staticID, fsm, parentPlayer)
        {
            SetAnimTimes(0.15f, 0.2f, 0.3f, 0.7f, 0.8f, 1f);

            empowerMod = new BoolVarStatMod("ChaosMirrorEmpowerMod", true, 10);
            parent.skillEnterEventHandlers += RecordLastSkill;
            parent.skillExitEventHandlers += UnempowerLastSkill;

            // Both status mods are Override mods: status chances are forced to 1 and, for Earth
            // skills, the hit-stun modifier is forced to 3 while the mirrored skill runs.
            statusMod = new NumVarStatMod("ChaosMirrorStatusMod", 1f, 10, VarStatModType.Override);
            stunMod = new NumVarStatMod("ChaosMirrorStunMod", 3f, 10, VarStatModType.Override);
        }

        public static string staticID = "UseChaosMirror";

        SkillState lastSkillState;
        bool requiresUnempower;

        BoolVarStatMod empowerMod; // The empowered value is cached then changed, so it can be changed back uppon exiting
        NumVarStatMod statusMod, stunMod; // stunMod cannot be shared between all abilities as the readon it remains false is because multiple abilities can apply it, but only one can be immune

        void RecordLastSkill(SkillState givenSkill)
        {
            // Skips the mirror itself, basic attacks and dashes, so the mirror can never copy
            // itself or a trivial action, and it keeps copying whatever real skill came last.
            if (givenSkill.skillID != staticID && !givenSkill.isBasic && !givenSkill.isDash)
                lastSkillState = givenSkill; // Record skill every time player uses it
        }

        void UnempowerLastSkill(SkillState givenSkill) // Will not activate if this skill is the one being used
        {
            // Undoes the buff only once, and only when the skill leaving is the one the mirror
            // pushed. lastSkillState cannot be null here, because requiresUnempower is only set
            // after OnEnter's null check has passed.
            if (!requiresUnempower || givenSkill.skillID == staticID || lastSkillState.skillID != givenSkill.skillID)
                return;

            // Removes the empower mod first and then the element mod, the reverse of the order
            // OnEnter applied them.
            lastSkillState.SetEmpowered(false, empowerMod);
            SetMod(false);

            requiresUnempower = false;
        }

        /// <summary>
        /// Picks the stat variable to modify from the element of the recorded skill, then adds the
        /// mod when enableMod is true or removes it by ID otherwise, so the same mapping drives
        /// both applying and undoing.
        /// </summary>
        public void SetMod(bool enableMod = true)
        {
            NumVarStatMod mod = statusMod;
            string varName = string.Empty;

            // Example: a Fire skill gets statusMod on "burnChance", while an Earth skill switches
            // to stunMod on "hitStunDurationModifier". Any element not listed here leaves varName
            // empty.
            switch (lastSkillState.element)
            {
                case ElementType.Fire:
                    varName = "burnChance";

                    break;
                case ElementType.Lightning:
                    varName = "shockChance";

                    break;
                case ElementType.Air:
                    varName = "slowChance";

                    break;
                case ElementType.Earth:
                    mod = stunMod;
                    varName = "hitStunDurationModifier";

                    break;
                // Water and Ice both target "freezeChance", so either element makes the mirrored
                // skill always freeze.
                case ElementType.Water:
                    varName = "freezeChance";

                    break;
                case ElementType.Ice:
                    varName = "freezeChance";

                    break;
                case ElementType.Poison:
                    varName = "poisonChance";

                    break;
            }

            if (varName == string.Empty) // None of the cases actually triggered so nothing can be modified
                return;

            if (enableMod)
                lastSkillState.skillData.AddMod(varName, mod);
            else
                lastSkillState.skillData.RemoveMod(varName, mod.ID);
        }

        public override void OnEnter()
        {
            base.OnEnter();

            // With no recorded skill yet, the mirror does nothing beyond base.OnEnter and never
            // changes state.
            if (lastSkillState == null)
                return;

            lastSkillState.SetEmpowered(true, empowerMod);
            SetMod();

            // Charge skills get their cooldown reset so the state change below is not blocked by
            // the cooldown left over from the original cast.
            if (lastSkillState.isChargeSkill)
                lastSkillState.cooldownRef.Reset();

            // This must be set before ChangeState, because the mirrored skill may exit and fire
            // UnempowerLastSkill, which returns early while the flag is false.
            requiresUnempower = true;
            parent.fsm.ChangeState(lastSkillState.skillID);
        }
        
    }
    
    /// <summary>
    /// Fires chaos projectiles: a single shot that pushes the player backwards, or, as an ultimate,
    /// a ring of shots around the player.
    /// </summary>
    public class UseChaosEraser : ProjectileAttackState
    {
        public UseChaosEraser(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            // The empowered stat is set to true once here, and the empty SetEmpowered override
            // keeps it that way whatever the mirror or other callers pass.
            hasEmpowered = true;
            empoweredStat.CurrentValue = true;
            hasSignatureVariant = true;

            SetAnimTimes(0f, 0.2f, 0.3f, 0.6f, 0.8f, 1f);
        }

        public static string staticID = "UseChaosEraser";

        int ultCount = 8;
        float spawnRange = 0.5f, ultSpawnRange = 1.5f, moveSpeed = 20f;
        Vector2 spawnPosition, ultSpawnVector;

        public override string OnEnterAnimStr
        {
            get
            {
                return isUltimate ? parent.PBAoEAnimStr : parent.BackhandAnimStr;
            }
        }

        public override void SetEmpowered(bool givenStatus, BoolVarStatMod givenMod)
        {
        }

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();

            spawnPosition = parent.attackOriginTrans.position;
            if (isUltimate)
            {
                // Example: with ultCount 8, each i gives one of eight rotated vectors from
                // inputVector. The projectile spawns 1.5 units out along that vector and flies
                // along it, forming an even ring.
                for (int i = 0; i < ultCount; i++)
                {
                    ultSpawnVector = Globals.GetRotatedCircleVector(ultCount, i, inputVector);
                    FireProjectile(CreateProjectile(ChaosEraser.Prefab, spawnPosition + (ultSpawnVector * ultSpawnRange), setAtkInfo: true), ultSpawnVector);
                }
            }
            else
            {
                FireProjectile(CreateProjectile(ChaosEraser.Prefab, spawnPosition + (inputVector * spawnRange), setAtkInfo: true), inputVector);
                // Recoil: the player is moved opposite the shot at speed 20 while the projectile
                // spawns 0.5 units ahead.
                parent.movement.moveVector = -inputVector;
                parent.movement.MoveToMoveVector(moveSpeed);
            }                
        }
    }

    public partial class UseChaosBuster : ProjectileAttackState
    {
        public static string staticID = "UseChaosBuster";

        /// <summary>
        /// Runs each frame while the skill button for this slot is held. Each time chargeTimer
        /// stops, chargeLevel rises by one and the timer restarts with that level's threshold,
        /// capped at maxChargeLevel. chargeThresholds therefore needs maxChargeLevel + 1 entries.
        /// </summary>
        public IEnumerator ChargeChaosBuster()
        {
            chargeLevel = 0;
            chargeTimer.SetDelay(chargeThresholds[chargeLevel]);
            chargeTimer.IsRunning = true;

            while (!parent.InInterruptState && parent.inputDevice.GetButton("Skill" + skillSlot))
            {
                // The level only rises after the previous threshold's delay has run out. So the
                // first release that can fire needs the player to hold for chargeThresholds[0].
                if(chargeLevel < maxChargeLevel && !chargeTimer.IsRunning)
                {
                    chargeLevel++;
                    chargeTimer.SetDelay(chargeThresholds[chargeLevel]);
                    chargeTimer.IsRunning = true;
                    Debug.Log("Charge level " + chargeLevel);
                }

                yield return null;
            }

            // An interrupt cancels the shot, whatever level has been reached.
            if (parent.InInterruptState)
            {
                Debug.Log("Interrupted!!");
                yield break;
            }
            // Releasing before the first threshold completes fires nothing.
            if (chargeLevel == 0)
                yield break;

            // The shot is queued as a state change rather than fired here, so the buster's own
            // state does the firing with the chargeLevel reached.
            parent.fsm.QueueChangeState("UseChaosBuster", false);
            Debug.Log("Charge shot away!! " + chargeLevel);
        }
    }

    /// <summary>
    /// Spawns a burner under the player and holds the player in a looping slam animation until the
    /// burner finishes, with a dash allowed as an early exit.
    /// </summary>
    public class UseCircleBurner : SkillState
    {
        public UseCircleBurner(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            hasEmpowered = true;

            SetAnimTimes(0.1f, 0.2f, 0.3f, 0.6f, 0.8f, 1f);
        }

        public static string staticID = "UseCircleBurner";

        CircleBurner currentCB;
        bool burnerCreated;

        public override string OnEnterAnimStr
        {
            get
            {
                return parent.GSlamAnimStr;
            }
        }

        /// <summary>
        /// burnerCreated is cleared on every entry, so each use spawns exactly one burner on the
        /// first ExecuteSkill call of that use.
        /// </summary>
        public override void OnEnter()
        {
            base.OnEnter();

            burnerCreated = false;
        }

        /// <summary>
        /// The first call spawns the burner. Later calls loop the animation and pass on to
        /// base.ExecuteSkill only once the burner is gone or reports atkCompleted.
        /// </summary>
        public override void ExecuteSkill()
        {
            if(!burnerCreated)
            {
                burnerCreated = true;
                currentCB = this.ChaosInst<CircleBurner>(CircleBurner.Prefab, parent.transform.position);
                // When empowered, 2 is passed instead of 1 as the last SetAttackInfo argument, and
                // the burner also gets the empowered flag below.
                currentCB.attack.SetAttackInfo(parent.skillCategory, skillID, IsEmpowered ? 2:1);
                currentCB.isEmpowered = IsEmpowered;
                CameraController.ShakeCamera(0.5f);
            }
            else
            {
                // Loop animation
                if(parent.anim.AnimPlayed(0.45f))                
                    parent.anim.PlayDirectional(parent.GSlamAnimStr, -1, 0.38f);
                

                if (currentCB == null || currentCB.atkCompleted)
                    base.ExecuteSkill();
                // Called on every call after the first, so a dash can cancel the state while the
                // burner is still active.
                CancelToDash();
            }                
        }

        public override void OnExit()
        {
            base.OnExit();

            // Resets any burner still referenced when the state exits, including after a dash
            // cancel.
            if (currentCB != null)
                currentCB.Reset();
        }
    }

    /// <summary>
    /// Sends ground waves out from the player along inputVector: one line normally, or two parallel
    /// lines with more waves when empowered.
    /// </summary>
    public class UseDragonStomp : SkillState
    {
        public UseDragonStomp(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            isWaveSkill = true;
            hasEmpowered = true;

            SetAnimTimes(0.1f, 0.2f, 0.3f, 0.6f, 0.8f, 1f);
        }

        public static string staticID = "UseDragonStomp";
        
        Vector2 currentPosition, perpendVector;
        DragonStomp currentDS;
        int waveCount;
        
        public override string OnEnterAnimStr
        {
            get
            {
                return parent.GSlamAnimStr;
            }
        }

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();

            currentPosition = parent.transform.position;
            if (IsEmpowered)
            {
                // Example: spawnCount 8 gives (int)(8 * 1.25) = 10 waves per line, and spawnCount
                // 6 gives 7, because the result is truncated. The two lines sit half a
                // perpendicular vector either side of the player.
                waveCount = (int)(skillData.GetValue<int>("spawnCount") * 1.25f);
                perpendVector = Globals.GetPerpendicular(inputVector) * 0.5f;
                CreateDragonStomp(currentPosition + perpendVector);
                CreateDragonStomp(currentPosition - perpendVector);
            }
            else
            {
                waveCount = skillData.GetValue<int>("spawnCount");
                CreateDragonStomp(currentPosition);
            }            
        }

        /// <summary>
        /// Reads waveCount and inputVector from the state, so it must run after ExecuteSkill has
        /// set waveCount. The pool size and the wave limit are both set to that count.
        /// </summary>
        public void CreateDragonStomp(Vector2 givenPosition)
        {
            currentDS = this.ChaosInst<DragonStomp>(DragonStomp.Prefab, givenPosition);
            currentDS.SetSkillData(parent.skillCategory, skillID, -1);
            currentDS.moveVector = inputVector;
            currentDS.wavePoolSize = waveCount;
            currentDS.maxWaveCount = waveCount;
        }
    }

    /// <summary>
    /// Sends a wave along inputVector from the player and turns off enemy floor collisions while
    /// the state is active.
    /// </summary>
    public class UseCombustionWave : SkillState
    {
        public UseCombustionWave(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            isWaveSkill = true;
            hasEmpowered = true;

            SetAnimTimes(0.15f, 0.2f, 0.3f, 0.6f, 0.8f, 1f);
        }

        public static string staticID = "UseCombustionWave";

        CombustionWave currentCW;

        public override string OnEnterAnimStr
        {
            get
            {
                return parent.GSlamAnimStr;
            }
        }

        public override void OnEnter()
        {
            base.OnEnter();

            // This is paired with the re-enable in OnExit. Any path out of the state runs OnExit,
            // which restores the collisions.
            parent.ToggleEnemyFloorCollisions(false);
        }

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();

            CreateCombustionWave();
        }

        public override void OnExit()
        {
            base.OnExit();

            parent.ToggleEnemyFloorCollisions(true);
        }

        public void CreateCombustionWave()
        {
            currentCW = this.ChaosInst<CombustionWave>(CombustionWave.Prefab, parent.transform.position);

            currentCW.SetSkillData(parent.skillCategory, skillID, -1);
            currentCW.moveVector = inputVector;
            currentCW.maxWaveCount = skillData.GetValue<int>("spawnCount");
            // maxWaveCount comes from skill data, and spawnRate is fixed at 0.0625.
            currentCW.spawnRate = 0.0625f;
            currentCW.isEmpowered = IsEmpowered;
        }
    }

    /// <summary>
    /// Lunges the player forward behind a tendril that follows the attack origin, then ends the
    /// lunge with a spray of water drops when the skill executes.
    /// </summary>
    public class UseCreepingTendril : SkillState
    {
        public UseCreepingTendril(FSM parentFSM, Player parentEnt) : base(staticID, parentFSM, parentEnt)
        {
            hasEmpowered = true;
            isMeleeSkill = true;
            SetAnimTimes(0.1f, 0.2f, 0.3f, 0.6f, 0.8f, 1f);
        }

        public static string staticID = "UseCreepingTendril";
        
        CreepingTendril currentCT;
        WaterDropEmitter currentWDEmitter;
        Vector2 currentPosition, perpendVec, rotateVec;

        float attackMoveSpeed = 32f;

        public override string OnEnterAnimStr
        {
            get
            {
                return parent.BackhandAnimStr;
            }
        }

        public override void OnEnter()
        {
            base.OnEnter();

            // The player starts moving along inputVector at speed 32 on entry. ExecuteSkill stops
            // that movement, so the lunge lasts from entry until execution.
            parent.movement.moveVector = inputVector;
            parent.movement.MoveToMoveVector(attackMoveSpeed);
            
            // The spawn point and the follow offset use the same 0.25 step along inputVector, so
            // the tendril starts where it will keep following.
            CreateCreepingTendril(parent.attackOriginTrans.position + (Vector3)inputVector * 0.25f);
        }

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();
            parent.movement.EndMovement();
            currentPosition = parent.attackOriginTrans.position;
            perpendVec = Globals.GetPerpendicular(inputVector);
            rotateVec = Globals.GetRotationVector(-inputVector);

            currentWDEmitter = PoolManager.GetPoolItem<WaterDropEmitter>();
            // Three drops go 1.25 units ahead. Two more bursts of two go either side, one
            // perpendicular vector off the forward line, all rotated to face back along
            // -inputVector.
            currentWDEmitter.Emit(3, currentPosition + (inputVector * 1.25f), localEulerAngles: rotateVec);
            currentWDEmitter.Emit(2, currentPosition + (inputVector * odPauseValue) + perpendVec, localEulerAngles: rotateVec);
            currentWDEmitter.Emit(2, currentPosition + (inputVector * odPauseValue) - perpendVec, localEulerAngles: rotateVec);
        }

        void CreateCreepingTendril(Vector2 givenPosition)
        {
            currentCT = this.ChaosInst<CreepingTendril>(CreepingTendril.Prefab, givenPosition);
            currentCT.attack.SetAttackInfo(parent.skillCategory, skillID, 1);
            currentCT.followTrans = parent.attackOriginTrans;
            currentCT.followOffset = inputVector * 0.25f;

            currentCT.expandDuration = 0.25f;
            currentCT.maxAtkRange = 2f;
            currentCT.useRotation = false;
            // The tendril's rotation direction is picked at random on each use.
            currentCT.rotateClockwise = Globals.RandBool;
            currentCT.isEmpowered = IsEmpowered;
            currentCT.Initialize(inputVector, parent.facingDirection);

            currentCT.initialAttackMode = true;
        }
    }

    /// <summary>
    /// Throws a cluster 7 units ahead of the player, which cascades 3 times when used as an
    /// ultimate.
    /// </summary>
    public class UseChaosCluster : SkillState
    {
        public UseChaosCluster(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            hasEmpowered = true;
            // As with the eraser, this state is permanently empowered, and the empty SetEmpowered
            // below ignores any later change.
            empoweredStat.CurrentValue = true;
            hasSignatureVariant = true;

            SetAnimTimes(0f, 0.2f, 0.25f, 0.45f, odPauseValue, 1f);
        }

        public static string staticID = "UseChaosCluster";
        public static ParticleSystemOverride darkChaosOverride = new ParticleSystemOverride()
        {
            startColor = new Color32(85, 40, 180, 255),
            startSpeed = 0.1f
        };

        ChaosCluster currentCC;
        Vector2 spawnPosition;
        float throwRange = 7f;
        int ultCascadeCount = 3;

        public override void SetEmpowered(bool givenStatus, BoolVarStatMod givenMod)
        {
        }

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();
            spawnPosition = parent.transform.position;
            // The cluster starts 0.25 units ahead of the player and is thrown to the point 7 units
            // along inputVector.
            currentCC = this.ChaosInst<ChaosCluster>(ChaosCluster.Prefab, spawnPosition + inputVector * 0.25f, null, parent.playerObjTrans);
            currentCC.SetSkillInfo(parent.skillCategory, skillID, 1, isUltimate);
            currentCC.ThrowToTargetVector(spawnPosition + inputVector * throwRange);
            if (isUltimate)
                currentCC.cascadeCount = ultCascadeCount;
        }
    }

    /// <summary>
    /// Freezes enemies within a radius for a time, turns every hit they take during that time into
    /// a harmless hit, then replays the recorded hits once the freeze ends.
    /// </summary>
    public class UseChaosStasis : SkillState
    {
        public UseChaosStasis(FSM fsm, Player parentPlayer) : base(staticID, fsm, parentPlayer)
        {
            SetAnimTimes(0.2f, 0.2f, 0.3f, odPauseValue, 0.9f, 1f);

            // The stopwatch is built with stasisDuration, so the freeze lasts 2.5 seconds.
            stasisTimer = new ChaosQuickStopwatch(stasisDuration);
            stasisAttack = new AttackInfo();
            // The ID is built per player, so each player's stasis hits carry a distinct skill ID.
            stasisAttack.skillID = "ChaosStasis" + parentPlayer.playerID;
            stasisAttack.damage = 0;
            stasisAttack.elementType = ElementType.Neutral;
            stasisAttack.showDamageNumber = false;
            stasisAttack.isCritical = false;
            stasisAttack.knockbackVector = Vector3.zero;
            stasisAttack.knockbackMultiplier = 0;
            stasisAttack.knockbackOverwrite = false;
        }

        public static string staticID = "UseChaosStasis";

        float stasisDuration = 2.5f, stasisRadius = 6f;
        ChaosQuickStopwatch stasisTimer;

        List<Enemy> enemies = new List<Enemy>();
        Dictionary<Entity, List<AttackInfo>> atkHistory = new Dictionary<Entity, List<AttackInfo>>();
        AttackInfo stasisAttack;

        int maxAtkCounter;

        public override string OnEnterAnimStr
        {
            get
            {
                return parent.GSlamAnimStr;
            }
        }

        public override void OnEnter()
        {
            base.OnEnter();

            // Fresh collections per use so hits from a previous stasis are not replayed, and a
            // stasis still running keeps its own.
            enemies = new List<Enemy>();
            atkHistory = new Dictionary<Entity, List<AttackInfo>>();
            maxAtkCounter = 0;
        }

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();

            // The coroutine runs on the parent Player, so the freeze and the replay continue after
            // this state exits.
            parent.StartCoroutine(HandleStatis());
        }

        void OnEntityCollision(Entity entity)
        {
            // Only Enemy entities are collected. Any other entity the circle touches is ignored.
            if (!(entity is Enemy))
                return;

            enemies.Add((Enemy)entity);
        }

        /// <summary>
        /// Runs as a take-damage handler on each frozen enemy. It records the incoming hit under
        /// the hurt entity, then rewrites the live AttackInfo so the hit itself lands with zero
        /// damage, neutral element, no number, no crit and no knockback.
        /// </summary>
        void HijackAttackInfo(AttackInfo atkInfo, Entity atkEntity, Entity hurtEntity)
        {
            if (!atkHistory.ContainsKey(hurtEntity))
                atkHistory[hurtEntity] = new List<AttackInfo>();

            // The record is constructed from atkInfo before the fields below are overwritten, so
            // it is built from the hit's values as they came in.
            atkHistory[hurtEntity].Add(new AttackInfo(atkInfo));

            // maxAtkCounter follows the longest per-entity hit list so far.
            if (maxAtkCounter == 0 || atkHistory[hurtEntity].Count > maxAtkCounter)
                maxAtkCounter = atkHistory[hurtEntity].Count;

            atkInfo.skillID = stasisAttack.skillID;
            atkInfo.damage = stasisAttack.damage;
            atkInfo.elementType = ElementType.Neutral;
            atkInfo.showDamageNumber = false;
            atkInfo.isCritical = false;
            atkInfo.knockbackVector = Vector3.zero;
            atkInfo.knockbackMultiplier = 0;
            atkInfo.knockbackOverwrite = false;
        }

        /// <summary>
        /// Runs one stasis from start to finish: detect, freeze, wait, unfreeze, replay.
        /// </summary>
        IEnumerator HandleStatis()
        {
            // Local references hold this use's collections. A later OnEnter replaces the fields
            // without touching the lists this run walks.
            List<Enemy> enemies = this.enemies;
            Dictionary<Entity, List<AttackInfo>> atkHistory = this.atkHistory;
            var newAttack = Globals.ChaosInst<Attack>(Attack.CirclePrefab, position:parent.transform.position);
            newAttack.SetAttackInfo(parent.skillCategory, staticID, 1);
            ((CircleCollider2D)newAttack.collider).radius = stasisRadius;
            newAttack.entityCollisionEventHandlers += OnEntityCollision;

            // The circle exists for one frame so its collision events can fill the enemy list. It
            // is then destroyed.
            yield return null;
            Destroy(newAttack.gameObject);

            // Drops enemies destroyed during that frame, so an empty hit ends the stasis without
            // starting the timer.
            enemies.RemoveAll(e => e == null);

            if (enemies.Count == 0)
                yield break;

            for (int i = 0; i < enemies.Count; i++)
            {
                if (enemies[i] == null)
                    continue;

                // Disabling the Enemy component and tinting it translucent purple marks it as
                // frozen until the timer stops.
                enemies[i].enabled = false;
                enemies[i].spriteRenderer.color = new Color(0.7f, 0.6f, 1f, 0.5f); // Set colour

                enemies[i].health.takeDamageEnterHandlersWithHurtEntity += HijackAttackInfo;
            }

            stasisTimer.IsRunning = true;
            while (stasisTimer.IsRunning)
                yield return null;

            // The unfreeze skips enemies destroyed during the wait, restores their colour and
            // removes the damage hook.
            for (int i = 0; i < enemies.Count; i++)
            {
                if (enemies[i] == null)
                    continue;

                enemies[i].enabled = true;
                enemies[i].spriteRenderer.color = Color.white; // Revert colour
                // The hook is removed before the replay below, so the replayed hits land with
                // their recorded damage instead of being captured again.
                enemies[i].health.takeDamageEnterHandlersWithHurtEntity -= HijackAttackInfo;
            }

            // The replay count is recomputed from the stored lists rather than read from the
            // field.
            int maxAtkCounter = 0;
            foreach (var storedHits in atkHistory.Values)
                maxAtkCounter = Mathf.Max(maxAtkCounter, storedHits.Count);
            // The hits replay in rounds, with round i dealing each entity its i-th stored hit, in
            // the dictionary's enumeration order. Example: if A took 3 hits and B took 1, the
            // order is A1, B1, A2, A3, with 0.05 seconds after each one.
            for (int i = 0; i < maxAtkCounter; i++)
            {
                foreach(var atkEntry in atkHistory)
                {
                    List<AttackInfo> atkList = atkEntry.Value;
                    // Entities with fewer hits than the current round are skipped, and so are
                    // entities that no longer exist.
                    if (atkList == null || atkList.Count <= i || atkEntry.Key == null)
                        continue;

                    atkEntry.Key.health.TakeDamage(atkList[i]);
                    yield return new WaitForSeconds(0.05f);
                }
            }
        }
    }
    
    /// <summary>
    /// Spawns a nullifier object at the player's position and stamps it with this skill's attack
    /// info when the skill executes.
    /// </summary>
    public class UseChaosNullifier : SkillState
    {
        public UseChaosNullifier(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            SetAnimTimes(0.15f, 0.2f, 0.3f, 0.65f, odPauseValue, 1f);
        }

        public static string staticID = "UseChaosNullifier";

        ChaosNullifier currentCN;

        public override string OnEnterAnimStr
        {
            get
            {
                return parent.GSlamAnimStr;
            }
        }

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();

            currentCN = this.ChaosInst<ChaosNullifier>(ChaosNullifier.Prefab, parent.transform.position);
            currentCN.attack.SetAttackInfo(parent.skillCategory, skillID, 1);
        }
    }
    #endregion




}
