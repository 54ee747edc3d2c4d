/*
 * Defines the FrostRogue enemy: its cached aim line, its state machine and three nested skill
 * states. The dagger state holds a disabled dagger in the rogue's hand through the windup while a
 * fading aim line shows the target vector, then moves, arms and launches it. The decoy and bomb
 * states extend DashState but hold back the base Update and FixedUpdate until their own
 * half-length windup ends. At that point they spawn their object, play the dash effects by hand
 * and let the base dash run.
 */
using UnityEngine;
using Chaos.AnimatorExtensions;

/// <summary>
/// FrostRogues use daggers and can leave ice decoys and ice bombs behind as they quickly dash away.
/// </summary>
public class FrostRogue : Rogue
{
    /// <summary>
    /// Cached in InitComponents; the dagger state sets its aim, range, colour and visibility
    /// through the parent reference.
    /// </summary>
    private TargetLine targetLine;

    public override void InitComponents()
    {
        base.InitComponents();
        // Runs after base.InitComponents. It fails with a null reference if no child named
        // TargetLine exists.
        this.targetLine = transform.Find("TargetLine").GetComponent<TargetLine>();
    }

    public override void InitFSM()
    {
        this.fsm = new FSM();
        this.fsm.defaultStateName = "Idle";

        this.attackSkillID = "FrostRogueAttack";

        this.fsm.AddState(new Enemy.IdleState("Idle", this.fsm, this));
        this.fsm.AddState(new Enemy.GoBackState("GoBack", this.fsm, this));
        this.fsm.AddState(new Enemy.ChaseState("Chase", this.fsm, this));

        this.fsm.AddState(new Enemy.SurroundState("Surround", this.fsm, this));
        this.fsm.AddState(new Enemy.AttackStateRotational("Attack", this.fsm, this));
        this.fsm.AddState(new Enemy.EnemyHurtState("Hurt", this.fsm, this));
        this.fsm.AddState(new Enemy.EnemyDeadState("Dead", this.fsm, this));
        this.fsm.AddState(new Enemy.EnemyFallState("Fall", this.fsm, this));

        // Dash arguments are requirement 0, priority 10, range 0 to 16 and cooldown 1, with reset
        // allowed and both pit flags set.
        this.fsm.AddState(new Enemy.DashState("Dash", this.fsm, this, 0, 10, 0, 16, 1) { allowReset = true, dashOverPits = true, onlyDashOverPits = true, castingAnimName = "Dash"});

        this.lineOfSightLayerMask = ChaosCollisions.layerAllWallAndObst;
        // Skill arguments in order. Throw: requirement 0, priority 5, range 2 to 8, cooldown 7.
        // Decoy: requirement 1, priority 7, range 0 to 4, cooldown 7. Bomb: requirement 2,
        // priority 6, range 0 to 3, cooldown 8.
        this.fsm.AddState(new FrostRogueThrowDaggerState("FrostRogueThrowDagger", this.fsm, this, 0, 5, 2f, 8f, 7f));
        this.fsm.AddState(new FrostRogueIceDecoyState("FrostRogueIceDecoy", this.fsm, this, 1, 7, 0f, 4f, 7f));
        this.fsm.AddState(new FrostRogueIceBombState("FrostRogueIceBomb", this.fsm, this, 2, 6, 0f, 3f, 8f));

        this.fsm.ChangeState(this.fsm.defaultStateName);
    }

    /// <summary>
    /// This SkillState executes the Ice Dagger Attack Skill for the FrostRogue.
    /// This skill throws a dagger towards the enemy's pointed vector, moving towards that target.
    /// </summary>
    public class FrostRogueThrowDaggerState : SkillState
    {
        /// <summary>
        /// The dagger made on entry. OnExit resets it when the windup did not finish, so a throw
        /// left before release does not keep its dagger.
        /// </summary>
        private IceDaggerProjectile currentID;
        private FrostRogue parent;
        /// <summary>
        /// Aim-line colour that starts fully transparent; only its alpha changes, recomputed each
        /// windup frame.
        /// </summary>
        private Color lineColor = new Color(0.8f, 0f, 0f, 0f);

        public FrostRogueThrowDaggerState(string newName, FSM newFSM, FrostRogue newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD, bool newAuto = true) : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto)
        {
            this.parent = newEnt;
        }

        /// <summary>
        /// The aim line is given the target vector and a range of 15 only here, so it keeps
        /// pointing where the target was on entry for the whole windup.
        /// </summary>
        public override void OnEnter()
        {
            base.OnEnter();

            this.parent.movement.EndMovement();

            this.parent.anim.Play("Charging", -1, 0f);

            this.windupStopwatchID = ChaosStopwatch.Begin(StdWindupTime * 1.5f);

            CreateDagger();

            this.parent.targetLine.aimVector = this.targetVector;
            this.parent.targetLine.maxRange = 15;
        }

        public override void OnExit()
        {
            base.OnExit();

            this.parent.targetLine.IsVisible(false);

            if (WindupCheck == false && this.currentID != null)
            {
                this.currentID.ResetProjectile();
            }
        }

        /// <summary>
        /// Keeps the unthrown dagger at the left hand each frame and fades the aim line as the
        /// windup runs. Alpha is 0.6 times the remaining fraction: at 25% elapsed it is 0.45, and
        /// at 100% it is 0.
        /// </summary>
        public override void WindupUpdate()
        {
            if (this.currentID != null)
            {
                this.currentID.RefreshFlightTime(false);
                this.currentID.transform.position = this.parent.leftHandTrans.position;
            }

            this.lineColor.a = 0.6f * (1 - ChaosStopwatch.GetTimePercentage(this.windupStopwatchID));
            this.parent.targetLine.line.SetColors(lineColor, lineColor);
            this.parent.targetLine.IsVisible(true);
        }

        /// <summary>
        /// Moves the dagger from the hand to the hurt box, enables its attack box only now and
        /// sends it along the target vector. The aim line is hidden here as well as in OnExit.
        /// </summary>
        public override void ExecuteSkill()
        {
            base.ExecuteSkill();

            DeactivatePowerUpEffect();

            this.parent.anim.PlayDirectional("Attack", -1, 0.9f);
            this.parent.targetLine.IsVisible(false);

            if (this.currentID != null)
            {
                this.currentID.transform.position = parent.hurtBoxTransform.position;
                this.currentID.attackBox.enabled = true;
                this.currentID.moveVector = this.targetVector;
                this.currentID.isPointedAtMoveVector = false;
            }

            SoundManager.PlayAudioWithDistance("StandardThrow", this.parent.transform.position, maxDistFromListener: 24);
            SoundManager.PlayAudioWithDistance("IceDaggerBasic", this.parent.transform.position, maxDistFromListener: 24);
        }

        /// <summary>
        /// The attack box starts disabled so the dagger carried during the windup cannot hit. Its
        /// initial rotation uses Vector3.left when the rogue faces right and Vector3.right
        /// otherwise.
        /// </summary>
        private void CreateDagger()
        {
            this.currentID = ChaosInst<IceDaggerProjectile>(IceDaggerProjectile.Prefab, parent.leftHandTrans.position, null);
            this.currentID.attackBox.SetAttackInfo(this.parent.skillCategory, this.skillID, 1);
            this.currentID.attackBox.enabled = false;
            this.currentID.transform.localEulerAngles = Globals.GetRotationVector(parent.isFacingRight ? Vector3.left : Vector3.right);

            this.currentID.Show();
        }
    }

    /// <summary>
    /// This SkillState executes the Ice decoy skill for the FrostRogue.
    /// This skill summons an ice decoy that lasts 1.5 seconds, then the FrostRogue dashes away from its target.
    /// </summary>
    public class FrostRogueIceDecoyState : DashState
    {
        /// <summary>
        /// Dashes away at speed 40 without tracking the target. Automatic dash effects are off
        /// because Update plays them by hand when the windup ends.
        /// </summary>
        public FrostRogueIceDecoyState(string newName, FSM newFSM, Enemy newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD, bool newAuto = true) : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto)
        {
            this.castingAnimName = "Crouch";
            this.usePowerUpEffect = true;
            this.playDashEffects = false;

            this.dashAway = true;
            this.trackTarget = false;
            this.dashSpeed = 40;
        }

        public override void OnEnter()
        {
            base.OnEnter();

            // Started after base.OnEnter, so this half-length windup replaces any stopwatch set
            // there.
            this.windupStopwatchID = ChaosStopwatch.Begin(StdWindupTime * 0.5f);
        }

        /// <summary>
        /// While WindupCheck is false, only the stopwatch is polled and base.Update is skipped. On
        /// the frame the stopwatch finishes, windupComplete is set and the decoy, particles,
        /// animation and two sounds fire once. Later frames fall through to the base dash logic.
        /// </summary>
        public override void Update()
        {
            if (WindupCheck == false)
            {
                if (ChaosStopwatch.Check(this.windupStopwatchID))
                {
                    this.windupComplete = true;

                    CreateIceDecoy();

                    PlayDashEffects();
                    parent.anim.Play("Charging");

                    SoundManager.PlayAudioWithDistance("IceDash", this.parent.transform.position, maxDistFromListener: 24);
                    SoundManager.PlayAudioWithDistance("IceSolidify", this.parent.transform.position, maxDistFromListener: 24);
                }

                return;
            }

            base.Update();
        }

        /// <summary>
        /// Skips all of the base FixedUpdate until the windup has ended, matching the gate in
        /// Update.
        /// </summary>
        public override void FixedUpdate()
        {
            if (WindupCheck == false)
            {
                return;
            }

            base.FixedUpdate();
        }

        private void CreateIceDecoy()
        {
            // Created from the prefab alone, then added to the enemies group with a 1.5 second
            // duration and the rogue's facing copied onto it.
            IceDecoy currentInst = ChaosInst<IceDecoy>(IceDecoy.Prefab);
            currentInst.parentGroup = GameController.enemies;

            currentInst.attack.SetAttackInfo(this.parent.skillCategory, this.skillID, 1);
            currentInst.duration = 1.5f;
            currentInst.facingDirection = this.parent.facingDirection;
            currentInst.isFacingRight = this.parent.isFacingRight;

            // Emits 100 particles at the rogue's position as the decoy appears.
            PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(100, parent.transform.position);
        }
    }

    /// <summary>
    /// This SkillState executes the Ice Bomb skill for the FrostRogue.
    /// This skill drops a timed ice bomb and then dashes.
    /// </summary>
    public class FrostRogueIceBombState : DashState
    {
        /// <summary>
        /// Unlike the decoy, this leaves dashAway and dashSpeed at their base values. It only
        /// disables automatic dash effects, enables the power-up effect and stops target tracking.
        /// </summary>
        public FrostRogueIceBombState(string newName, FSM newFSM, Enemy newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD, bool newAuto = true) : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto)
        {
            this.castingAnimName = "Crouch";
            this.playDashEffects = false;
            this.usePowerUpEffect = true;

            this.trackTarget = false;
        }

        /// <summary>
        /// Replays the crouch animation on each windup frame.
        /// </summary>
        public override void WindupUpdate()
        {
            parent.anim.Play(this.castingAnimName);
        }

        public override void OnEnter()
        {
            base.OnEnter();

            parent.movement.EndMovement();

            this.windupStopwatchID = ChaosStopwatch.Begin(StdWindupTime * 0.5f);
        }

        /// <summary>
        /// Uses the same gate as the decoy. On the frame the half-length windup stopwatch finishes,
        /// the bomb is dropped, the effects and sound play and the Dash animation starts; only
        /// after that does base.Update run.
        /// </summary>
        public override void Update()
        {
            if (WindupCheck == false)
            {
                if (ChaosStopwatch.Check(this.windupStopwatchID))
                {
                    this.windupComplete = true;

                    DropIceBomb();

                    PlayDashEffects();
                    SoundManager.PlayAudioWithDistance("IceDash", this.parent.transform.position, maxDistFromListener: 24);
                    parent.anim.Play("Dash");
                }
                
                return;
            }

            base.Update();
        }

        public override void FixedUpdate()
        {
            if (WindupCheck == false)
            {
                return;
            }

            base.FixedUpdate();
        }

        /// <summary>
        /// Sets a fuse of 1 and turns on attackAllies; no position is set here.
        /// </summary>
        private void DropIceBomb()
        {
            IceBomb newBomb = ChaosInst<IceBomb>(IceBomb.Prefab);
            newBomb.attackBox.SetAttackInfo(this.parent.skillCategory, this.skillID, 1);
            newBomb.fuseDuration = 1;
            newBomb.attackAllies = true;
        }
    }
}
