/*
 * An orb enemy whose state machine either circles a summoner or hunts alone, and whose attack
 * state winds up and then dashes along one fixed aim. QueueAttackState leaves an aim and a windup
 * flag on the orb; OrbChargeState.OnEnter reads and clears them when the queued change happens.
 * The charge state adds speed and duration mods to the movement stats only once the dash starts,
 * and takes them off on exit. After a charge, HandleExitTransitions sends a summoned orb back to
 * Idle, which rebuilds its orbit from where the charge left it.
 */
using UnityEngine;

/// <summary>
/// A floating orb that charges straight through its target. Summoned orbs circle their summoner
/// and only charge when it tells them to (QueueAttackState); an orb on its own hunts like any
/// enemy and charges when in range.
/// </summary>
public class OrbChargeFamiliar : Enemy
{
    /// <summary>
    /// Copied into movement.orbitRadius each time Idle is entered while the orb follows its
    /// summoner.
    /// </summary>
    public float orbitRadius = 3f;
    public float chargeSpeed = 24f;
    /// <summary>
    /// Used twice when the dash starts: as the duration stat mod and as the starting dashTimer.
    /// </summary>
    public float chargeDuration = 0.4f;

    /// <summary>
    /// Consumed once by OrbChargeState.OnEnter; null there means aim at the closest target instead.
    /// </summary>
    private Vector2? queuedAttackVector;
    private bool queuedSkipWindup;

    public bool FollowsSummoner
    {
        get { return summoned && parentSummoner != null; }
    }

    public override void InitFSM()
    {
        fsm = new FSM();
        fsm.defaultStateName = "Idle";
        attackSkillID = "OrbChargeFamiliarAttack";
        fsm.AddState(new OrbIdleState("Idle", fsm, this));
        fsm.AddState(new GoBackState("GoBack", fsm, this));
        fsm.AddState(new ChaseState("Chase", fsm, this));
        fsm.AddState(new OrbChargeState("Attack", fsm, this));
        fsm.AddState(new EnemyHurtState("Hurt", fsm, this));
        fsm.AddState(new EnemyDeadState("Dead", fsm, this));
        fsm.AddState(new EnemyFallState("Fall", fsm, this));
        fsm.AddState(new EnemyFrozenState("Frozen", fsm, this));
        fsm.ChangeState(fsm.defaultStateName, false);
    }

    /// <summary>
    /// Charges on the next frame: along givenVector, or at the current target when it is null.
    /// With skipWindup the charge starts without the warning pause.
    /// </summary>
    public void QueueAttackState(Vector2? givenVector, bool skipWindup)
    {
        // A dead or falling orb ignores the request, and any earlier queued aim stays as it was.
        if (fsm.currentStateName == "Dead" || fsm.currentStateName == "Fall")
        {
            return;
        }
        queuedAttackVector = givenVector;
        queuedSkipWindup = skipWindup;
        fsm.QueueChangeState("Attack", true);
    }

    /// <summary>
    /// A summoned orb goes back to circling its summoner instead of picking its own fights.
    /// </summary>
    public override void HandleExitTransitions(bool setAlert = false)
    {
        if (FollowsSummoner)
        {
            // Idle's OnEnter then restarts the orbit around the summoner.
            fsm.ChangeState(fsm.defaultStateName);
            return;
        }
        base.HandleExitTransitions(setAlert);
    }

    public class OrbIdleState : IdleState
    {
        public new OrbChargeFamiliar parent;

        public OrbIdleState(string newName, FSM newFSM, OrbChargeFamiliar newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
        }

        public override void OnEnter()
        {
            base.OnEnter();
            if (parent.FollowsSummoner)
            {
                // The Vector3 difference drops its z when stored as a Vector2. An orb exactly on
                // its summoner has a zero offset, which would give no direction, so Vector2.up is
                // used.
                Vector2 offset = parent.transform.position - parent.parentSummoner.transform.position;
                parent.movement.orbit = true;
                parent.movement.orbitRadius = parent.orbitRadius;
                parent.movement.InitOrbitAngle(offset == Vector2.zero ? Vector2.up : offset.normalized);
            }
        }

        public override void Update()
        {
            // While following, the orb skips the base idle logic and waits for its summoner's
            // order.
            if (!parent.FollowsSummoner)
            {
                base.Update();
            }
        }

        public override void FixedUpdate()
        {
            if (parent.FollowsSummoner)
            {
                // Re-aimed every physics step at the summoner's current position, so the orbit
                // moves with it.
                parent.movement.OrbitTarget(parent.parentSummoner.transform.position);
            }
        }

        public override void OnExit()
        {
            // Stops the orbit so the next state starts from rest.
            parent.movement.EndMovement();
        }
    }

    /// <summary>
    /// Flares for a moment, then dashes along the aim with its attack live.
    /// </summary>
    public class OrbChargeState : State<Enemy>
    {
        public new OrbChargeFamiliar parent;
        private Vector2 chargeVector;
        /// <summary>
        /// Stays -1 when the windup is skipped.
        /// </summary>
        private int windupStopwatchID = -1;
        private bool charging;
        private bool chargeComplete;
        private NumVarStatMod dashSpeedMod;
        private NumVarStatMod dashDurationMod;

        public OrbChargeState(string newName, FSM newFSM, OrbChargeFamiliar newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
            // Built once; StartCharge copies chargeSpeed and chargeDuration into them on every
            // charge, so later edits to those fields still apply.
            dashSpeedMod = new NumVarStatMod(newName + "Speed", parent.chargeSpeed, 10, VarStatModType.OverrideWithMods);
            dashDurationMod = new NumVarStatMod(newName + "Duration", parent.chargeDuration, 10, VarStatModType.OverrideWithMods);
        }

        public override void OnEnter()
        {
            charging = false;
            chargeComplete = false;
            parent.movement.EndMovement();

            // The aim comes from the queued vector, else from the orb's hurt box to the closest
            // target's hurt box, else it is zero. Only the target direction is normalized; a
            // queued vector is used as given.
            if (parent.queuedAttackVector.HasValue)
            {
                chargeVector = parent.queuedAttackVector.Value;
            }
            else if (parent.UpdateTargetInfo() != null)
            {
                chargeVector = ((Vector2)(parent.closestTargetInfo.hurtBoxPosition - parent.hurtBoxTransform.position)).normalized;
            }
            else
            {
                chargeVector = Vector2.zero;
            }
            // Read, then cleared, so a later charge the orb starts on its own can't reuse a stale
            // aim.
            bool skipWindup = parent.queuedSkipWindup;
            parent.queuedAttackVector = null;
            parent.queuedSkipWindup = false;

            // With no aim, the next Update leaves the state without dashing.
            if (chargeVector == Vector2.zero)
            {
                chargeComplete = true;
                return;
            }

            parent.FaceTarget((Vector2)parent.transform.position + chargeVector, parent.animFacingDirections, false);
            // The windup after this lasts Mathf.Lerp(0.5, 0.35, DifficultyValue) seconds: 0.425 s
            // at a difficulty of 0.5.
            parent.anim.Play("Charge", -1, 0f);
            // Windup and hold shorten with difficulty, as the skill states' do.
            windupStopwatchID = skipWindup ? -1 : ChaosStopwatch.Begin(Mathf.Lerp(0.5f, 0.35f, parent.DifficultyValue));
        }

        public override void Update()
        {
            if (chargeComplete)
            {
                parent.HandleExitTransitions();
                return;
            }
            // The charging check makes StartCharge run once per entry.
            if (!charging && ChaosStopwatch.Check(windupStopwatchID))
            {
                StartCharge();
            }
        }

        public override void FixedUpdate()
        {
            // Once DashToTarget returns true the dash is over, and the next Update calls
            // HandleExitTransitions.
            if (charging && parent.movement.DashToTarget(null, false, false, true))
            {
                charging = false;
                chargeComplete = true;
            }
        }

        public override void OnExit()
        {
            // Runs on every exit, whether or not the dash began (for example when the orb is hurt
            // mid-windup), so the stat mods come off and floor contact returns.
            ChaosStopwatch.Stop(windupStopwatchID);
            parent.movement.dashSpeedStat.RemoveMod(dashSpeedMod);
            parent.movement.dashDurationStat.RemoveMod(dashDurationMod);
            parent.movement.EndMovement();
            parent.ToggleFloorContact(true);
        }

        private void StartCharge()
        {
            charging = true;
            // Jumps to the middle of the Charge animation for the dash itself.
            parent.anim.Play("Charge", -1, 0.5f);
            parent.movement.dashVector = chargeVector;
            dashSpeedMod.modValue = parent.chargeSpeed;
            dashDurationMod.modValue = parent.chargeDuration;
            parent.movement.dashSpeedStat.AddMod(dashSpeedMod);
            parent.movement.dashDurationStat.AddMod(dashDurationMod);
            parent.movement.dashTimer = parent.chargeDuration;
            // Passes through other units' floor contacts while charging.
            parent.ToggleFloorContact(false);
            // Only an orb that isn't summoned and has an attack skill ID sets its attack info
            // here.
            if (parent.attack != null && !parent.summoned && parent.attackSkillID != string.Empty)
            {
                parent.attack.SetAttackInfo(parent.skillCategory, parent.attackSkillID, 1);
            }
            SoundManager.PlayAudioWithDistance("StandardDash", parent.transform.position, null, 24f, -1f, SoundManager.StandardPitchRange, false);
        }
    }
}
