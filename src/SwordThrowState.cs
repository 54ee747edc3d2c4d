/*
 * Player projectile state that throws a SwordThrowProjectile boomerang (fired with the
 * "GaleBoomerang" argument). A normal cast throws one along the input direction with a camera
 * shake and a wind burst effect. The ultimate starts an interval stopwatch and throws an arcing
 * boomerang on each ready tick, alternating sides and widening the angle, then runs the base
 * execution when the stopwatch is done; the player can dash-cancel on any call.
 */
using Chaos.AnimatorExtensions;
using UnityEngine;

public partial class Player : Entity
{
    public class SwordThrowState : ProjectileAttackState
    {
        public static string staticID = "SwordThrow";
        private SwordThrowProjectile currentST;

        private Vector2 perpendVec;
        private int ultStopwatchID;
        private bool ultTimerStarted;
        private int ultCounter;
        private Vector2 ultOffset;

        /// <summary>
        /// Number of circle divisions passed to GetRotatedCircleVector when spreading ultimate
        /// throws.
        /// </summary>
        private int ultSpreadValue = 24;
        private int ultThrowCount = 5;
        private float ultThrowInterval = 0.125f;
        /// <summary>
        /// Flipped after each arcing throw so consecutive throws curve to opposite sides.
        /// </summary>
        private bool positiveArc = true;
        private ChaosQuickStopwatch ultEmpDelayStopwatch = new ChaosQuickStopwatch(0.25f);
        /// <summary>
        /// Arc bias indexed by ultCounter / 2; the shown sequence reaches only indices 0 to 2.
        /// </summary>
        private float[] ultArcBias = new float[] { 0f, 0.5f, 0.75f, 1.125f };

        public SwordThrowState(FSM parentFSM, Player parentEntity) :
            base(staticID, parentFSM, parentEntity)
        {
            hasEmpowered = true;
            hasSignatureVariant = true;

            SetAnimTimes(0.2f, 0.2f, 0.3f, 0.6f, odPauseValue, 1f);
        }

        public override void OnEnter()
        {
            base.OnEnter();

            if (isUltimate)
            {
                // Reset on entry so the next ultimate starts a new stopwatch and counter.
                ultTimerStarted = false;
            }
        }

        public override void ExecuteSkill()
        {
            if (isUltimate)
            {
                if (!ultTimerStarted)
                {
                    ultTimerStarted = true;
                    // The counter starts at 1, so ultCounter / 2 gives 0, 1, 1, 2, 2 over five
                    // throws: one straight throw and then pairs at the same spread step.
                    ultCounter = 1;
                    ultStopwatchID = ChaosStopwatch.Begin(0f, true, ultThrowInterval, ultThrowCount);
                }

                // Running waits for the next interval, Ready throws one boomerang, and Done hands
                // over to the base execution.
                switch (ChaosStopwatch.CheckInterval(ultStopwatchID, true))
                {
                    case StopwatchState.Running:
                        break;
                    case StopwatchState.Ready:
                        parent.anim.PlayDirectional(parent.NextHandAnimStr, -1, animExecTime);
                        CreateWindBoomerang(inputVector, true, ultCounter / 2);
                        ultCounter++;
                        break;
                    case StopwatchState.Done:
                        base.ExecuteSkill();
                        break;
                }

                // Called on every ultimate call, whatever the stopwatch state, so the throw
                // sequence can be dashed out of.
                CancelToDash();
                return;
            }

            CreateWindBoomerang(inputVector);

            PlayEffects();
            base.ExecuteSkill();
        }

        private void CreateWindBoomerang(Vector2 givenVector, bool useArc = false, int givenCount = 0)
        {
            // The projectile spawns one givenVector ahead of the attack origin.
            currentST = (SwordThrowProjectile)CreateProjectile(SwordThrowProjectile.Prefab,
                (Vector2)parent.attackOriginTrans.position + givenVector);

            currentST.parentTrans = parent.attackOriginTrans;
            currentST.isEmpowered = IsEmpowered;

            if (useArc)
            {
                currentST.useArc = true;
                currentST.positiveArc = positiveArc;
                // The rotation below reads the flag after it has been flipped, so the throw with
                // positiveArc true is rotated by +givenCount steps and its partner by -givenCount.
                positiveArc = !positiveArc;
                currentST.empoweredStopwatch = ultEmpDelayStopwatch;
                currentST.arcBias = ultArcBias[givenCount];
                givenVector = Globals.GetRotatedCircleVector(ultSpreadValue, positiveArc ? -givenCount : givenCount, givenVector);
            }

            FireProjectile(currentST, givenVector, false, 0, 0, "GaleBoomerang");
        }

        private void PlayEffects()
        {
            CameraController.ShakeCamera(0.3f);
            // The burst is placed one inputVector ahead of the attack origin.
            PoolManager.GetPoolItem<ParticleEffect>("WindBurstEffect").Emit(2, parent.attackOriginTrans.position + (Vector3)inputVector);
        }
    }
}
