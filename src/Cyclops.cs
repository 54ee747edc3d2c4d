/*
 * A Cyclops enemy with a laser skill. InitFSM registers the common movement and damage states plus
 * a "Laser" skill state, and Start creates one Laser object per Cyclops, which that skill state
 * reuses on every cast. While in the Laser state, the laser is pinned 2 units above the body each
 * frame and the Cyclops turns toward the target. It falls back to the default state once the
 * target is gone or the laser's own state machine reports "Inactive". Leaving the state
 * deactivates the laser.
 */
using Chaos;
using UnityEngine;

public class Cyclops : Enemy
{
    Laser laser;

    public override void InitFSM()
    {
        fsm = new FSM();
        fsm.defaultStateName = "Idle";
        fsm.AddState(new IdleState("Idle", fsm, this) { multiAnimIdle = true });
        fsm.AddState(new GoBackState("GoBack", fsm, this));
        fsm.AddState(new ChaseState("Chase", fsm, this));
        fsm.AddState(new EnemyDeadState("Dead", fsm, this));
        fsm.AddState(new EnemyHurtState("Hurt", fsm, this));
        fsm.AddState(new EnemyFallState("Fall", fsm, this));
        fsm.AddState(new EnemyFrozenState("Frozen", fsm, this));
        fsm.ChangeState(fsm.defaultStateName, false);


        //skills
        fsm.AddState(new CyclopsAttackState("Laser", fsm, this, 0, 0, 0f, 7f, 8f, true));
    }

    public override void Start()
    {
        base.Start();

        // Creates the single Laser this Cyclops owns; CyclopsAttackState dereferences parent.laser
        // in OnEnter, Update and OnExit, so it has to exist before that state is first entered.
        InitLaser();
    }

    public void InitLaser()
    {
        laser = UnityEngine.Object.Instantiate(Laser.Prefab).GetComponent<Laser>();
        laser.skillCategory = skillCategory;
        laser.skillID = "NeutralCyclopsLaser";
        laser.transform.position = transform.position + new Vector3(0f, 2f, 0f);
        laser.shootTime = 4f;
        laser.turnSpeed = 40f;
        laser.chargeTime = 0.75f;
    }


    public class CyclopsAttackState : SkillState
    {
        Cyclops parent;
        BoxCollider2D laserCollider;
        TargetLine targetLine;
        Transform targetTrans;
        float maxLaserSize = 30f;
        public CyclopsAttackState(string stateName, FSM parentFSM, Cyclops parentEntity, int reqDiffLvl, int priority, float minActiveRadius, float maxActiveRadius, float cooldown, bool aiUseable = true) : base(stateName, parentFSM, parentEntity, reqDiffLvl, priority, minActiveRadius, maxActiveRadius, cooldown, aiUseable)
        {
            parent = parentEntity;
        }

        public override void OnEnter()
        {
            base.OnEnter();
            parent.movement.EndMovement();
            parent.anim.Play("IdleDown");
            targetTrans = parent.closestTargetInfo.hurtBoxTransform;
            parent.laser.Activate(targetTrans);
        }

        public override void Update()
        {
            parent.laser.transform.position = parent.transform.position + new Vector3(0f, 2f, 0f);

            // Leaves the skill once the target's hurt box is gone or the laser's own state machine
            // is back in "Inactive"; the state change runs OnExit, which deactivates the laser.
            if (targetTrans == null || parent.laser.fsm.currentStateName == "Inactive")
            {

                fsm.ChangeState(fsm.defaultStateName);
            } else
            {
                parent.FaceTarget(targetTrans.position, 4, false);
            }
        }

        public override void OnExit()
        {
            base.OnExit();
            parent.laser.Deactivate();
        }
    }
}
