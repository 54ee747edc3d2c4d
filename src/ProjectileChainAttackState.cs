/*
 * A hold skill that fires one projectile per stopwatch interval while the button is held. Firing
 * starts once the animation passes animExecTime, and the number of shots is the charge count at
 * that moment. Each shot spends a charge if one is left and refreshes the cooldown counter while
 * it is not recharging. FireChainProjectile is empty here, so subclasses supply the actual shot.
 */
using Chaos.AnimatorExtensions;

public partial class Player : Entity
{
    public class ProjectileChainAttackState : ProjectileAttackState
    {
        public int shotStopwatchID;
        public bool attackStarted;
        public bool firstAnim;
        public float shotDelay = 0.125f;
        public bool updateInput = true;

        public ProjectileChainAttackState(string newName, FSM newFSM, Player newPlayer)
            : base(newName, newFSM, newPlayer)
        {
            disableStartCooldown = true;
            isHoldSkill = true;
            // The charge count comes from the skill data's spawnCount entry, with -1 if the entry
            // is absent.
            int spawnCount = skillData.GetValue<int>("spawnCount", -1);
            float BlankDelay = 0f;
            InitChargeSkillSettings(spawnCount, BlankDelay, skillData, this);
        }
        public override void OnEnter()
        {
            base.OnEnter();
            // Starts the cooldown timer and pauses its remaining-time stopwatch on entry.
            UpdateCDCounter();
            attackStarted = false;
            firstAnim = true;
        }
        public override void HandleHoldButton()
        {
            // Nothing fires until the animation reaches animExecTime.
            if (!AttackStarted())
            {
                return;
            }
            switch (ChaosStopwatch.CheckInterval(shotStopwatchID, true))
            {
                case StopwatchState.Running:
                    break;
                case StopwatchState.Ready:
                    // skip first attack anim
                    if (firstAnim)
                    {
                        // The first shot keeps the aim read on entry and the entry animation.
                        // Later shots re-read the aim and replay the hold animation from
                        // animExecTime.
                        firstAnim = false;
                    }
                    else if (updateInput)
                    {
                        inputVector = GetInputVector(true, true, true);
                        parent.anim.PlayDirectional(OnHoldAnimStr, -1, animExecTime);
                    }

                    // Checked first so the charge count never drops below zero.
                    if (cooldownRef.chargeCount > 0)
                    {
                        cooldownRef.chargeCount--;
                    }
                    if (!cooldownRef.IsCharging)
                    {
                        UpdateCDCounter();
                    }
                    FireChainProjectile();
                    break;
                // Marks the skill done once all intervals have passed.
                case StopwatchState.Done:
                    SkillExecuted = true;
                    break;
                default:
                    break;
            }
            // Called on every hold frame, so a dash can interrupt the chain at any point.
            CancelToDash();
        }
        public override void OnExit()
        {
            base.OnExit();
            // Restarts the cooldown timer on exit and stops the shot stopwatch so that no
            // intervals stay pending.
            StartCooldownTimer(-1f, false);
            ChaosStopwatch.Stop(shotStopwatchID);
        }
        public virtual void UpdateCDCounter()
        {
            StartCooldownTimer(-1f, false);
            ChaosStopwatch.Pause(cooldownRef.remainingTimeStopwatchID);
        }
        public virtual bool AttackStarted()
        {
            if (!attackStarted)
            {
                if (!parent.anim.AnimPlayed(animExecTime))
                {
                    return false;
                }
                attackStarted = true;
                // The stopwatch gets shotDelay as its interval and the current charge count.
                shotStopwatchID = ChaosStopwatch.Begin(0, true, shotDelay, cooldownRef.chargeCount);
            }
            return true;
        }
        public virtual void FireChainProjectile()
        {
        }
    }
}
