/*
 * Sets up the Ghoul enemy: its cached aura emitter, a state machine with a difficulty-scaled rush,
 * its attack audio, and a per-frame aura rotation that mirrors with the facing.
 */
using UnityEngine;

/// <summary>
/// Ghouls are a neutral melee Enemy type with an aura emitter.
/// They rush towards their targets, faster at higher difficulty.
/// Inherits from simple Enemy Type.
/// </summary>
public class Ghoul : Enemy
{
    /// <summary>
    /// Declared with new, so it hides any inherited auraTrans. Ghoul's own code uses this field,
    /// which is found under EnemySprite/AuraEmitter.
    /// </summary>
    new private Transform auraTrans;

    public override void InitComponents()
    {
        base.InitComponents();

        this.auraTrans = this.transform.Find("EnemySprite/AuraEmitter");
    }

    public override void InitFSM()
    {
        this.fsm = new FSM();
        this.fsm.defaultStateName = "Idle";

        this.attackSkillID = "NeutralGhoulAttack";

        this.fsm.AddState(new Enemy.IdleState("Idle", this.fsm, this) { multiAnimIdle = true });
        this.fsm.AddState(new Enemy.GoBackState("GoBack", this.fsm, this));
        this.fsm.AddState(new Enemy.ChaseState("Chase", this.fsm, this));

        this.fsm.AddState(new Enemy.SurroundState("Surround", this.fsm, this));
        this.fsm.AddState(new Enemy.AttackState("Attack", this.fsm, this));
        this.fsm.AddState(new Enemy.EnemyDeadState("Dead", this.fsm, this));
        this.fsm.AddState(new Enemy.EnemyHurtState("Hurt", this.fsm, this));
        this.fsm.AddState(new Enemy.EnemyFallState("Fall", this.fsm, this));
        this.fsm.AddState(new Enemy.EnemyFrozenState("Frozen", this.fsm, this));
        // The rush speed increase is 0.5 plus DifficultyValue, read once when the state is built:
        // a DifficultyValue of 0.25 gives 0.75. Its range runs from 3 to alertRadius, its cooldown
        // is 5, and line of sight is not required.
        this.fsm.AddState(new Enemy.RushState("Rush", this.fsm, this, 1, 1, 3, this.alertRadius, 5) { rushSpeedIncrease = 0.5f + DifficultyValue, maxRushTime = 1.25f, requireLineOfSight = false});

        this.fsm.ChangeState(this.fsm.defaultStateName);
    }

    public override void InitAudio()
    {
        base.InitAudio();

        this.attackAnimAudioPlayTime = 0.25f;
        this.attackAudioID = "GhoulAttack";

        // The pitch bounds of 1.2 to 1.3 sit above the Knight's 0.85 to 0.95.
        this.minPitch = 1.2f;
        this.maxPitch = 1.3f;
    }

    public override void Update()
    {
        base.Update();

        // Recomputed every frame after base.Update. The aura tilts along (-0.5, 1, 0) when facing
        // right and along (0.5, 1, 0) otherwise.
        this.auraTrans.localEulerAngles = Globals.GetRotationVector(new Vector3((this.isFacingRight == true ? -0.5f : 0.5f), 1, 0));
    }
}
