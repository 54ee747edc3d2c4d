/*
 * Builds the FlameArcher's state machine and its three fire skills. Awake sets the element to Fire
 * before base.Awake runs. InitFSM registers the movement, hurt, death, fall and frozen states, a
 * dash with dashAway set, the fire-arrow basic attack, and the bomb and flask skills, then enters
 * Idle. The two thrown skills share a pattern: OnEnter stops movement and starts the Throw
 * animation and a windup stopwatch, WindupUpdate holds Throw on its first frame, and ExecuteSkill
 * plays it from halfway and spawns its object aimed at closestTargetInfo.
 */
using UnityEngine;

/// <summary>
/// FlameArchers shoot fire arrows, stick timed fire bombs on their target and hurl a burning flask
/// that splits into two fire trails.
/// </summary>
public class FlameArcher : Archer
{
    public override void Awake()
    {
        // element is set before base.Awake, so anything base.Awake reads from element already sees
        // Fire.
        element = ElementType.Fire;
        base.Awake();
    }

    public class FlameArcherFireArrowState : ArcherAttackSkillState
    {
        /// <summary>
        /// Every numeric argument is zero and the last one is false; this state is registered as
        /// "Attack" in InitFSM.
        /// </summary>
        public FlameArcherFireArrowState(string newName, FSM newFSM, Archer newEnt) : base(newName, newFSM, newEnt, 0, 0, 0f, 0f, 0f, false) { }

        public override void SetVars()
        {
            // SetVars fills only projectilePrefab and shootAudioID; everything else about the shot
            // comes from ArcherAttackSkillState.
            projectilePrefab = FireArrow.Prefab;
            shootAudioID = "FireArrowStart";
        }
    }

    /// <summary>
    /// Marks the target with a fire bomb that follows it and goes off when its fuse runs out.
    /// </summary>
    public class FlameArcherFireBombState : SkillState
    {
        /// <summary>
        /// Base fuse value that ExecuteSkill scales by difficulty before passing it to the bomb.
        /// </summary>
        public float fuseTime = 1.5f;

        public FlameArcherFireBombState(string newName, FSM newFSM, Enemy newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD, bool newAuto = true) : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto) { }

        public override void OnEnter()
        {
            base.OnEnter();
            parent.movement.EndMovement();
            parent.anim.Play("Throw", -1, 0);
            // The stopwatch starts after base.OnEnter, so windupStopwatchID holds this windup of
            // one StdWindupTime; the flask skill waits 1.5 times as long.
            windupStopwatchID = ChaosStopwatch.Begin(StdWindupTime);
        }

        public override void WindupUpdate()
        {
            // Animator.Play with normalized time 0 restarts Throw on every windup tick, so the
            // pose stays on its first frame until the throw.
            parent.anim.Play("Throw", -1, 0);
        }

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();
            DeactivatePowerUpEffect();
            parent.anim.Play("Throw", -1, 0.5f);
            // The bomb needs the target entity as well as its position, so both are checked.
            // DeactivatePowerUpEffect and the Throw animation have already run, so with no target
            // the throw still plays but nothing spawns.
            if (parent.closestTargetInfo == null || parent.closestTargetInfo.entity == null)
            {
                return;
            }
            // The fuse shortens on higher difficulty.
            FireBomb.SpawnFireBomb(parent.closestTargetInfo.hurtBoxPosition, parent.skillCategory, skillID, parent.closestTargetInfo.entity, Mathf.Lerp(fuseTime, fuseTime * 0.75f, currentDiffValue), false, (Vector3)targetVector);
            SoundManager.PlayAudioWithDistance("StandardThrow", parent.transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
        }
    }

    /// <summary>
    /// Lobs a burning flask at the target; where it lands, fire trails run both ways across the aim.
    /// </summary>
    public class FlameArcherFireTrailState : SkillState
    {
        public FlameArcherFireTrailState(string newName, FSM newFSM, Enemy newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD, bool newAuto = true) : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto)
        {
            // useTargetHurtBox is off for this skill, and ExecuteSkill aims the flask at
            // closestTargetInfo.position instead of a hurt box.
            useTargetHurtBox = false;
        }

        public override void OnEnter()
        {
            base.OnEnter();
            parent.movement.EndMovement();
            parent.anim.Play("Throw", -1, 0);
            windupStopwatchID = ChaosStopwatch.Begin(StdWindupTime * 1.5f);
        }

        public override void WindupUpdate()
        {
            parent.anim.Play("Throw", -1, 0);
        }

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();
            DeactivatePowerUpEffect();
            parent.anim.Play("Throw", -1, 0.5f);
            // Only the target's position is read here, so unlike the bomb the entity itself is not
            // checked.
            if (parent.closestTargetInfo == null)
            {
                return;
            }
            // The flask starts at the archer's own hurt box and is given the target position a few
            // lines below.
            var flask = this.ChaosInst<ThrownFireTrail>(ThrownFireTrail.Prefab, (Vector2)parent.hurtBoxTransform.position);
            // The trails run across the line of the throw.
            flask.Initialize(parent.skillCategory, skillID, Globals.GetPerpendicular(targetVector), parent.facingDirection);
            flask.targetPosition = parent.closestTargetInfo.position;
            SoundManager.PlayAudioWithDistance("StandardThrow", parent.transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
        }
    }

    public override void InitFSM()
    {
        fsm = new FSM();
        fsm.defaultStateName = "Idle";
        fsm.AddState(new IdleState("Idle", fsm, this));
        fsm.AddState(new GoBackState("GoBack", fsm, this));
        fsm.AddState(new ChaseState("Chase", fsm, this));
        fsm.AddState(new EnemyDeadState("Dead", fsm, this));
        fsm.AddState(new EnemyHurtState("Hurt", fsm, this));
        fsm.AddState(new EnemyFallState("Fall", fsm, this));
        fsm.AddState(new EnemyFrozenState("Frozen", fsm, this));
        // Of the archer's skill states this dash has the largest newPriority argument, 10.
        fsm.AddState(new DashState("Dash", fsm, this, 1, 10, 0, 5f, 3f, true) { dashAway = true, dashOverPits = true, randomOffSet = 1f, castingAnimName = "Dash" });
        attackSkillID = "FlameArcherFireArrow";
        fsm.AddState(new FlameArcherFireArrowState("Attack", fsm, this));
        // The arguments fill newReq, newPriority, newMin, newMax and newCD in order. The bomb's
        // newMax is attackRadius + 2f, two units beyond the flask's attackRadius.
        fsm.AddState(new FlameArcherFireBombState("FlameArcherFireBomb", fsm, this, 1, 5, 0, attackRadius + 2f, 7f));
        fsm.AddState(new FlameArcherFireTrailState("FlameArcherFireTrail", fsm, this, 2, 7, 0, attackRadius, 8f));
        // Idle is entered only after every state is registered, with false passed as ChangeState's
        // second argument.
        fsm.ChangeState(fsm.defaultStateName, false);
    }
}
