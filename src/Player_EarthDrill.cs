/*
 * Drives an earth-drill dash. On entry, ResetVars builds the drill; ExecuteSkill then disables
 * floor and fall-prevention collisions, launches the player along drillVector and activates the
 * drill with a duration stopwatch. ConcludeSkill is polled next. After a quarter of the duration
 * it allows a dash cancel and restores fall prevention, and it scales knockback by the remaining
 * speed. It queues a short exit once the hit interval ends after a hit, or once the duration
 * lapses without one. When empowered, the first drill is a quick one that chains into a second,
 * full drill.
 */
using UnityEngine;

public partial class Player
{
    public class UseEarthDrill : SkillState
    {
        // CLASS VARIABLES
        public static string staticID = "UseEarthDrill";

        private EarthDrill currentED;
        private float velocityMagnitude = 55f;
        private float initMoveMagnitude, initKbMultiplier;
        private Vector2 drillVector;
        private bool preventFallReenabled, targetHit, skillComplete;
        private float durationDelay = 0.5f;
        private int durationStopwatchID;
        private bool exitQueued;
        private bool useSecondary;
        private ChaosQuickStopwatch exitStopwatch = new ChaosQuickStopwatch(0.125f);

        // PROPERTIES
        public override string OnEnterAnimStr
        {
            get
            {
                return useSecondary ? parent.BackhandAnimStr : parent.ForehandAnimStr;
            }
        }

        // CONSTRUCTOR
        public UseEarthDrill(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            isMovementSkill = true;
            isMeleeSkill = true;
            hasEmpowered = true;
            SetAnimTimes(0.05f, 0.2f, 0.3f, 0.6f, 1f, 1f);
        }

        // METHODS
        public override void OnEnter()
        {
            ResetVars(IsEmpowered);
        }

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();

            parent.ToggleEnemyFloorCollisions(false);
            parent.TogglePreventFallCollider(false);
            // Speed is 55 * dashDurationStat * 8 along drillVector; with a stat value of 1 that
            // comes to 440.
            parent.rigidbody2D.velocity = drillVector * velocityMagnitude
                * parent.movement.dashDurationStat.CurrentValue * 8f;
            // The reference speed for knockback scaling is the base 55, not the launched speed.
            initMoveMagnitude = velocityMagnitude;

            if (currentED != null)
            {
                currentED.Activate();
                // Quick drills use half the delay: 0.25 instead of 0.5.
                durationStopwatchID = ChaosStopwatch.Begin(durationDelay * (useSecondary ? 0.5f : 1f));
            }
        }

        public override void ConcludeSkill()
        {
            if (!skillComplete && currentED != null)
            {
                // Until a quarter of the duration has passed, the drill cannot be dash-cancelled
                // and fall prevention stays off.
                if (ChaosStopwatch.GetTimePercentage(durationStopwatchID) >= 0.25f)
                {
                    if (CancelToDash(false))
                        return;

                    if (!preventFallReenabled)
                    {
                        preventFallReenabled = true;
                        parent.TogglePreventFallCollider(true);
                    }
                }

                // Knockback follows current speed divided by 55; at a speed of 27.5 it is half of
                // initKbMultiplier.
                if (initMoveMagnitude > 0f)
                    currentED.attack.atkInfo.knockbackMultiplier = initKbMultiplier * (parent.rigidbody2D.velocity.magnitude / initMoveMagnitude);

                if (exitQueued)
                {
                    // In an empowered run, the quick first drill ends by building a fresh full
                    // drill instead of exiting. useSecondary is then false, which stops any
                    // further chaining.
                    if (IsEmpowered && useSecondary)
                    {
                        currentED.Reset();
                        ResetVars(false);
                        return;
                    }

                    // exitStopwatch gives 0.125 of grace before skillComplete lets the next call
                    // exit.
                    if (!exitStopwatch.IsRunning)
                    {
                        skillComplete = true;
                        currentED.Reset();
                    }
                }
                else if (targetHit && !currentED.hitIntervalRunning || (!targetHit && ChaosStopwatch.Check(durationStopwatchID)))
                {
                    // Reached when the interval of a landed hit has finished, or when no hit
                    // landed and the duration stopwatch has expired.
                    exitQueued = true;
                    exitStopwatch.IsRunning = true;
                }

                return;
            }

            // Reached once skillComplete is set, or when no drill exists.
            ExitToSkillOrRunOrIdle();
        }

        public override void OnExit()
        {
            base.OnExit();

            parent.movement.EndMovement();
            parent.ToggleEnemyFloorCollisions(true);
            parent.TogglePreventFallCollider(true);

            // The drill is reset on every exit, including interrupted ones.
            if (currentED != null)
                currentED.Reset();
        }

        private void ResetVars(bool givenStatus)
        {
            // Quick drills multiply the base knockback by odPauseValue.
            initKbMultiplier = skillData.GetValue<float>("knockbackMultiplier") * (givenStatus ? odPauseValue : 1f);
            preventFallReenabled = false;
            targetHit = false;
            skillComplete = false;
            exitQueued = false;
            useSecondary = givenStatus;
            // Because base.OnEnter is called here, the chained second drill re-runs the state's
            // entry logic.
            base.OnEnter();

            // The direction is re-read in every case but one: the second empowered drill with no
            // input held keeps the first drill's direction.
            if (givenStatus || !IsEmpowered || GetInputVector(true, true) != Vector2.zero)
                drillVector = inputVector;

            CreateEarthDrill(givenStatus);
        }

        private void CreateEarthDrill(bool quickDrill)
        {
            currentED = this.ChaosInst<EarthDrill>(EarthDrill.Prefab, (Vector2)parent.attackOriginTrans.position, Globals.GetRotationQuaternion(drillVector));
            currentED.attack.SetAttackInfo(parent.skillCategory, skillID, quickDrill ? 2 : 1, false);
            currentED.attack.knockbackOverwriteVector = drillVector;
            currentED.attack.entityCollisionEventHandlers += OnTargetHit;
            // A quick drill uses level 2 and 4 hits; a full drill uses level 1 and 6 hits. Hit
            // spacing depends only on empowerment.
            currentED.hitCount = quickDrill ? 4 : 6;
            currentED.hitInterval = IsEmpowered ? 0.0625f : 0.1f;
            currentED.followTransform = parent.attackOriginTrans;
            currentED.followOffset = drillVector * odPauseValue;
        }

        private void OnTargetHit(Entity givenEntity)
        {
            // Null entities and destructibles neither slow the dash nor start the interval.
            if (!givenEntity || givenEntity is Destructible)
                return;

            // Each hit on an ignoreGrab target cuts the player's speed to an eighth, which also
            // lowers the speed-scaled knockback.
            if (givenEntity.health.ignoreGrab)
                parent.rigidbody2D.velocity *= 0.125f;

            // Only the first qualifying hit starts the drill's hit interval.
            if (!targetHit && currentED)
            {
                targetHit = true;
                currentED.StartInterval();
            }
        }
    }
}
