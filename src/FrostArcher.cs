/*
 * Sets the archer's element to water before base.Awake, then builds its state machine from shared
 * enemy states plus two of its own. The ice arrow state only supplies its arrow prefab and shot
 * sound. The shower state class is added twice with different settings. It saves its target point
 * on entry and holds the first frame of the throw through the windup. Then it drops every shower
 * at once on that saved point.
 */
using UnityEngine;

/// <summary>
/// FrostArchers shoot ice arrows and call down showers of icy arrows on and around their target.
/// </summary>
public class FrostArcher : Archer
{
    public override void Awake()
    {
        element = ElementType.Water;
        base.Awake();
    }

    public class FrostArcherIceArrowState : ArcherAttackSkillState
    {
        public FrostArcherIceArrowState(string newName, FSM newFSM, Archer newEnt) : base(newName, newFSM, newEnt, 0, 0, 0f, 0f, 0f, false) { }

        public override void SetVars()
        {
            projectilePrefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/IceArrow.prefab");
            shootAudioID = "FrostArcherIceArrow";
        }
    }

    /// <summary>
    /// Fires into the air; showerCount arrow showers then fall at the target, the first on it and
    /// the rest on a ring of ringRadius around it.
    /// </summary>
    public class FrostArcherArrowShowerState : SkillState
    {
        public int showerCount = 1;
        public float ringRadius = 2.5f;
        private Vector2 targetLocation;

        public FrostArcherArrowShowerState(string newName, FSM newFSM, Enemy newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD, bool newAuto = true) : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto)
        {
            useTargetHurtBox = false;
        }

        public override void OnEnter()
        {
            base.OnEnter();
            parent.movement.EndMovement();
            parent.anim.Play("Throw", -1, 0);
            // Saved once, so the showers fall where the target stood when the windup began, not
            // where it has moved since. With no target they fall on the archer itself.
            targetLocation = parent.closestTargetInfo == null ? (Vector2)parent.transform.position : (Vector2)parent.closestTargetInfo.position;
            windupStopwatchID = ChaosStopwatch.Begin(StdWindupTime);
        }

        public override void WindupUpdate()
        {
            // Replaying at normalized time 0 every windup frame holds the throw on its first
            // frame.
            parent.anim.Play("Throw", -1, 0);
        }

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();
            DeactivatePowerUpEffect();
            parent.anim.Play("Throw", -1, 0.5f);
            CreateShower(targetLocation);
            // With showerCount 5, i runs from 1 to 4 and each call gets ring slot i - 1 of 4,
            // scaled by ringRadius 2.5. With showerCount 1 the loop is skipped and only the shower
            // on the target falls.
            for (int i = 1; i < showerCount; i++)
            {
                CreateShower(targetLocation + Globals.GetCirclePositionVector(showerCount - 1, i - 1) * ringRadius);
            }
            SoundManager.PlayAudioWithDistance("FrostArcherIceArrowShower", parent.transform.position);
        }

        private void CreateShower(Vector2 givenLocation)
        {
            // Each shower gets level 1 attack info under this state's skill ID. Because Mathf.Lerp
            // clamps its factor, fallTime is 0.85 seconds at currentDiffValue 0, 0.725 at 0.5 and
            // 0.6 at 1.
            var shower = this.ChaosInst<ArrowShower>(ArrowShower.Prefab, givenLocation);
            shower.attackBox.SetAttackInfo(parent.skillCategory, skillID, 1);
            // Faster falls on higher difficulty.
            shower.fallTime = Mathf.Lerp(0.85f, 0.6f, currentDiffValue);
            shower.castColor = CastingCircle.enemyColor;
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
        fsm.AddState(new DashState("Dash", fsm, this, 1, 10, 0, 5f, 3f, true) { dashAway = true, dashOverPits = true, randomOffSet = 1f, castingAnimName = "Dash" });
        attackSkillID = "FrostArcherIceArrow";
        fsm.AddState(new FrostArcherIceArrowState("Attack", fsm, this));
        // The single shower takes newReq 1, priority 5 and a 7 second cooldown. The five-shower
        // rain takes newReq 2, priority 7 and 10 seconds. Both reach to attackRadius + 2.
        fsm.AddState(new FrostArcherArrowShowerState("FrostArcherIceArrowShower", fsm, this, 1, 5, 0, attackRadius + 2f, 7f));
        fsm.AddState(new FrostArcherArrowShowerState("FrostArcherIceArrowRain", fsm, this, 2, 7, 0, attackRadius + 2f, 10f) { showerCount = 5 });
        fsm.ChangeState(fsm.defaultStateName, false);
    }
}
