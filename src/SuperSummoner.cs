/*
 * A miniboss that summons orb familiars, fires a spread shot and regenerates. It can also teleport
 * its minions into a line and launch them at the target. Its skill states share the boss's
 * summonedEnemies list: the summon state fills it, the blast needs enough entries in it, and the
 * dead state kills every entry. After firing, the attack and blast states open a short window in
 * which the boss can be hurt, then close it and leave. If the last minion dies while the boss
 * lives, the boss is forced into Hurt.
 */
using System;
using UnityEngine;
using Chaos.AnimatorExtensions;

public class SuperSummoner : MiniBoss {
    public SuperSummoner() { }

    public override void Awake() {
        bossDisplayName = TextManager.GetUIText("enemyName-minibossSummoner");
        base.Awake();
    }

    public override void InitFSM()
    {
        // Every state is added before ChangeState enters "Idle". Skill states take their numeric
        // arguments in the newReq, newPriority, newMin, newMax, newCD order of their constructors.
        fsm = new FSM();
        fsm.defaultStateName = "Idle";
        fsm.AddState(new IdleState("Idle", fsm, this));
        fsm.AddState(new GoBackState("GoBack", fsm, this));
        fsm.AddState(new ChaseState("Chase", fsm, this));
        fsm.AddState(new MiniBossReadyState("Ready", fsm, this) { animName = "Cast" });
        // The attack check hands off to the state named "NeutralMageAttack", with a 4 second
        // cooldown.
        fsm.AddState(new Mage.BaseAttackCheckState("Attack", fsm, this) { attackStateName = "NeutralMageAttack",
                                                                attackCD = 4f });
        fsm.AddState(new SuperSummonerAttackState("NeutralMageAttack", fsm, this));
        // Passing summonedEnemies makes each new minion land in the list that the blast and dead
        // states read.
        fsm.AddState(new SuperSummonerSummonState("SuperSummonerOrbMinion", fsm, this, 0, 5, 0f, 12f, 12f) { parentSummonsList = summonedEnemies});
        fsm.AddState(new SuperSummonerBlastState("SuperSummonerOrbBlast", fsm, this, 1, 3, 2f, attackRadius, 10f));
        fsm.AddState(new MiniBossRegenState("Regen", fsm, this, 2, 10, 0f, 30f, 30f, true) { castingAnimName = "Charging" });
        fsm.AddState(new SuperSummonerHurtState("Hurt", fsm, this));
        fsm.AddState(new SuperSummonerDeadState("Dead", fsm, this));
        fsm.ChangeState(fsm.defaultStateName, false);
    }

    public override void Start()
    {
        base.Start();
        // Assigned after base.Start, so this wall mask is the one left in place for line-of-sight
        // checks.
        lineOfSightLayerMask = ChaosCollisions.layerAllWall;
    }

    public override void InitAudio()
    {
        base.InitAudio();
        // Narrows this boss's sound pitch to between 0.85 and 0.95.
        this.minPitch = 0.85f;
        this.maxPitch = 0.95f;
    }

    /// <summary>
    /// Teleports all orb minions into a line in front of the boss and launches them at the target.
    /// This repeats each wave interval, with a cast animation and dust burst after each wave. When
    /// the skill ends, the minions are pulled back into a circle during a vulnerable window.
    /// </summary>
    public class SuperSummonerBlastState : SkillState
    {
        private int currentMinionCount;
        /// <summary>
        /// Half the minion count, rounded down. It is used to centre the line of minions on the
        /// target direction.
        /// </summary>
        private int halfCount;

        /// <summary>
        /// Tracks the two-phase exit: the first ExitTransition call opens the vulnerable window,
        /// and later calls wait for vulStopwatchID to finish.
        /// </summary>
        private bool vulQueued;
        private int vulStopwatchID;

        /// <summary>
        /// IsReady refuses the skill while fewer than this many entries are in summonedEnemies.
        /// </summary>
        private int minimumMinionCount = 3;
        private OrbChargeFamiliar currentOC;
        private Vector2 middlePosition;
        private Vector2 linePosition;
        private Vector2 perpendVec;

        private float vulDuration = 1.5f;

        private int waveStopwatchID;
        private bool firstWaveSpawned;
        private int waveCount = 3;
        private float waveDelay = 1f;

        /// <summary>
        /// Delay between a wave firing and the Cast animation. Each successful wave restarts it.
        /// </summary>
        private ChaosQuickStopwatch castAnimTimer;
        private float castAnimDelayTime = 0.7f;
        private bool castAnimPlayed;

        public SuperSummoner parent;

        public SuperSummonerBlastState(
                string newName, FSM newFSM, SuperSummoner newEnt, int newReq, int newPriority,
                float newMin, float newMax, float newCD) :
            base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, true)
        {
            parent = newEnt;
            usePowerUpEffect = false;
            // The exit time matches the wave delay of 1 second.
            exitTime = waveDelay;
            castAnimTimer = new ChaosQuickStopwatch(castAnimDelayTime);
        }

        public override bool IsReady() {
            return base.IsReady() && !(parent.summonedEnemies.Count < minimumMinionCount);
        }

        public override void OnEnter()
        {
            base.OnEnter();
            castAnimPlayed = false;

            firstWaveSpawned = false;
            // Starts the wave stopwatch using waveDelay and waveCount. ExecuteSkill polls it with
            // CheckInterval: Ready fires a wave, and Done ends the skill once the cast animation
            // has finished.
            waveStopwatchID = ChaosStopwatch.Begin(0, true, waveDelay, waveCount);

            vulQueued = false;

            SoundManager.PlayAudioWithDistance("EnemyCast", parent.transform.position);
            parent.anim.Play("Charging");
        }

        public override void ExecuteSkill()
        {
            // Cast effects only begin after a wave has fired. They play once per wave, when the
            // 0.7 second timer stops, and the animation returns to Charging at 40% through Cast.
            if (firstWaveSpawned)
            {
                if (!castAnimPlayed && !castAnimTimer.IsRunning)
                {
                    parent.anim.Play("Cast");
                    castAnimPlayed = true;
                    CameraController.ShakeCamera();
                    DustEmitter dust = PoolManager.GetPoolItem<DustEmitter>();
                    int burstLargeCount = 20;
                    Vector3 rotVec;
                    float rotAngle;
                    // The dust is aimed opposite targetVector, as recoil from the throw.
                    rotVec = Globals.GetRotationVector(-targetVector);
                    rotAngle = rotVec.z;
                    Vector3? emitPos = parent.transform.position;
                    dust.EmitDirBurst(burstLargeCount, rotAngle, emitPosition: emitPos);
                }
                else if (castAnimPlayed && parent.anim.AnimPlayed(0.4f))
                {
                    parent.anim.Play("Charging");
                }
            }

            switch(ChaosStopwatch.CheckInterval(waveStopwatchID))
            {
                case StopwatchState.Ready:
                    // With no minions or no target, FireMinions returns false and control goes
                    // straight to the base skill execution.
                    if (!FireMinions())
                    {
                        base.ExecuteSkill();
                    }
                    else
                    {
                        if (!firstWaveSpawned)
                        {
                            firstWaveSpawned = true;
                        }
                        // Restarting the timer and clearing castAnimPlayed makes every successful
                        // wave replay the cast effects.
                        castAnimTimer.IsRunning = true;
                        castAnimPlayed = false;
                        break;
                    }
                    break;
                case StopwatchState.Done:
                    // The skill is handed to the base only after the last Cast animation has fully
                    // played.
                    if (castAnimPlayed && parent.anim.AnimPlayed(1f))
                    {
                        base.ExecuteSkill();
                    }
                    break;
                default:
                    break;
            }
        }

        private bool FireMinions()
        {
            currentMinionCount = parent.summonedEnemies.Count;
            // Returns false on an empty list or when UpdateTargetInfo finds no target. It then
            // places no minions and plays no sound.
            if (currentMinionCount == 0 || parent.UpdateTargetInfo() == null)
            {
                return false;
            }
            // Example with 5 minions: halfCount is 2 and the line starts 2 steps to one side of
            // middlePosition. Minion i lands at offsets of -2, -1, 0, 1 and 2 steps, each step
            // being perpendicular to the target and 1.25 times the perpendicular vector. With 4
            // minions the offsets are -2 to 1, one step off centre.
            halfCount = (int)((float)currentMinionCount * 0.5f);
            UpdateTargetVector(false);
            middlePosition = (Vector2)parent.transform.position + targetVector;
            perpendVec = Globals.GetPerpendicular(targetVector, true) * 1.25f;
            linePosition = middlePosition - halfCount * perpendVec;
            // Entries that are not OrbChargeFamiliar are skipped but still use up their slot
            // index, which leaves a gap in the line.
            for (int i = 0; i < currentMinionCount; i++)
            {
                currentOC = parent.summonedEnemies[i] as OrbChargeFamiliar;
                if (currentOC == null)
                {
                    continue;
                }
                CreatePortalEffect(currentOC);
                // Each minion is reset to its default state before the attack is queued along
                // targetVector. The portal effect plays at both its old and its new position.
                currentOC.fsm.ChangeState(currentOC.fsm.defaultStateName, true);
                currentOC.QueueAttackState(targetVector, true);
                // The linecast from middlePosition stops a minion short of walls instead of
                // placing it inside one.
                currentOC.transform.position = Globals.GetLinecastVector(middlePosition, linePosition + perpendVec * i, ChaosCollisions.layerAllWall);
                currentOC.movement.EndMovement();
                CreatePortalEffect(currentOC);
            }

            SoundManager.PlayAudioWithDistance("ChaosFormLong", parent.transform.position, overridePitch: SoundManager.StandardPitchRange);
            return true;
        }

        /// <summary>
        /// Moves every orb minion onto a circle of radius 6 around the boss, clipped by walls.
        /// Slots are spread evenly by list index.
        /// </summary>
        private void RecallMinions()
        {
            currentMinionCount = parent.summonedEnemies.Count;
            middlePosition = (Vector2)parent.transform.position;
            for (int i = 0; i < currentMinionCount; i++)
            {
                currentOC = parent.summonedEnemies[i] as OrbChargeFamiliar;
                if (currentOC == null)
                {
                    continue;
                }
                CreatePortalEffect(currentOC);
                currentOC.fsm.ChangeState(currentOC.fsm.defaultStateName, true);
                currentOC.transform.position = Globals.GetLinecastVector(middlePosition,
                                                        middlePosition + Globals.GetCirclePositionVector(currentMinionCount, i) * 6f,
                                                        ChaosCollisions.layerAllWall);
                currentOC.movement.EndMovement();
                CreatePortalEffect(currentOC);
            }
            SoundManager.PlayAudioWithDistance("ChaosFormLong", parent.transform.position, overridePitch: SoundManager.StandardPitchRange);
        }

        public override void ExitTransition()
        {
            // The first call makes the boss hurtable for 1.5 seconds, recalls the minions and
            // returns without leaving. Later calls leave only after that stopwatch is done,
            // closing the hurt window first.
            if (!vulQueued)
            {
                vulQueued = true;
                parent.AllowHurtState();
                vulStopwatchID = ChaosStopwatch.Begin(vulDuration);
                RecallMinions();
                return;
            }
            else
            {
                if (ChaosStopwatch.Check(vulStopwatchID))
                {
                    parent.AllowHurtState(false);
                    base.ExitTransition();
                }
            }
        }

        public void CreatePortalEffect(Enemy givenEnemy)
        {
            // Placed at the sprite renderer's position rather than the root transform.
            ChaosBurst.Spawn(givenEnemy.spriteRenderer.transform.position);
        }
        
    }

    public class SuperSummonerDeadState : MiniBossDeadState
    {
        public SuperSummoner parent;
        public SuperSummonerDeadState(string newName, FSM newFSM, SuperSummoner newEnt)
            : base (newName, newFSM, newEnt)
        {
            parent = newEnt;
        }

        public override void OnEnter()
        {
            base.OnEnter();
            // Each non-null summoned entity has its health set to -1 and a Dead state queued, so
            // the minions die with the boss.
            foreach (Entity entityS in parent.summonedEnemies)
            {
                if (entityS == null)
                {
                    continue;
                }
                entityS.health.healthStat.CurrentValue = -1;
                entityS.fsm.QueueChangeState("Dead", false);
            }
        }
    }

    public class SuperSummonerHurtState : MiniBossHurtState
    {
        public SuperSummonerHurtState(string newName, FSM newFSM, MiniBoss newEnt) :
            base(newName, newFSM, newEnt)
        { }

        public override void OnEnter()
        {
            base.OnEnter();
            // Entering Hurt removes any shield the boss holds.
            parent.health.shieldStat.CurrentValue = 0;
        }

        public override void HandleDurationIncrease(bool first = false)
        {
            // The first hit sets the counter to 1 and the hurt time to three times
            // baseHurtDuration.
            if (first)
            {
                hitCounter = 1;
                hurtStopwatchID = ChaosStopwatch.Begin(baseHurtDuration * 3);
            }
            else
            {
                // Attacks whose skillID contains "Status", and a null lastAttackInfo, do not raise
                // the counter, but they still extend the time below.
                if (lastAttackInfo != null && !lastAttackInfo.skillID.Contains("Status"))
                {
                    hitCounter++;
                }
                // Each extra hit adds less time. For example, with baseHurtDuration 1,
                // durationIncreaseMultiplier 2, the third counted hit and 0.5 seconds left, the
                // new time is min(maxHurtDuration, 2/3 + 0.5 ≈ 1.17).
                hurtStopwatchID = ChaosStopwatch.Begin(Mathf.Min(maxHurtDuration, durationIncreaseMultiplier * baseHurtDuration / hitCounter +
                                                                                ChaosStopwatch.GetRemainingTime(hurtStopwatchID)));
            }
        }
    }

    public class SuperSummonerSummonState : SummonState
    {
        private int currentSpawnCount;
        private int currentSpawnIndex;
        private Vector2 currentPosition;
        private OrbChargeFamiliar currentOC;
        public SuperSummoner parent;

        /// <summary>
        /// A cast spawns at most 7 minions, and maxMinionCount caps the total at 12.
        /// </summary>
        private int maxMinionPerCast = 7;

        private float orbChargeUpTime = 0.5f;
        public SuperSummonerSummonState(
            string newName, FSM newFSM, SuperSummoner newEnt,
            int newReq, int newPriority, float newMin, float newMax, float newCD) :
            base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, true)
        {
            parent = newEnt;
            usePowerUpEffect = false;
            maxMinionCount = 12;
            healthValue = 20f;
            castingAnimName = "Charging";
            spawnRange = 6f;
            useCDResetTime = false;
        }

        public override void SummonEnemies()
        {
            currentPosition = parent.transform.position;
            // Spawns whatever is left under the cap, but no more than 7. For example, 9 alive
            // gives min(3, 7) = 3.
            currentSpawnCount = Mathf.Min(maxMinionCount - curMinionCount,
                                                maxMinionPerCast);
            // For 1 or an even count, the circle gets one extra slot and slot 0 stays empty. For
            // example, 4 to spawn splits the circle into 5 slots and fills slots 1 to 4. At the
            // cap, 0 becomes slots 1 to 1, so nothing spawns.
            if (currentSpawnCount == 1 || currentSpawnCount % 2 == 0)
            {
                currentSpawnIndex = 1;
                currentSpawnCount++;
            }

            for (int i = currentSpawnIndex; i < currentSpawnCount; i++)
            {
                spawnPosition = currentPosition + Globals.GetCirclePositionVector(currentSpawnCount, i) * spawnRange;
                // Points are pulled back along the line from the boss so minions do not spawn
                // inside walls or obstacles.
                spawnPosition = Globals.GetLinecastVector(currentPosition, spawnPosition, 
                                                            ChaosCollisions.layerAllWallAndObst);
                SummonEnemy(spawnPosition);
            }

            SoundManager.PlayAudioWithDistance("EnemyCast", parent.transform.position);
        }

        public override void SummonEnemy(Vector2 givenPosition)
        {
            currentOC = (OrbChargeFamiliar)Spawn(EName.OrbChargeFamiliar,
                                    givenPosition, parent.transform.parent, overrideCountDeath:true, alerted: true, spawnCard: false);
            // The death handler lets RemoveMinion track losses. The minion is registered with the
            // boss's nearby list, with this state's minions and with the shared summons list.
            currentOC.health.deathEventHandlers += RemoveMinion;
            currentOC.health.healthStat.AddMod(healthMod);
            currentOC.parentSummoner = parent.gameObject;
            currentOC.summoned = true;
            currentOC.attack.SetAttackInfo(parent.skillCategory, skillID, 1);
            parent.nearbyEnemyList.Add(currentOC);
            minions.Add(currentOC);
            if (parentSummonsList != null)
            {
                parentSummonsList.Add(currentOC);
            }
        }

        public override void RemoveMinion(Entity entityScript)
        {
            base.RemoveMinion(entityScript);
            // Once the shared list is empty after the base removal and the boss still has health,
            // its last attack is cleared. It is then made hurtable and forced into Hurt.
            if (parentSummonsList != null && parentSummonsList.Count == 0 && parent != null && parent.health.CurrentHealthValue > 0)
            {
                parent.health.lastAttack = null;
                parent.AllowHurtState();
                fsm.QueueChangeState("Hurt", true);
            }
        }
    }

    /// <summary>
    /// A spread shot of 3 projectiles in one wave, chosen from 12 positions. It also tells every
    /// orb minion to queue an attack. After firing it plays a one-time dust burst and camera shake.
    /// It then holds a 1 second vulnerable window before leaving.
    /// </summary>
    public class SuperSummonerAttackState : Summoner.SummonerSpreadShotState
    {
        bool vulQueued;
        int vulStopwatchID;
        float vulDuration = 1f;
        bool fireEffectPlayed;

        public SuperSummoner parent;
        public SuperSummonerAttackState(string newName, FSM newFSM, SuperSummoner newEnt)
            : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
            usePowerUpEffect = false;
            totalPositionCount = 12;
            projectileCount = 3;
            waveCount = 1;
        }

        public override void OnEnter()
        {
            fireEffectPlayed = false;
            vulQueued = false;
            parent.AllowHurtState(false);
            // The hurt window is closed and exitTime zeroed before base.OnEnter runs.
            exitTime = 0f;
            base.OnEnter();
            // Null entries and non-orb entries are skipped. Orb minions get an attack queued with
            // no direction vector.
            for (int i = 0; i < parent.summonedEnemies.Count; i++)
            {
                if (parent.summonedEnemies[i] != null
                    && parent.summonedEnemies[i] is OrbChargeFamiliar)
                {
                    ((OrbChargeFamiliar)parent.summonedEnemies[i]).QueueAttackState(null, false);
                }
            }
            SoundManager.PlayAudioWithDistance("EnemyCast", parent.transform.position);
        }

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();
            // Runs once, on the first update after the base reports that the projectiles are
            // fired.
            if (!fireEffectPlayed && projectilesFired)
            {
                DustEmitter dust = PoolManager.GetPoolItem<DustEmitter>();
                int burstLargeCount = 30;
                Vector3 rotVec;
                float rotAngle;
                // Aimed opposite targetVector, like the blast state's burst, but with 30
                // particles.
                rotVec = Globals.GetRotationVector(-targetVector);
                rotAngle = rotVec.z;
                Vector3? emitPos = parent.transform.position;
                dust.EmitDirBurst(burstLargeCount, rotAngle, emitPosition: emitPos);
                CameraController.ShakeCamera();
                fireEffectPlayed = true;
            }
        }

        public override void ExitTransition()
        {
            // Same two-phase exit as the blast state, with a 1 second window and no minion recall.
            if (!vulQueued)
            {
                vulQueued = true;
                parent.AllowHurtState();
                vulStopwatchID = ChaosStopwatch.Begin(vulDuration);
                return;
            }
            else
            {
                if (ChaosStopwatch.Check(vulStopwatchID))
                {
                    parent.AllowHurtState(false);
                    base.ExitTransition();
                }
            }
        }
    }
}
