/*
 * Builds the mage enemy's state machine and the ranged attack states it uses. BaseAttackCheckState
 * waits inside the attack radius until a cooldown stopwatch ends, then changes to a spread-shot
 * state picked by difficulty. BaseSpreadShotState creates projectiles one per cast interval around
 * the target direction and holds them inert with colliders off and speed zero. It then fires them
 * all at once, repeats for any extra waves, and exits to Reposition when that state exists.
 * MageSpreadShotState adds a palette and sounds. MageDelayShotState adds a halved and possibly
 * flipped extra wave at a wider spawn range.
 */
using System.Collections.Generic;
using UnityEngine;

public class Mage : Enemy
{
    public override void InitFSM()
    {
        fsm = new FSM();
        fsm.defaultStateName = "Idle";
        fsm.AddState(new IdleState("Idle", fsm, this));
        fsm.AddState(new GoBackState("GoBack", fsm, this));
        fsm.AddState(new ChaseState("Chase", fsm, this));
        fsm.AddState(new RepositionState("Reposition", fsm, this));
        fsm.AddState(new EnemyDeadState("Dead", fsm, this));
        fsm.AddState(new EnemyHurtState("Hurt", fsm, this));
        fsm.AddState(new EnemyFallState("Fall", fsm, this));
        fsm.AddState(new EnemyFrozenState("Frozen", fsm, this));
        // At difficulty 2 or higher the attack check leads to the delayed-shot variant; below that
        // it uses the plain spread shot.
        fsm.AddState(new BaseAttackCheckState("Attack", fsm, this){attackStateName = CurrentDifficulty >= 2 ? "NeutralMageDelayAttack" : "NeutralMageAttack"});
        fsm.AddState(new MageSpreadShotState("NeutralMageAttack", fsm, this){castingAnimName = "Backhand", totalPositionCount = 15, projectileCount = 5});
        // Requirement 1, priority 5, range 0 to attackRadius, cooldown 7.5. attackRadius is read
        // when the FSM is built, so later changes to it don't reach this state.
        fsm.AddState(new RandomTeleportState("RandomTeleport", fsm, this, 1, 5, 0f, attackRadius, 7.5f){castingAnimName = "CrossArms", exitTime = 1f});
        fsm.AddState(new MageDelayShotState("NeutralMageDelayAttack", fsm, this){ castingAnimName = "Backhand", totalPositionCount = 15, projectileCount = 5 });
        fsm.ChangeState(fsm.defaultStateName, false);
    }

    public override void InitAudio()
    {
        base.InitAudio();
        minPitch = 1.1f;
        maxPitch = 1.2f;
    }

    public override void Start()
    {
        base.Start();
        // Runs after base.Start, so this mask replaces any value base.Start sets.
        lineOfSightLayerMask = ChaosCollisions.layerAllWallAndObst;
    }

    public class MageDelayShotState : MageSpreadShotState
    {
        int currentWaveCount;
        int delayProjCount;
        Vector2 delayVector;
        bool flip;

        /// <summary>
        /// One extra wave follows the main volley.
        /// </summary>
        int extraWaveCount = 1;
        int delayProjIncrease = 1;
        float baseCastTime = -1f;

        public MageDelayShotState(string newName, FSM newFSM, Enemy newEnt, int newReq = 0, int newPriority = 0, float newMin = 0, float newMax = 0, float newCD = 0, bool newAuto = false) : base(newName,
            newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto)
        { }

        public override void OnEnter()
        {
            base.OnEnter();
            currentWaveCount = 0;
            // The first cast time set by the base is kept, and each entry scales that value, so
            // castTime stays the same across repeated attacks.
            if (baseCastTime < 0f)
            {
                baseCastTime = castTime;
            }
            // Example: a first cast time of 1 is stored, so every entry uses 0.75 instead of
            // shrinking to 0.5625 and so on.
            castTime = baseCastTime * 0.75f;
        }

        public override void InitalizeAttack()
        {
            base.InitalizeAttack();
            // InitalizeAttack runs again for each main wave. It resets the wave's count and
            // direction, and puts the spawn range back to 1.5 after the extra wave widened it.
            delayProjCount = projectileCount;
            delayVector = targetVector;
            spawnRange = 1.5f;
        }

        public override bool CreateAllProjectiles()
        {
            switch (ChaosStopwatch.CheckInterval(castStopwatchID))
            {
                case StopwatchState.Ready:
                    // Aims around delayVector instead of targetVector, so the extra wave can point
                    // the other way.
                    projectileList.Add(CreateProjectile(Globals.GetRotatedCircleVector(totalPositionCount, positionCount % totalPositionCount, delayVector)));
                    positionCount++;
                    return false;
                case StopwatchState.Running:
                    return false;
                case StopwatchState.Done:

                    // When the cast stopwatch ends, a new one starts for the extra wave, and the
                    // method reports done only after all extra waves.
                    if (currentWaveCount < extraWaveCount)
                    {
                        currentWaveCount++;
                        // Halves the count with a minimum of 1. Example: 5 becomes 2.
                        delayProjCount = Mathf.Max(1, (int)(delayProjCount * 0.5f));
                        // An even count flips the extra wave to the opposite direction. With 2
                        // projectiles, delayVector becomes -targetVector.
                        flip = delayProjCount % 2 == 0;
                        delayVector = flip ? -targetVector : targetVector;
                        castStopwatchID = ChaosStopwatch.Begin(0f, true, castTime / delayProjCount, delayProjCount);
                        // Example with 15 positions and 2 projectiles, flipped: 15 - 1 + 8 = 22,
                        // which gives positions 7 and 8 modulo 15. Without the flip, the wave is
                        // centred like the main one.
                        positionCount = totalPositionCount - (int)(delayProjCount * 0.5f) + (flip ? Mathf.CeilToInt(totalPositionCount * 0.5f) : 0);
                        // Each extra wave spawns 0.75 further out; the first one uses 2.25.
                        spawnRange += 0.75f;
                        return false;
                    }
                    return true;
            }
            return true;
        }
    }


    public class MageSpreadShotState : BaseSpreadShotState
    {
        public MageSpreadShotState(string newName, FSM newFSM, Enemy newEnt, int newReq = 0, int newPriority = 0, float newMin = 0, float newMax = 0, float newCD = 0, bool newAuto = false) : base(newName,
            newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto)
        {

        }

        public override void ExtraCreateSettings(Projectile givenProj)
        {
            // Palette index 3 is set on each projectile's material when it is created.
            givenProj.projectileSpriteRenderer.material.SetFloat("_PaletteIndex", 3f);
            givenProj.anim.Play("Spawn");
            // Plays once per projectile created; a five-projectile volley plays it five times.
            SoundManager.PlayAudioWithDistance("MageFireballForm", parent.transform.position, null, 24f, -1f, 1f);
        }

        public override void ExtraFireSettings(Projectile givenProj)
        {
            SoundManager.PlayAudioWithDistance("MageFireballRelease", parent.transform.position, null, 24f, -1f, 1f);
        }
    }

    public class BaseAttackCheckState : State<Enemy>
    {
        public float attackCD;
        public int attackCDStopwatchID;
        /// <summary>
        /// Set when leaving for the attack. The cooldown therefore starts on the next entry to this
        /// state, not at the moment the attack is chosen.
        /// </summary>
        public bool queueAttackCD;

        public float attackRadiusOffset;

        public string attackStateName = "AttackExecute";

        public BaseAttackCheckState(string newName, FSM newFSM, Enemy newEnt) : base(newName, newFSM, newEnt)
        {
            attackCD = 4f;
            queueAttackCD = false;
        }

        public override void OnEnter()
        {
            parent.anim.Play("Idle");
            parent.movement.EndMovement();
            if (queueAttackCD)
            {
                queueAttackCD = false;
                StartCooldownTimer();
            }
        }

        public override void Update()
        {
            if (parent.UpdateTargetInfo() == null)
            {
                fsm.ChangeState(fsm.defaultStateName, false);
                return;
            }
            // Extra skills such as RandomTeleport are checked before range and cooldown; when one
            // takes over, this update stops here.
            if (parent.HandleExtraSkills(parent.HasTargetInfoLOS(), false))
            {
                return;
            }
            if (parent.closestTargetInfo.distance > parent.attackRadius)
            {
                fsm.ChangeState("Chase", false);
                return;
            }
            // The attack is chosen only inside the attack radius and after the cooldown stopwatch
            // reports done.
            if (ChaosStopwatch.Check(attackCDStopwatchID))
            {
                queueAttackCD = true;
                fsm.ChangeState(attackStateName, false);
                return;
            }
        }

        public virtual void StartCooldownTimer()
        {
            // Mathf.Lerp clamps DifficultyValue to 0 to 1. The 4s cooldown shortens to 3.5s at 0.5
            // and to 3s at 1.
            attackCDStopwatchID = ChaosStopwatch.Begin(attackCD * Mathf.Lerp(1f, 0.75f, parent.DifficultyValue));
        }
    }

    public class BaseSpreadShotState : SkillState
    {
        public GameObject projectilePrefab;
        public List<Projectile> projectileList = new List<Projectile>();

        public int projectileCount;
        public int waveCount;
        /// <summary>
        /// Number of waves left after the current one. A waveCount of 1 gives 0, which means a
        /// single wave.
        /// </summary>
        public int waveCountdown;

        public float waveTime;

        public int waveStopwatchID;
        public int castStopwatchID;
        public int holdStopwatchID;

        public int positionCount;

        /// <summary>
        /// A value of -1 means the time is taken from StdWindupTime on entry; castTime uses the
        /// full windup, holdTime half of it.
        /// </summary>
        public float castTime = -1f;
        public float holdTime = -1f;
        public float spawnRange;

        public bool attackInitalized;
        public bool projectilesCreated;
        public bool projectilesFired;

        public int totalPositionCount = 12;

        public bool trackTarget = true;

        public bool loopingCastingAnim;

        /// <summary>
        /// Taken from the most recently created projectile and given to every projectile when it
        /// fires.
        /// </summary>
        public float originalMoveSpeed = -1f;

        public BaseSpreadShotState(string newName, FSM newFSM, Enemy newEnt, int newReq = 0, int newPriority = 0, float newMin = 0, float newMax = 0, float newCD = 0, bool newAuto = false) : base(newName,
            newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto)
        {
            projectilePrefab = EnemyFireball.Prefab;
            spawnRange = 1.5f;
            projectileCount = 1;
            waveCount = 1;
            waveTime = 0.2f;
        }

        /// <summary>
        /// Aims at the closest target. With no target it calls ExitTransition itself and returns
        /// false.
        /// </summary>
        public virtual bool TargetFound()
        {
            if (parent.UpdateTargetInfo() == null)
            {
                ExitTransition();
                return false;
            }
            parent.FaceTarget(parent.closestTargetInfo.position, parent.animFacingDirections, false);
            parent.anim.Play(castingAnimName);
            targetVector = UpdateTargetVector(false, false);
            return true;
        }

        public override void OnEnter()
        {
            // If no target is found the state has already transitioned, so base.OnEnter and the
            // rest of setup are skipped.
            if (!TargetFound())
            {
                return;
            }
            base.OnEnter();
            parent.movement.EndMovement();
            parent.anim.Play(castingAnimName, -1, 0f);
            if (castTime < 0f)
            {
                castTime = StdWindupTime;
            }
            if (holdTime < 0f)
            {
                holdTime = StdWindupTime * 0.5f;
            }
            waveCountdown = waveCount - 1;
            attackInitalized = false;
        }

        public virtual void InitalizeAttack()
        {
            projectileList.Clear();

            projectilesCreated = false;
            projectilesFired = false;
            // One projectile is created per interval. Example: a 1s cast with 5 projectiles gives
            // 0.2s intervals.
            castStopwatchID = ChaosStopwatch.Begin(0f, true, castTime / projectileCount, projectileCount);
            // Starts half the count back from index 0. Example: 15 - 2 = 13 gives positions 13,
            // 14, 0, 1 and 2.
            positionCount = totalPositionCount - (int)(projectileCount * 0.5f);
        }

        public override void ExecuteSkill()
        {
            if (!attackInitalized)
            {
                // With trackTarget on, every wave aims again. Losing the target ends the skill,
                // and no projectiles are created.
                if (trackTarget && !TargetFound())
                {
                    base.ExecuteSkill();
                    return;
                }

                attackInitalized = true;
                InitalizeAttack();
            }

            if (!projectilesCreated)
            {
                // The cast animation is held at its first frame while projectiles are being
                // created.
                parent.anim.Play(castingAnimName, -1, 0f);
                if (CreateAllProjectiles())
                {
                    projectilesCreated = true;
                    holdStopwatchID = ChaosStopwatch.Begin(holdTime);
                }
                return;
            }
            
            if (!projectilesFired)
            {
                // Until the hold time passes, the created projectiles stay inert and are refreshed
                // every call.
                if(!ChaosStopwatch.Check(holdStopwatchID))
                {
                    OnProjectileHold();
                    return;
                }
                projectilesFired = true;
                FireAllProjectiles();
                if (!loopingCastingAnim)
                {
                    // Jumps the cast animation to its end (normalized time 1) when the volley
                    // fires.
                    parent.anim.Play(castingAnimName, -1, 1f);
                }
                waveStopwatchID = ChaosStopwatch.Begin(waveTime);

            }
            // After waveTime, clearing attackInitalized makes the next call initialise and create
            // another volley.
            if (waveCountdown > 0)
            {
                if (ChaosStopwatch.Check(waveStopwatchID))
                {
                    waveCountdown--;
                    attackInitalized = false;
                }
                return;
            }
            base.ExecuteSkill();
        }

        public override void ExitTransition()
        {
            if (fsm.HasState("Reposition"))
            {
                fsm.ChangeState("Reposition");
            }
            else
            {
                base.ExitTransition();
            }
        }

        public override void OnExit()
        {
            base.OnExit();
            // Projectiles created but not fired are reset when the state exits. Fired ones are no
            // longer in the list, because FireAllProjectiles clears it.
            if (!projectilesFired)
            {
                foreach (var proj in projectileList)
                {
                    if (proj != null)
                    {
                        proj.ResetProjectile();
                    }
                }
            }
        }

        #region HelperFunctions
        public virtual void OnProjectileHold()
        {
            // Each held projectile's flight time is refreshed on every hold call.
            RefreshAllProjectiles();
            if (!loopingCastingAnim)
            {
                parent.anim.Play(castingAnimName, -1, 0f);
            }
        }

        public virtual void RefreshAllProjectiles()
        {
            foreach (var proj in projectileList)
            {
                if (proj != null)
                {
                    proj.RefreshFlightTime(false);
                }
            }
        }

        public virtual bool CreateAllProjectiles()
        {
            // One projectile is created each time the stopwatch reports an interval as Ready. Done
            // means every interval has passed.
            switch (ChaosStopwatch.CheckInterval(castStopwatchID))
            {
                case StopwatchState.Ready:
                    projectileList.Add(CreateProjectile(Globals.GetRotatedCircleVector(totalPositionCount, positionCount % totalPositionCount, targetVector)));
                    positionCount++;
                    return false;
                case StopwatchState.Running:
                    return false;
                case StopwatchState.Done:
                    return true;
            }
            return true;
        }

        public virtual Projectile CreateProjectile(Vector2 givenVector)
        {
            // Spawned spawnRange units from the hurt box, along the direction it will fly, and
            // rotated to face that way.
            var newProjectile = this.ChaosInst<Projectile>(projectilePrefab, (Vector2)parent.hurtBoxTransform.position + (givenVector * spawnRange), Globals.GetRotationQuaternion(givenVector), null);
            newProjectile.parentObject = parent.gameObject;
            newProjectile.parentEntity = parent;
            newProjectile.attackBox.SetAttackInfo(parent.skillCategory, skillID);
            newProjectile.attackBox.knockbackOverwriteVector = givenVector;
            // The projectile stays harmless and motionless until FireProjectile turns its collider
            // on and restores its speed.
            newProjectile.attackBox.collider.enabled = false;
            newProjectile.moveVector = givenVector;
            originalMoveSpeed = newProjectile.moveSpeed;
            newProjectile.moveSpeed = 0f;
            ExtraCreateSettings(newProjectile);
            newProjectile.Show();
            return newProjectile;
        }

        public virtual void FireAllProjectiles()
        {
            foreach (var proj in projectileList)
            {
                if (proj != null)
                {
                    FireProjectile(proj);
                }
            }
            // Emptied so that OnExit does not reset projectiles already in flight.
            projectileList.Clear();
        }

        public virtual void FireProjectile(Projectile givenProj)
        {
            if (givenProj == null)
            {
                return;
            }

            givenProj.attackBox.collider.enabled = true;
            givenProj.moveSpeed = originalMoveSpeed;

            ExtraFireSettings(givenProj);
        }

        public virtual void ExtraCreateSettings(Projectile givenProj)
        {

        }

        public virtual void ExtraFireSettings(Projectile givenProj)
        {

        }
        #endregion
    }
}
