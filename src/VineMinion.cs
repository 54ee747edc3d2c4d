/*
 * A BasicMinion variant that stays where it is. It plays its spawn animation, idles until a target
 * comes within attackRadius, then faces the target and plays an attack whose hitbox is turned
 * toward that target. When the animation ends it returns to Idle. Hurt and Dead reuse the shared
 * minion states, and there are no follow or move states here.
 */
using UnityEngine;
using Chaos;
using Chaos.AnimatorExtensions;

public class VineMinion : BasicMinion
{
    static GameObject prefab;
    /// <summary>
    /// The prefab is loaded from the bundle on first access and cached in the static field.
    /// </summary>
    public static GameObject Prefab { get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Allies/VineMinion.prefab")); } }

    [HideInInspector]
    public string attackSkillID;

    #region BasicMinionOverrides

    public override void InitFSM()
    {
        fsm = new FSM();
        fsm.defaultStateName = "Idle";
        fsm.AddState(new VineSpawnState("Spawn", fsm, this));
        fsm.AddState(new VineIdleState("Idle", fsm, this));
        fsm.AddState(new VineAttackState("Attack", fsm, this));
        fsm.AddState(new MinionHurtState("Hurt", fsm, this));
        fsm.AddState(new MinionDeadState("Dead", fsm, this));
        fsm.ChangeState("Spawn");
    }

    /// <summary>
    /// Each call prepends the side prefix, so a floor contact named FloorContact becomes
    /// AllyFloorContact, the name WardrobeNpc's trigger matches. Running this twice would stack the
    /// prefix.
    /// </summary>
    public override void SetAffiliation()
    {
        base.SetAffiliation();
        string prefix = isEnemy ? "Enemy" : "Ally";
        hurtBoxTransform.name = prefix + hurtBoxTransform.name;
        floorContact.name = prefix + floorContact.name;
    }

    public class VineSpawnState : State<VineMinion>
    {
        public VineSpawnState(string stName, FSM givenFSM, VineMinion givenEntity)
            : base(stName, givenFSM, givenEntity)
        {

        }
        public override void OnEnter()
        {
            parent.anim.Play("Spawn");
        }
        public override void Update()
        {
            if (parent.anim.AnimPlayed())
            {
                fsm.ChangeState(fsm.defaultStateName);
            }
        }
    }

    public class VineIdleState : State<VineMinion>
    {
        public VineIdleState(string stName, FSM givenFSM, VineMinion givenEntity)
            : base(stName, givenFSM, givenEntity)
        {

        }
        public override void OnEnter()
        {
            parent.isIdle = true;
            parent.anim.Play("Idle");
        }
        public override void Update()
        {
            // The minion does not look for targets until it has a parent transform.
            if (parent.parentTrans == null) return;

            // Line of sight is not required, and the owner's summons are excluded from targeting.
            parent.closestTargetInfo = Entity.GetClosestTarget(
                targetList: parent.targetList,
                originatorPosition: parent.transform.position,
                range: parent.attackRadius,
                requireLOS: false,
                excludeList: parent.parentSummonList,
                excludeTarget: null,
                LOSLayerMask: 0);

            if (parent.closestTargetInfo != null) fsm.ChangeState("Attack");
        }
        public override void OnExit()
        {
            parent.isIdle = false;
        }
    }

    public class VineAttackState : State<VineMinion>
    {
        public VineAttackState(string stName, FSM givenFSM, VineMinion givenEntity)
            : base(stName, givenFSM, givenEntity)
        {

        }
        public override void OnEnter()
        {
            // This depends on closestTargetInfo, which VineIdleState filled just before switching
            // here.
            parent.FaceTarget(targetPosition: parent.closestTargetInfo.position);

            parent.attack.SetAttackInfo(
                newSkillCat: parent.skillCategory,
                newSkillID: parent.attackSkillID);

            parent.anim.Play("Attack");
            // The angle comes from the direction between the two hurt boxes and is negated when
            // the minion is not facing right.
            parent.attack.transform.localEulerAngles = Globals.GetRotationVector(
                    (parent.closestTargetInfo.hurtBoxTransform.position - parent.hurtBoxTransform.position).normalized
                )
                * ((parent.isFacingRight) ? 1f : -1f);
        }
        public override void Update()
        {
            if (parent.anim.AnimPlayed()) fsm.ChangeState(fsm.defaultStateName);
        }
    }
    #endregion
}
