using UnityEngine;

/// <summary>
/// Rogues close in with quick dagger slashes, lunge at targets a few steps away and slip into
/// stealth to reposition. Basic enemy type; the elemental rogues add their own tricks.
/// </summary>
public class Rogue : Enemy
{
    public override void InitFSM()
    {
        fsm = new FSM();
        fsm.defaultStateName = "Idle";
        attackSkillID = "NeutralRogueAttack";
        fsm.AddState(new IdleState("Idle", fsm, this));
        fsm.AddState(new GoBackState("GoBack", fsm, this));
        fsm.AddState(new ChaseState("Chase", fsm, this));
        fsm.AddState(new SurroundState("Surround", fsm, this));
        fsm.AddState(new AttackStateRotational("Attack", fsm, this));
        fsm.AddState(new EnemyHurtState("Hurt", fsm, this));
        fsm.AddState(new EnemyDeadState("Dead", fsm, this));
        fsm.AddState(new EnemyFallState("Fall", fsm, this));
        fsm.AddState(new EnemyFrozenState("Frozen", fsm, this));
        // Only used to cross pits, like the other rogues.
        fsm.AddState(new DashState("Dash", fsm, this, 0, 10, 0, 16, 1) { allowReset = true, dashOverPits = true, onlyDashOverPits = true, castingAnimName = "Dash" });
        fsm.AddState(new LungeState("RogueLunge", fsm, this, 0, 5, attackRadius, attackRadius * 3f, 4f) { attackSkillID = this.attackSkillID, attackAnimName = "Attack", rotationalAttackAnim = true, attackAnimActiveTime = 0.25f });
        fsm.AddState(new RogueStealthState("RogueStealth", fsm, this, 1, 6, 0f, 6f, 9f) { castingAnimName = "Crouch" });
        fsm.ChangeState(fsm.defaultStateName, false);
    }

    public override void InitAudio()
    {
        base.InitAudio();
        attackAnimAudioPlayTime = 0.3f;
        attackAudioID = "RogueAttack";
        minPitch = 1.05f;
        maxPitch = 1.15f;
    }

    /// <summary>
    /// Stealth with the rogue's cue, hiding its shadow as well.
    /// </summary>
    public class RogueStealthState : StealthState
    {
        public RogueStealthState(string newName, FSM newFSM, Enemy newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD, bool newAuto = true) : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto)
        {
            parentShadowSprite = parent.shadowSprite;
        }

        public override void OnEnter()
        {
            parent.movement.EndMovement();
            base.OnEnter();
            SoundManager.PlayAudioWithDistance("RogueStealth", parent.transform.position, null, 24f, -1f, SoundManager.StandardPitchRange, false);
        }
    }
}
