/*
 * A melee statue enemy with a multi-animation idle, chase, go-back, fall, frozen and dead states,
 * and an attack state that roars when it starts. A dust emitter is created beside it, and
 * EmitFootstepDust moves it ahead of the statue in proportion to velocity before emitting.
 */
using UnityEngine;

public class MovingStatue : Enemy
{
    internal DustEmitter dustEmitter;

    public override void InitFSM()
    {
        fsm = new FSM();
        fsm.defaultStateName = "Idle";
        // The attack skill ID is set before the states are added.
        attackSkillID = "NeutralGolemAttack";
        fsm.AddState(new IdleState("Idle", fsm, this){multiAnimIdle = true});
        fsm.AddState(new GoBackState("GoBack", fsm, this));
        fsm.AddState(new ChaseState("Chase", fsm, this));
        fsm.AddState(new EnemyDeadState("Dead", fsm, this));
        fsm.AddState(new EnemyFrozenState("Frozen", fsm, this));
        fsm.AddState(new EnemyFallState("Fall", fsm, this));
        fsm.AddState(new MovingStatueAttackState("Attack", fsm, this));
        fsm.ChangeState(fsm.defaultStateName, false);
    }

    public override void InitComponents()
    {
        base.InitComponents();

        // Created under the statue's parent transform rather than under the statue itself, then
        // given the statue's transform.
        dustEmitter = Globals.ChaosInst<DustEmitter>(DustEmitter.Prefab, transform.parent, transform.position);
        dustEmitter.Initialize(transform);
    }

    public override void InitAudio()
    {
        attackAnimAudioPlayTime = 0.5f;
        attackAudioID = "StandardHeavySwing";
        minPitch = 0.8f;
        maxPitch = 1f;
        // base.InitAudio is not called, so only the values set here apply.
        deadAudioIDs = new string[] { "MovingStatueDead" };
    }

    public void EmitFootstepDust()
    {
        // The offset ahead is 0.3 times the x velocity and 0.1 times the y velocity. Example: a
        // velocity of (2, 0) puts the dust 0.6 ahead.
        dustEmitter.transform.position = new Vector3(transform.position.x + (0.3f * rigidbody2D.velocity.x), transform.position.y + (0.1f * rigidbody2D.velocity.y), transform.position.z);
        dustEmitter.EmitCircle(20, 0.3f);
    }

    public class MovingStatueAttackState : AttackState
    {
        public MovingStatueAttackState(string newName, FSM newFSM, Enemy newEnt) : base(newName, newFSM, newEnt) { }
        public override void OnEnter()
        {
            base.OnEnter();
            SoundManager.PlayAudioWithDistance("MovingStatueRoar", parent.transform.position);
        }
    }
}
