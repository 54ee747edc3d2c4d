/*
 * A knight variant with three skills on top of the common knight states: a reflecting shield, a
 * poison bolas throw and an invulnerable explosion shield used at low health. Each skill state
 * spawns its effect object in OnEnter and drives it during the windup. Each one then finishes in
 * ExecuteSkill and cleans up in OnExit, where the reflect shield and the bola are cancelled only
 * if the windup did not complete. The reflect shield stays linked to its state after the skill
 * ends, through currentRS and the shield-broken event, which gate the next use.
 */
using Chaos;
using UnityEngine;

public class EarthKnight : Knight
{
    public class EarthKnightReflectShieldState : SkillState
    {
        ReflectShield currentRS;
        public EarthKnight parent;
        public EarthKnightReflectShieldState(string newName, FSM newFSM, EarthKnight newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD, bool newAuto = true) : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto)
        {
            parent = newEnt;
            requireLineOfSight = false;
        }

        public override bool IsReady()
        {
            // Only one shield at a time: the skill is not ready again until OnShieldBroken clears
            // currentRS.
            return base.IsReady() && currentRS == null;
        }

        public override void OnEnter()
        {
            base.OnEnter();
            parent.movement.EndMovement();
            parent.anim.Play("ChargeAlt", -1, 0);

            // The shield is spawned at once, at the start of the windup rather than on execute.
            CreateReflectShield();
        }

        public override void WindupUpdate()
        {
            parent.anim.Play("ChargeAlt", -1, 0);
        }

        public override void OnExit()
        {
            base.OnExit();
            // Leaving while WindupCheck is still false destroys the shield; otherwise the shield
            // is left in place and stays assigned to currentRS.
            if (!WindupCheck && currentRS != null)
            {
                GameObject.Destroy(currentRS.gameObject);
            }
        }

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();
            parent.anim.Play("ChargeAlt", -1, 0.5f);
            DeactivatePowerUpEffect();
        }

        void CreateReflectShield()
        {
            currentRS = this.ChaosInst<ReflectShield>(ReflectShield.Prefab, givenPosition: parent.hurtBoxTransform.position);
            currentRS.parentObject = parent.gameObject;
            currentRS.parentEntity = parent;
            currentRS.followTrans = parent.hurtBoxTransform;
            currentRS.shieldScale = 1f;
            currentRS.skillCategory = parent.skillCategory;
            currentRS.reflectDamageModifier = 0.5f;
            currentRS.useReflectCount = true;
            // The reflect count scales with difficulty and is truncated: currentDiffValue 0 gives
            // 1, 0.5 gives 2, 0.4 gives 1.8 → 1, and only 1 gives 3.
            currentRS.availableReflectCount = (int)Mathf.Lerp(1, 3, currentDiffValue);
            currentRS.useDuration = true;
            currentRS.duration = 4f;
            currentRS.shieldBrokenEventHandlers += OnShieldBroken;
        }

        void OnShieldBroken()
        {
            // Starts the skill's cooldown when the shield breaks and frees currentRS so IsReady
            // can pass again.
            StartCooldown(-1f);
            currentRS = null;
        }
    }

    public class EarthKnightPoisonBolasState : SkillState
    {
        public Transform followTrans;
        PoisonBolasProjectile currentPB;
        ChaosQuickStopwatch spinSFXStopwatch = new ChaosQuickStopwatch(0.2f);
        public EarthKnightPoisonBolasState(string newName, FSM newFSM, Enemy newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD, bool newAuto = true) : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto)
        {
            // The bola is held at the left hand during the windup and is released from the hurt
            // box.
            followTrans = parent.leftHandTrans;
        }

        public override void OnEnter()
        {
            base.OnEnter();
            parent.movement.EndMovement();
            PlayAnim();

            CreateBola();

            windupStopwatchID = ChaosStopwatch.Begin(StdWindupTime * 1.5f);
        }

        public override void OnExit()
        {
            base.OnExit();
            //reset current bola if exiting early
            if (!windupComplete && currentPB != null)
            {
                // Reached only when leaving before the windup completed, so the bola that was
                // never released is reset.
                currentPB.ResetProjectile();
            }
        }

        /// <summary>
        /// Besides the base check, the windup check is true when the bola no longer exists or
        /// UpdateTargetInfo finds no target.
        /// </summary>
        public override bool WindupCheck => base.WindupCheck || currentPB == null || parent.UpdateTargetInfo() == null;

        public override void WindupUpdate()
        {
            PlayAnim();
            UpdateTargetVector(false, false);

            currentPB.RefreshFlightTime(false);
            //keep position up to date
            currentPB.transform.position = followTrans.position;

            // Limits the spin sound to once every 0.2 seconds: it plays only when the quick
            // stopwatch has stopped, then restarts it.
            if (!spinSFXStopwatch.IsRunning)
            {
                SoundManager.PlayAudioWithDistance("Spin", parent.transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
                spinSFXStopwatch.IsRunning = true;
            }
        }

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();
            DeactivatePowerUpEffect();
            // Guards the case where the bola was lost, which WindupCheck also reacts to.
            if (currentPB == null)
            {
                return;
            }
            currentPB.transform.position = parent.hurtBoxTransform.position;
            currentPB.moveVector = targetVector;
            currentPB.ReleaseBolas();
            parent.anim.Play("Forehand", -1, 0.5f);
            SoundManager.PlayAudioWithDistance("StandardThrow", parent.transform.position);
        }

        void PlayAnim()
        {
            parent.FaceTarget(parent.closestTargetInfo.position, parent.animFacingDirections, false);
            parent.anim.Play("Forehand", -1, 0);
        }

        void CreateBola()
        {
            currentPB = this.ChaosInst<PoisonBolasProjectile>(PoisonBolasProjectile.Prefab, givenPosition: followTrans.position);
            currentPB.attackBox.SetAttackInfo(parent.skillCategory, skillID, 1);
            currentPB.maxRotation = 3f;
            currentPB.moveSpeed = 10f;
            currentPB.flyTime = 1f;
            currentPB.poisonType = PoisonType.Purple;
        }
    }

    public class EarthKnightExplosionShieldState : SkillState
    {
        ExplosionShield currentES;
        public float reqHealthPercentage = 0.625f;

        public EarthKnightExplosionShieldState(string newName, FSM newFSM, Enemy newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD, bool newAuto = true) : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto) { }

        public override bool IsReady()
        {
            // Needs health at or below 62.5%; e.g. 60 of 100 qualifies, 70 of 100 does not.
            return base.IsReady() && parent.health.HealthPercentage <= reqHealthPercentage;
        }

        public override void OnEnter()
        {
            base.OnEnter();
            parent.movement.EndMovement();
            parent.anim.Play("ChargeAlt", -1, 0);
            SetInvulnerableStatus(true);

            windupTime = StdWindupTime * 2f;
            // The explosion time is given the same length as the windup (twice StdWindupTime), so
            // it lines up with the moment the skill executes.
            CreateExplosionShield(windupTime);
            windupStopwatchID = ChaosStopwatch.Begin(windupTime);
        }

        public override void OnExit()
        {
            base.OnExit();
            // Clearing the status here as well covers leaving the state before ExecuteSkill, so
            // the knight does not stay invulnerable.
            SetInvulnerableStatus(false);
        }

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();
            DeactivatePowerUpEffect();
            parent.anim.Play("Charge", -1, 0.5f);
            SetInvulnerableStatus(false);
        }

        void CreateExplosionShield(float givenTime)
        {
            currentES = this.ChaosInst<ExplosionShield>(ExplosionShield.Prefab);
            currentES.followTrans = parent.transform;
            currentES.attack.SetAttackInfo(parent.skillCategory, skillID, 1);
            currentES.explodeTime = givenTime;
        }

        void SetInvulnerableStatus(bool status)
        {
            // Together these make the knight immune to damage, turn its floor collider into a
            // trigger, and apply or remove the skill ignore-knockback modifier.
            parent.health.invulnerable = status;
            parent.floorCollider.isTrigger = status;
            parent.health.ignoreKnockbackVarStat.Modify(Health.skillIgnoreMod, status);
        }
    }

    public override void InitFSM()
    {
        fsm = new FSM();
        fsm.defaultStateName = "Idle";
        attackSkillID = "EarthKnightAttack";
        fsm.AddState(new IdleState("Idle", fsm, this) { multiAnimIdle = true });
        fsm.AddState(new GoBackState("GoBack", fsm, this));
        fsm.AddState(new ChaseState("Chase", fsm, this));
        fsm.AddState(new SurroundState("Surround", fsm, this));
        fsm.AddState(new AttackState("Attack", fsm, this));
        fsm.AddState(new EnemyHurtState("Hurt", fsm, this));
        fsm.AddState(new EnemyDeadState("Dead", fsm, this));
        fsm.AddState(new EnemyFallState("Fall", fsm, this));
        fsm.AddState(new EnemyFrozenState("Frozen", fsm, this));
        // Dash with priority 10 and a 1-second cooldown over a 16-unit range, used only to cross
        // pits.
        fsm.AddState(new DashState("Dash", fsm, this, 0, 10, 0f, 16f, 1f, true) { allowReset = true, dashOverPits = true, onlyDashOverPits = true, castingAnimName = "Dash"});
        // Reflect shield from difficulty 0 within 10 units; explosion shield from difficulty 1
        // only within 2.75 units; bolas from difficulty 2 between 2 and 8 units.
        fsm.AddState(new EarthKnightReflectShieldState("EarthKnightReflectShield", fsm, this, 0, 6, 0f, 10f, 7f));
        fsm.AddState(new EarthKnightExplosionShieldState("EarthKnightExplosionShield", fsm, this, 1, 7, 0, 2.75f, 6f));
        fsm.AddState(new EarthKnightPoisonBolasState("EarthKnightPoisonBolas", fsm, this, 2, 5, 2f, 8f, 8f));
        fsm.ChangeState(fsm.defaultStateName, false);
    }
}
