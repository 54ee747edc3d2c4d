using UnityEngine;

/// <summary>
/// The party room's piñata: it hangs in place, never fights back, and sprays confetti with every
/// hit until it bursts and drops its loot. Defeats are counted by the "Pinata" achievement.
/// </summary>
public class Pinata : Enemy
{
    public override void Awake()
    {
        base.Awake();
        canMove = false;
        canAlertOthers = false;
    }

    /// <summary>
    /// Whatever ends (a hit, a freeze), the piñata just hangs there again.
    /// </summary>
    public override void HandleExitTransitions(bool setAlert = false)
    {
        fsm.ChangeState(fsm.defaultStateName);
    }

    public override void InitFSM()
    {
        fsm = new FSM();
        fsm.defaultStateName = "Idle";
        fsm.AddState(new PinataIdleState("Idle", fsm, this));
        fsm.AddState(new PinataHurtState("Hurt", fsm, this));
        fsm.AddState(new PinataDeadState("Dead", fsm, this));
        fsm.AddState(new EnemyFrozenState("Frozen", fsm, this));
        fsm.AddState(new EnemyFallState("Fall", fsm, this));
        fsm.ChangeState(fsm.defaultStateName, false);
    }

    public class PinataIdleState : State<Enemy>
    {
        public PinataIdleState(string newName, FSM newFSM, Pinata newEnt) : base(newName, newFSM, newEnt) { }

        public override void OnEnter()
        {
            parent.anim.Play("Idle");
        }
    }

    public class PinataHurtState : EnemyHurtState
    {
        public PinataHurtState(string newName, FSM newFSM, Pinata newEnt) : base(newName, newFSM, newEnt)
        {
            playHurtAnim = false;
        }

        public override void OnEnter()
        {
            base.OnEnter();
            parent.anim.Play("Swing", -1, 0f);
            PoolManager.GetPoolItem<ConfettiEffect>().EmitSingle(15, parent.hurtBoxTransform.position, null, ConfettiEffect.SmallCircleOverride);
        }
    }

    public class PinataDeadState : EnemyDeadState
    {
        public PinataDeadState(string newName, FSM newFSM, Pinata newEnt) : base(newName, newFSM, newEnt) { }

        public override void OnEnter()
        {
            bool firstEntry = !isDead;
            base.OnEnter();
            if (firstEntry)
            {
                PoolManager.GetPoolItem<ConfettiEffect>().EmitSingle(75, parent.hurtBoxTransform.position);
                SoundManager.PlayAudioWithDistance("CeramicBreak", parent.transform.position);
                CameraController.ShakeCamera(0.5f);
                RunData.miscPinataRoomFound = true;
            }
        }
    }
}
