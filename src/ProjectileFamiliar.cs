/*
 * A summoned companion entity that follows its parent and, on request, moves to a point and fires
 * one projectile. After InitParams supplies the parent, prefab and skill identifiers, Start builds
 * an FSM that plays Form once and then defaults to Follow. QueueAttack stores a move point and a
 * target, either a fixed point or a transform, and queues the Attack state. AttackState walks to
 * the point, spawns the projectile half a unit toward the target, waits for its animation, then
 * releases it as an IceBall; if the parent entity or transform is gone, Update forces the Dead
 * state.
 */
using System;
using UnityEngine;
using Chaos;
using Chaos.AnimatorExtensions;

public class ProjectileFamiliar : Entity
{
    [HideInInspector]
    public Entity parentEntity;
    [HideInInspector]
    public Transform parentTransform;
    [HideInInspector]
    public GameObject projectilePrefab;
    [HideInInspector]
    public string projSkillCategory;
    [HideInInspector]
    public string projSkillID;

    internal Vector2 attackPositionVector;
    internal Vector2 attackTargetVector;
    internal Transform attackTargetTrans;

    /// <summary>
    /// The familiar only moves toward its parent once it is more than 2 units away.
    /// </summary>
    internal float followRadius = 2;

    /// <summary>
    /// Must be called before Start, which reads parentEntity to name the hurt box.
    /// </summary>
    public void InitParams(Entity ent, Transform trans, GameObject projPrefab, string skillCat, string skillID)
    {
        parentEntity = ent;
        parentTransform = trans;
        projectilePrefab = projPrefab;
        projSkillCategory = skillCat;
        projSkillID = skillID;
    }


    #region Functions

    public override void Start()
    {
        base.Start();
        InitFSM();
        attackPositionVector = Vector2.zero;
        attackTargetVector = Vector2.zero;
        // The hurt box is named for the parent's side: "EnemyHurtBox" for an Enemy parent,
        // otherwise "AllyHurtBox".
        hurtBoxTransform.name = parentEntity is Enemy ? "EnemyHurtBox" : "AllyHurtBox";
    }


    private void InitFSM()
    {
        fsm = new FSM();

        fsm.defaultStateName = "Follow";
        fsm.AddState(new FormState("Form", fsm, this));
        fsm.AddState(new FollowState("Follow", fsm, this));
        fsm.AddState(new AttackState("Attack", fsm, this));
        fsm.AddState(new DeadState("Dead", fsm, this));

        // Starts in Form rather than the default Follow state; Form hands over to Follow when its
        // animation ends.
        fsm.ChangeState("Form", false);
    }


    public override void Update()
    {
        // Unity's == treats destroyed objects as null, so losing the parent also forces Dead;
        // base.Update is skipped on that frame.
        if (parentTransform == null || parentEntity == null)
        {
            fsm.ChangeState("Dead", false);
            return;
        }

        base.Update();
    }

    /// <summary>
    /// Ignored once dead; a later call overwrites the stored points and target before the queued
    /// change.
    /// </summary>
    public void QueueAttack(Vector2 moveLocation, Vector2 shootLocation, Transform shootTransform = null)
    {
        if (fsm.currentStateName == "Dead")
            return;

        attackPositionVector = moveLocation;
        attackTargetVector = shootLocation;
        attackTargetTrans = shootTransform;
        fsm.QueueChangeState("Attack", false);
    }
    #endregion // Functions


    #region States
    public class FormState : State<ProjectileFamiliar>
    {
        private ParticleSystem partSys;


        public FormState(string stateName, FSM parentFSM, ProjectileFamiliar parentEntity) : base(stateName, parentFSM, parentEntity) { }


        public override void OnEnter()
        {
            parent.anim.Play("Form");
            // Needs a child named "ParticleEmitter" with a ParticleSystem.
            partSys = parent.transform.Find("ParticleEmitter").GetComponent<ParticleSystem>();
        }


        public override void Update()
        {
            // After one full play of the clip, emission is turned off and the familiar switches to
            // Follow.
            if (parent.anim.AnimPlayed(1))
            {
                partSys.enableEmission = false;
                fsm.ChangeState(fsm.defaultStateName, false);
            }
        }
    }

    public class FollowState : State<ProjectileFamiliar>
    {
        private bool following;

        public FollowState(string stateName, FSM parentFSM, ProjectileFamiliar parentEntity) : base(stateName, parentFSM, parentEntity) { }


        public override void OnEnter()
        {
            parent.anim.Play("Idle");
            parent.FaceTarget(parent.parentTransform.position);
        }


        public override void Update()
        {
            // Beyond followRadius it chases the parent's transform; back inside, it ends movement
            // every frame once it has followed at least once.
            if (Vector2.Distance(parent.parentTransform.position, parent.transform.position) > parent.followRadius)
            {
                following = true;
                parent.movement.MoveToTarget(parent.parentTransform, 0, 0);
            }
            else if (following)
                parent.movement.EndMovement();
        }
    }

    public class AttackState : State<ProjectileFamiliar>
    {
        private bool inPosition;
        private bool projectileSpawned;
        private Projectile currentProjectile;
        private Vector3 targetPosition;
        private Vector3 targetVector;

        public AttackState(string stateName, FSM parentFSM, ProjectileFamiliar parentEntity) : base(stateName, parentFSM, parentEntity) { }


        public override void OnEnter()
        {
            inPosition = false;
            projectileSpawned = false;

            parent.anim.Play("Attack");
            // A target transform takes priority over the stored vector; the position is read again
            // when firing, since the transform may have moved.
            targetPosition = parent.attackTargetTrans == null ? (Vector3)parent.attackTargetVector : parent.attackTargetTrans.position;
            parent.FaceTarget(targetPosition);
        }


        public override void Update()
        {
            if (!inPosition)
            {
                // MoveToTarget's result marks arrival; from then on movement is ended each frame
                // while FireProjectile runs.
                inPosition = parent.movement.MoveToTarget(parent.attackPositionVector, 0f, 0f, false, true);
            }
            else
            {
                parent.movement.EndMovement();

                if (FireProjectile())
                    fsm.ChangeState(fsm.defaultStateName, false);
            }
        }


        public override void OnExit()
        {
            // A projectile spawned but not yet released, e.g. when the attack is cut short, is
            // broken with a particle burst instead of being left behind.
            if(currentProjectile != null)
            {
                // Create Particle
                PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(10, currentProjectile.transform.position);

                currentProjectile.anim.Play("Break");
                currentProjectile = null;
            }
            
            parent.attackTargetTrans = null;
        }


        /// <summary>
        /// Works in two stages: the first call spawns the projectile and returns false, later calls
        /// wait for its animation and then release it. A null projectile with projectileSpawned set
        /// means it was already released, so it reports done.
        /// </summary>
        public virtual bool FireProjectile()
        {
            if (currentProjectile == null)
            {
                if (projectileSpawned)
                    return true;

                targetPosition = parent.attackTargetTrans == null ? (Vector3)parent.attackTargetVector : parent.attackTargetTrans.position;

                // Spawns half a unit from the hurt box toward the target, e.g. a target 3 right
                // and 4 up gives direction (0.6, 0.8) and an offset of (0.3, 0.4).
                currentProjectile = UnityEngine.Object.Instantiate(parent.projectilePrefab, (targetPosition - parent.hurtBoxTransform.position).normalized * 0.5f + parent.hurtBoxTransform.position, Quaternion.identity).GetComponent<Projectile>();
                currentProjectile.attackBox.SetAttackInfo(parent.projSkillCategory, parent.projSkillID, 1, false);

                projectileSpawned = true;
                parent.FaceTarget(targetPosition);
                return false;
            }
            else if(currentProjectile.anim.AnimPlayed(1))
            {
                // The prefab must be an IceBall for this cast to give a usable object.
                IceBall curBall = currentProjectile as IceBall;
                // The launch direction is measured from the projectile's own position, not from
                // the familiar's.
                targetVector = (targetPosition - currentProjectile.transform.position).normalized;
                curBall.ReleaseIceBall(targetVector);

                currentProjectile = null;
                fsm.ChangeState(fsm.currentStateName, false);
                return true;
            }
            return false;
        }
    }

    #endregion // States
}
