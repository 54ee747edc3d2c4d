/*
 * Builds the FlameKnight's state machine and its three fire skills. Awake sets the element to Fire
 * before base.Awake runs. InitFSM registers the idle, chase, surround, attack, hurt, death, fall
 * and frozen states, a dash flagged onlyDashOverPits, and the swing, blast and fire-dash skills,
 * then enters Idle. The swing and the blast follow the SkillState pattern: OnEnter stops movement
 * and starts a windup with the animation held on its first frame, then ExecuteSkill spawns the
 * attack object, tags it with skillCategory and skillID, and shakes the camera. The fire dash
 * extends DashState instead and only adds a fire trail as it starts.
 */
using UnityEngine;

/// <summary>
/// FlameKnights swing a blade of fire, burst into flame around themselves and charge in over a
/// trail of fire.
/// </summary>
public class FlameKnight : Knight
{
    public override void Awake()
    {
        element = ElementType.Fire;
        base.Awake();
    }

    /// <summary>
    /// Raises the sword, then cuts a flaming arc toward the target.
    /// </summary>
    public class FlameKnightFlameSwingState : SkillState
    {
        public FlameKnightFlameSwingState(string newName, FSM newFSM, Enemy newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD, bool newAuto = true) : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto) { }

        public override void OnEnter()
        {
            base.OnEnter();
            parent.movement.EndMovement();
            parent.anim.Play("ChargeAlt", -1, 0);
            // This windup lasts 1.5 times StdWindupTime; the fire blast waits twice as long.
            windupStopwatchID = ChaosStopwatch.Begin(StdWindupTime * 1.5f);
        }

        public override void WindupUpdate()
        {
            parent.anim.Play("ChargeAlt", -1, 0);
            // The aim and the facing are refreshed on every windup tick, so the swing goes toward
            // where the target is at release, not where it was on entry.
            UpdateTargetVector(true);
            if (parent.closestTargetInfo != null)
            {
                // The knight turns only when a target exists, because closestTargetInfo can be
                // null here.
                parent.FaceTarget(parent.closestTargetInfo.position, parent.animFacingDirections, false);
            }
        }

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();
            DeactivatePowerUpEffect();
            parent.anim.Play("Forehand", -1, 0.5f);
            // Adding targetVector places the swing one targetVector length ahead of the hurt box,
            // rotated to match that vector.
            var swing = ChaosInst<FlameSwing>(FlameSwing.Prefab, (Vector2)parent.hurtBoxTransform.position + targetVector, Globals.GetRotationQuaternion(targetVector), null);
            swing.attack.SetAttackInfo(parent.skillCategory, skillID, 1);
            // Knockback is forced along the swing direction, whatever the attack would otherwise
            // use.
            swing.attack.knockbackOverwriteVector = targetVector;
            SoundManager.PlayAudioWithDistance("FlameStrikeBasic", parent.transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
            CameraController.ShakeCamera(0.5f);
        }
    }

    /// <summary>
    /// Plants the sword and bursts into flame around itself.
    /// </summary>
    public class FlameKnightFireBlastState : SkillState
    {
        /// <summary>
        /// Set only in ExecuteSkill, so it stays null if the state is left during the windup;
        /// OnExit relies on that null.
        /// </summary>
        private FireBlast currentFB;

        public FlameKnightFireBlastState(string newName, FSM newFSM, Enemy newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD, bool newAuto = true) : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto)
        {
            // requireLineOfSight is turned off here and in no other knight state.
            requireLineOfSight = false;
        }

        public override void OnEnter()
        {
            base.OnEnter();
            parent.movement.EndMovement();
            parent.anim.Play("Charge", -1, 0);
            windupStopwatchID = ChaosStopwatch.Begin(StdWindupTime * 2f);
        }

        public override void WindupUpdate()
        {
            parent.anim.Play("Charge", -1, 0);
        }

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();
            DeactivatePowerUpEffect();
            parent.anim.Play("Charge", -1, 0.5f);
            // Unlike the mage's blast, this one is centred on the knight's own hurt box and fired
            // with CircleBlast.
            currentFB = ChaosInst<FireBlast>(FireBlast.Prefab, (Vector2)parent.hurtBoxTransform.position, Globals.GetRotationQuaternion(targetVector), null);
            currentFB.attack.SetAttackInfo(parent.skillCategory, skillID, 1);
            currentFB.CircleBlast();
            CameraController.ShakeCamera(1);
        }

        public override void OnExit()
        {
            base.OnExit();
            // The blast ends with the state.
            if (currentFB != null)
            {
                // Clearing currentFB after ending its attacks keeps a later exit from acting on
                // the same blast again.
                currentFB.EndAllAttacks();
                currentFB = null;
            }
        }
    }

    /// <summary>
    /// Charges at the target, leaving a wall of fire along the way.
    /// </summary>
    public class FlameKnightFireDashState : DashState
    {
        /// <summary>
        /// The number of fire waves, used as the pool size, the wave cap and the divisor for their
        /// spacing.
        /// </summary>
        private int trailCount = 8;

        public FlameKnightFireDashState(string newName, FSM newFSM, Enemy newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD, bool newAuto = true) : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto)
        {
            castingAnimName = "Dash";
            usePowerUpEffect = true;
            // This is slower than the FlameRogue's dash, 28 against 36, over the same dashRange of
            // 8.
            dashSpeed = 28f;
            dashRange = 8f;
        }

        public override void OnEnter()
        {
            base.OnEnter();
            // The wall is created under the knight's parent transform rather than under the
            // knight, at the knight's current position, and spawnTransform is then set to the
            // knight.
            FireWall trail = Globals.ChaosInst<FireWall>(FireWall.Prefab, parent.transform.parent, parent.transform.position);
            trail.SetSkillData(parent.skillCategory, skillID, -1, false, false);
            trail.wavePoolSize = trailCount;
            trail.maxWaveCount = trailCount;
            // The 8 waves are spread over dashDuration: a 0.4 s dash gives 0.05 s per wave, while
            // any dash under 0.2 s would fall below the 0.025 floor, which then applies.
            trail.spawnRate = Mathf.Max(0.025f, dashDuration / trailCount);
            // The knight's trail lingers for 0.75, against 0.5 for the FlameRogue.
            trail.destroyDelay = 0.75f;
            trail.spawnTransform = parent.transform;
            SoundManager.PlayAudioWithDistance("FireArcStart", parent.transform.position);
        }
    }

    public override void InitFSM()
    {
        fsm = new FSM();
        fsm.defaultStateName = "Idle";
        attackSkillID = "FlameKnightAttack";
        fsm.AddState(new IdleState("Idle", fsm, this) { multiAnimIdle = true });
        fsm.AddState(new GoBackState("GoBack", fsm, this));
        fsm.AddState(new ChaseState("Chase", fsm, this));
        fsm.AddState(new SurroundState("Surround", fsm, this));
        fsm.AddState(new AttackState("Attack", fsm, this));
        fsm.AddState(new EnemyHurtState("Hurt", fsm, this));
        fsm.AddState(new EnemyDeadState("Dead", fsm, this));
        fsm.AddState(new EnemyFallState("Fall", fsm, this));
        fsm.AddState(new EnemyFrozenState("Frozen", fsm, this));
        // Among the knight's states this dash has the largest newPriority argument, 10, and
        // allowReset is set.
        fsm.AddState(new DashState("Dash", fsm, this, 0, 10, 0f, 16f, 1f, true) { allowReset = true, dashOverPits = true, onlyDashOverPits = true, castingAnimName = "Dash" });
        // The swing's newMax and the fire dash's newMin are both attackRadius * 2, so those two
        // bounds meet at the same distance.
        fsm.AddState(new FlameKnightFlameSwingState("FlameKnightFlameSwing", fsm, this, 0, 6, 0f, attackRadius * 2f, 6f));
        // The blast's newMax is a fixed 2.75 instead of a value built from attackRadius.
        fsm.AddState(new FlameKnightFireBlastState("FlameKnightFireBlast", fsm, this, 1, 7, 0f, 2.75f, 7f));
        fsm.AddState(new FlameKnightFireDashState("FlameKnightFireDash", fsm, this, 2, 5, attackRadius * 2f, 10f, 8f));
        fsm.ChangeState(fsm.defaultStateName, false);
    }
}
