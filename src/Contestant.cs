/// <summary>
/// A rival wizard of the trials. Contestants duel with quick melee strikes, dashing in from range
/// and across pits.
/// </summary>
public class Contestant : Enemy
{
    public override void InitFSM()
    {
        fsm = new FSM();
        fsm.defaultStateName = "Idle";
        attackSkillID = "ContestantAttack";
        fsm.AddState(new IdleState("Idle", fsm, this));
        fsm.AddState(new GoBackState("GoBack", fsm, this));
        fsm.AddState(new ChaseState("Chase", fsm, this));
        fsm.AddState(new SurroundState("Surround", fsm, this));
        fsm.AddState(new AttackState("Attack", fsm, this));
        fsm.AddState(new EnemyHurtState("Hurt", fsm, this));
        fsm.AddState(new EnemyDeadState("Dead", fsm, this));
        fsm.AddState(new EnemyFallState("Fall", fsm, this));
        fsm.AddState(new EnemyFrozenState("Frozen", fsm, this));
        fsm.AddState(new DashState("Dash", fsm, this, 0, 10, attackRadius, 10f, 2f) { dashOverPits = true, castingAnimName = "Dash", dashSpeed = 30f });
        fsm.ChangeState(fsm.defaultStateName, false);
    }
}
