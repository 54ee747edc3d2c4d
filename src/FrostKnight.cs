/*
 * Gives the knight the water element and a state machine of shared knight states plus two of its
 * own. The lance state makes the windup half again as long and keeps restarting the cast animation
 * after the base windup update. The barrier state forms an IceBarrier on the knight over a doubled
 * windup. It then turns on hurt and knockback immunity and starts a coroutine on the knight. That
 * coroutine breaks the barrier when its timer ends, when the barrier is gone, or when the knight's
 * state turns Dead.
 */
using UnityEngine;

/// <summary>
/// FrostKnights hurl ice lances, encase themselves in an ice barrier that shrugs off hits, and
/// close distance with diagonal dashes.
/// </summary>
public class FrostKnight : Knight
{
    public override void Awake()
    {
        element = ElementType.Water;
        base.Awake();
    }

    /// <summary>
    /// Forms a lance in hand, aims it over the windup, then throws it.
    /// </summary>
    public class FrostKnightIceLanceState : IceLanceState
    {
        public FrostKnightIceLanceState(string newName, FSM newFSM, Enemy newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD, bool newAuto = true) : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto)
        {
            castingAnimName = "Forehand";
            throwFollowAnimName = "Forehand";
        }

        public override void OnEnter()
        {
            base.OnEnter();
            parent.anim.Play(castingAnimName, -1, 0f);
            // Half again as long as the standard windup.
            windupStopwatchID = ChaosStopwatch.Begin(StdWindupTime * 1.5f);
            SoundManager.PlayAudioWithDistance("IceFormQuick", parent.transform.position);
        }

        public override void WindupUpdate()
        {
            base.WindupUpdate();
            // Restarting at time 0 every frame holds the forehand pose until the throw.
            parent.anim.Play(castingAnimName, -1, 0f);
        }
    }

    /// <summary>
    /// Encases the knight in ice: while the barrier stands, hits neither stagger nor push it.
    /// </summary>
    public class FrostKnightIceBarrierState : SkillState
    {
        private IceBarrier currentIB;
        private int barrierStopwatchID = -1;
        private BoolVarStatMod barrierMod;
        public float barrierDuration = 4f;

        public FrostKnightIceBarrierState(string newName, FSM newFSM, Enemy newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD, bool newAuto = true) : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto)
        {
            requireLineOfSight = false;
            // One mod, keyed by the state name, is passed to both stats in SetBarrierStatus, so a
            // single true or false call switches both immunities together.
            barrierMod = new BoolVarStatMod(newName, true, 10);
        }

        public override bool IsReady()
        {
            // Blocks a new cast while the last barrier is still held in currentIB.
            return base.IsReady() && currentIB == null;
        }

        public override void OnEnter()
        {
            base.OnEnter();
            parent.movement.EndMovement();
            parent.anim.Play("ChargeAlt", -1, 0);
            // Twice the standard windup; the barrier gets this same value as its formTime below.
            windupTime = StdWindupTime * 2f;
            currentIB = ChaosInst<IceBarrier>(IceBarrier.Prefab, (Vector2)parent.transform.position);
            currentIB.followTrans = parent.transform;
            currentIB.formTime = windupTime;
            windupStopwatchID = ChaosStopwatch.Begin(windupTime);
            SoundManager.PlayAudioWithDistance("IceForm", parent.transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
        }

        public override void WindupUpdate()
        {
            parent.anim.Play("ChargeAlt", -1, 0);
        }

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();
            DeactivatePowerUpEffect();
            parent.anim.Play("ChargeAlt", -1, 0.5f);
            SetBarrierStatus(true);
            barrierStopwatchID = ChaosStopwatch.Begin(barrierDuration);
            // Started on the knight. It polls each frame until currentIB is null, barrierDuration
            // (4 seconds by default) has passed, or the knight's state name contains Dead.
            parent.StartCoroutine(HoldBarrier());
        }

        public override void OnExit()
        {
            base.OnExit();
            // A barrier still forming when the state is cut short breaks at once.
            if (!WindupCheck)
            {
                BreakBarrier();
            }
        }

        private System.Collections.IEnumerator HoldBarrier()
        {
            while (currentIB != null && !ChaosStopwatch.Check(barrierStopwatchID) && !parent.fsm.currentStateName.Contains("Dead"))
            {
                yield return null;
            }
            BreakBarrier();
        }

        private void BreakBarrier()
        {
            // Clears the stat mods even when no barrier is left. A second call, such as the
            // coroutine's after OnExit broke the barrier, only repeats that.
            SetBarrierStatus(false);
            if (currentIB != null)
            {
                currentIB.DestroyBarrier();
                // The barrier object is removed half a second after DestroyBarrier is called.
                Object.Destroy(currentIB.gameObject, 0.5f);
                currentIB = null;
            }
        }

        private void SetBarrierStatus(bool status)
        {
            parent.health.ignoreHurtVarStat.Modify(barrierMod, status);
            parent.health.ignoreKnockbackVarStat.Modify(barrierMod, status);
        }
    }

    public override void InitFSM()
    {
        fsm = new FSM();
        fsm.defaultStateName = "Idle";
        attackSkillID = "FrostKnightAttack";
        fsm.AddState(new IdleState("Idle", fsm, this) { multiAnimIdle = true });
        fsm.AddState(new GoBackState("GoBack", fsm, this));
        fsm.AddState(new ChaseState("Chase", fsm, this));
        fsm.AddState(new SurroundState("Surround", fsm, this));
        fsm.AddState(new AttackState("Attack", fsm, this));
        fsm.AddState(new EnemyHurtState("Hurt", fsm, this));
        fsm.AddState(new EnemyDeadState("Dead", fsm, this));
        fsm.AddState(new EnemyFallState("Fall", fsm, this));
        fsm.AddState(new EnemyFrozenState("Frozen", fsm, this));
        fsm.AddState(new DashState("Dash", fsm, this, 0, 10, 0f, 16f, 1f, true) { allowReset = true, dashOverPits = true, onlyDashOverPits = true, castingAnimName = "Dash" });
        // The lance follows the left hand, or the hurt box when the knight has none.
        fsm.AddState(new FrostKnightIceLanceState("FrostKnightIceLance", fsm, this, 0, 5, 2f, 10f, 7f) { followTrans = leftHandTrans != null ? leftHandTrans : hurtBoxTransform });
        fsm.AddState(new FrostKnightIceBarrierState("FrostKnightIceBarrier", fsm, this, 1, 7, 0f, 4f, 10f));
        fsm.AddState(new DiagonalDashState("DiagonalDash", fsm, this, 2, 6, attackRadius * 2, 10, 4) { castingAnimName = "Dash", dashSpeed = 30 });
        fsm.ChangeState(fsm.defaultStateName, false);
    }
}
