/*
 * Configures the Knight enemy's state machine, including two dash skills whose minimum ranges
 * scale with attackRadius, and its attack audio timing and pitch.
 */
using UnityEngine;

/// <summary>
/// Knights are melee enemyType they will move close to the player and attack them with their swords.
/// Basic enemyType.
/// </summary>
public class Knight : Enemy
{
    public override void InitFSM()
    {
        this.fsm = new FSM();
        this.fsm.defaultStateName = "Idle";

        this.attackSkillID = "NeutralKnightAttack";

        this.fsm.AddState(new Enemy.IdleState("Idle", this.fsm, this) { multiAnimIdle = true });
        this.fsm.AddState(new Enemy.GoBackState("GoBack", this.fsm, this));
        this.fsm.AddState(new Enemy.ChaseState("Chase", this.fsm, this));

        this.fsm.AddState(new Enemy.SurroundState("Surround", this.fsm, this));
        this.fsm.AddState(new Enemy.AttackState("Attack", this.fsm, this));
        this.fsm.AddState(new Enemy.EnemyDeadState("Dead", this.fsm, this));
        this.fsm.AddState(new Enemy.EnemyHurtState("Hurt", this.fsm, this));
        this.fsm.AddState(new Enemy.EnemyFallState("Fall", this.fsm, this));
        this.fsm.AddState(new Enemy.EnemyFrozenState("Frozen", this.fsm, this));
        // Straight dash: requirement 1, priority 10, range attackRadius to 10, cooldown 3, speed
        // 24, dash range 6.5. The diagonal dash below takes twice attackRadius as its newMin, so
        // with an attackRadius of 2 that is 4 against 2 here.
        this.fsm.AddState(new Enemy.DashState("Dash", this.fsm, this, 1, 10, attackRadius, 10, 3) { dashOverPits = true, castingAnimName = "Dash", dashSpeed = 24, dashRange = 6.5f });
        this.fsm.AddState(new Enemy.DiagonalDashState("DiagonalDash", this.fsm, this, 2, 5, attackRadius * 2, 10, 4) { castingAnimName = "Dash", dashSpeed = 30 });

        this.fsm.ChangeState(this.fsm.defaultStateName);
    }

    public override void InitAudio()
    {
        base.InitAudio();

        // The attack audio time is 0.4 and the pitch lies between 0.85 and 0.95; the Lancer uses
        // the same sound at 0.55.
        this.attackAnimAudioPlayTime = 0.4f;
        this.attackAudioID = "KnightAttack";

        this.minPitch = 0.85f;
        this.maxPitch = 0.95f;
    }
}
