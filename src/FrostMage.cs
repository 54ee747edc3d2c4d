/*
 * Defines the FrostMage enemy's state machine and three nested skill states. InitFSM registers the
 * shared movement, damage and death states, an Attack check state configured with a 3.25 attackCD
 * and the ice-shard state's name, and two skill states for the frost blast and blizzard. The
 * ice-shard state creates three shards, pauses briefly to point them, then fires each one. The
 * frost blast and blizzard states hold their animation on its first frame through the windup and
 * jump it to the final frame when the skill executes.
 */
using UnityEngine;

/// <summary>
/// FrostMages cast icy spells: a spread of ice shards, a frost blast around them, and a summoned blizzard.
/// </summary>
public class FrostMage : Mage
{
    /// <summary>
    /// Builds a fresh FSM, registers each state under a name, then enters the default. States find
    /// each other by these strings, such as attackStateName below and the Reposition target of the
    /// frost blast, so renaming one means updating every reference.
    /// </summary>
    public override void InitFSM()
    {
        this.fsm = new FSM();
        this.fsm.defaultStateName = "Idle";

        this.fsm.AddState(new Enemy.IdleState("Idle", this.fsm, this));
        this.fsm.AddState(new Enemy.GoBackState("GoBack", this.fsm, this));
        this.fsm.AddState(new Enemy.ChaseState("Chase", this.fsm, this));

        this.fsm.AddState(new Enemy.RepositionState("Reposition", this.fsm, this));
        this.fsm.AddState(new Enemy.EnemyDeadState("Dead", this.fsm, this));
        this.fsm.AddState(new Enemy.EnemyHurtState("Hurt", this.fsm, this));
        this.fsm.AddState(new Enemy.EnemyFallState("Fall", this.fsm, this));

        // The attack check receives the ice-shard state's registered name through attackStateName,
        // so the two strings must stay identical or the check has no state to switch to.
        this.fsm.AddState(new BaseAttackCheckState("Attack", this.fsm, this) { attackCD = 3.25f, attackStateName = "FrostMageIceShard" });
        this.fsm.AddState(new FrostMageSpreadShotState("FrostMageIceShard", this.fsm, this));

        // Arguments follow the constructor's newReq, newPriority, newMin, newMax and newCD order:
        // requirement 1, priority 5, range 0 to attackRadius, cooldown 6. The blizzard below uses
        // 2, 6, the same range and 9.
        this.fsm.AddState(new FrostMageFrostBlast("FrostMageFrostBlast", this.fsm, this, 1, 5, 0f, this.attackRadius, 6f, true));

        this.fsm.AddState(new FrostMageBlizzard("FrostMageSummonBlizzard", this.fsm, this, 2, 6, 0f, this.attackRadius, 9f, true));

        this.fsm.ChangeState(this.fsm.defaultStateName);
    }

    /// <summary>
    /// The skill state for casting the FrostMage's Ice Shard skill.
    /// This skill creates 3 icicles spread apart, points them, and then releases them as projectiles.
    /// </summary>
    public class FrostMageSpreadShotState : BaseSpreadShotState
    {
        /// <summary>
        /// Identifies the stopwatch that times the pause between the shards appearing and being
        /// pointed; it only has meaning once queuePointed is true.
        /// </summary>
        private int pointedStopwatchID = 0;
        /// <summary>
        /// False until the current cast's pointing pause has started; InitalizeAttack resets it so
        /// each cast waits again.
        /// </summary>
        private bool queuePointed = false;
        private float projectileSpeed = 20f;
        private float pointedTime = 0.25f;

        public FrostMageSpreadShotState(string newName, FSM newFSM, Enemy newEnt) : base(newName, newFSM, newEnt, 0, 0, 0f, 0f, 0f)
        {
            this.projectilePrefab = IceShard.Prefab;
            this.castingAnimName = "Backhand";
            this.projectileCount = 3;
        }

        public override void OnEnter()
        {
            // Assigned before base.OnEnter so any use of holdTime inside that call already sees
            // half the standard windup.
            this.holdTime = StdWindupTime * 0.5f;
            base.OnEnter();
        }

        public override void InitalizeAttack()
        {
            base.InitalizeAttack();

            this.queuePointed = false;
        }

        /// <summary>
        /// Readiness gate with three phases. First, wait for the base class to report all shards
        /// created. Next, start a 0.25 second stopwatch and report not ready. Once that stopwatch
        /// finishes, point each non-null shard along its move vector and report ready. A false
        /// return at any phase means the check is repeated on a later call.
        /// </summary>
        public override bool CreateAllProjectiles()
        {
            if (base.CreateAllProjectiles() == false)
            {
                return false;
            }

            if (this.queuePointed == false)
            {
                this.queuePointed = true;
                this.pointedStopwatchID = ChaosStopwatch.Begin(this.pointedTime);
                return false;
            }

            if (ChaosStopwatch.Check(this.pointedStopwatchID) == false)
            {
                return false;
            }

            foreach (Projectile currentProj in this.projectileList)
            {
                // Null list entries are skipped rather than pointed.
                if (currentProj == null)
                {
                    continue;
                }

                (currentProj as IceShard).PointIceShard(currentProj.moveVector);
            }

            return true;
        }

        /// <summary>
        /// Launches one shard at speed 20. The cast to IceShard relies on projectilePrefab being
        /// IceShard.Prefab, as the constructor sets it.
        /// </summary>
        public override void FireProjectile(Projectile givenProj)
        {
            if (givenProj == null)
            {
                return;
            }

            givenProj.moveSpeed = this.projectileSpeed;
            (givenProj as IceShard).ReleaseIceShard(givenProj.moveVector);

            CameraController.ShakeCamera(0.25f);
        }
    }

    /// <summary>
    /// The skill state that casts the FrostMage's frost blast skill, which blasts the area around it.
    /// </summary>
    public class FrostMageFrostBlast : SkillState
    {
        /// <summary>
        /// The blast object created on entry. ExecuteSkill uses it without a null check, so it
        /// depends on OnEnter having run first; OnExit ends its attacks.
        /// </summary>
        private FrostBlast currentFB;

        public FrostMageFrostBlast(string newName, FSM newFSM, Enemy newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD, bool newAuto = true) : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto)
        {

        }

        /// <summary>
        /// Stops movement, starts the cast animation at its first frame and spawns the blast. Only
        /// then does it start a windup stopwatch of twice the standard windup. Because this runs
        /// after base.OnEnter, this duration is the one in effect.
        /// </summary>
        public override void OnEnter()
        {
            base.OnEnter();

            parent.movement.EndMovement();

            parent.anim.Play("PBAoE", -1, 0f);

            CreateFrostBlast();

            this.windupStopwatchID = ChaosStopwatch.Begin(StdWindupTime * 2f);
        }

        public override void OnExit()
        {
            base.OnExit();

            if (this.currentFB != null)
            {
                this.currentFB.EndAllAttacks();
            }
        }

        /// <summary>
        /// Replaying at normalized time 0 every windup frame keeps the animation on its first frame
        /// until the skill executes.
        /// </summary>
        public override void WindupUpdate()
        {
            parent.anim.Play("PBAoE", -1, 0f);
        }

        /// <summary>
        /// Detonates the blast and jumps the same animation to normalized time 1, its final frame.
        /// </summary>
        public override void ExecuteSkill()
        {
            base.ExecuteSkill();

            DeactivatePowerUpEffect();

            this.currentFB.Blast();

            parent.anim.Play("PBAoE", -1, 1f);

            SoundManager.PlayAudioWithDistance("BlizzardShort", currentFB.transform.position, maxDistFromListener: 24);

            CameraController.ShakeCamera(1);
        }

        /// <summary>
        /// Leaves for the state named Reposition, which must match the name registered in InitFSM.
        /// </summary>
        public override void ExitTransition()
        {
            this.fsm.ChangeState("Reposition");
        }

        private void CreateFrostBlast()
        {
            // Places the blast one targetVector away from the hurt box, rotated along that vector.
            // For a targetVector of (1, 0) it sits one unit to the right of the hurt box.
            this.currentFB = ChaosInst<FrostBlast>(FrostBlast.Prefab, parent.hurtBoxTransform.position + (Vector3)targetVector, Globals.GetRotationQuaternion(targetVector));
            this.currentFB.attack.SetAttackInfo(parent.skillCategory, this.skillID, 1);
        }
    }

    /// <summary>
    /// The skill state that casts the FrostMage's summon blizzard skill.
    /// </summary>
    public class FrostMageBlizzard : BlizzardState
    {
        /// <summary>
        /// Holds the constructor's Mage argument so this state's code reaches the mage through this
        /// field.
        /// </summary>
        private Mage parent;

        public FrostMageBlizzard(string newName, FSM newFSM, Mage newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD, bool newAuto = true) : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto)
        {
            this.parent = newEnt;
            this.castingAnimName = "Summon";
            // Caps the blizzard at 10 hits. Setting the animation name here lets OnEnter,
            // WindupUpdate and ExecuteSkill all play the same Summon clip.
            this.maxHits = 10;
        }

        public override void OnEnter()
        {
            base.OnEnter();

            this.parent.anim.Play(this.castingAnimName, -1, 0f);
        }

        /// <summary>
        /// Uses the same pattern as the frost blast: the first frame is held for the whole windup
        /// and the final frame is shown on execution.
        /// </summary>
        public override void WindupUpdate()
        {
            this.parent.anim.Play(this.castingAnimName, -1, 0f);
        }

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();

            this.parent.anim.Play(this.castingAnimName, -1, 1f);
        }
    }
}
