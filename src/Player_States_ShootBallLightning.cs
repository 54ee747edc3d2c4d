/*
 * Charged ball-lightning skill. Holding the button creates a BallLightning whose charge starts at
 * a minimum and rises by one on each AddProjectileCharge call. Meanwhile a looping charge sound is
 * restarted on a stopwatch whose interval shortens as charge progresses. On execute the ball is
 * marked released, the camera shakes and hit particles burst at the ball. Ultimate casts start the
 * animation at the execute time and begin at full charge.
 */
using UnityEngine;

//Custom
using Chaos;

public partial class Player : Entity
{
    public class ShootBallLightningState : ProjectileChargeAttackState
    {
        public static string staticID = "ShootBallLightning";

        BallLightning currentBL;
        int baseMinCharge = 5;
        int audioStopwatchID = -1;

        public ShootBallLightningState(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            hasSignatureVariant = true;
            hasEmpowered = true;

            SetAnimTimes(0f, 0.2f, 0.25f, 0.8f, 0.9f, 1f);

            projectilePrefab = BallLightning.Prefab;
            chargeAudioID = "BallLightningLoop";
            fireAudioID = "BallLightningEnd";

            holdRange = odPauseValue;

            maxCharge = 10;
            chargeTime = 0.2f;
        }

        public override void OnEnter()
        {
            // Reassigned on every entry because the field persists between casts: empowered uses
            // 0.1, otherwise 0.2.
            chargeTime = IsEmpowered ? 0.1f : 0.2f;
            animStartTime = isUltimate ? animExecTime : 0f;

            base.OnEnter();
        }
        public override void HandleHoldButton()
        {
            base.HandleHoldButton();

            // The charge sound only restarts while a hold projectile exists.
            if (currentBL == null)
                return;

            if (ChaosStopwatch.Check(audioStopwatchID))
            {
                // The interval eases from 0.2 at no progress to 0.1 at full, so chargeProgress 0.5
                // gives 0.15.
                audioStopwatchID = ChaosStopwatch.Begin(Mathf.Lerp(0.2f, 0.1f, currentBL.chargeProgress));
                chargeAudioSource = SoundManager.PlayAudioWithDistance(chargeAudioID, parent.attackOriginTrans.position, overridePitch: 1f, loop: true);
            }
        }
        public override void ExecuteSkill()
        {
            base.ExecuteSkill();
            if (currentBL != null)
            {
                currentBL.released = true;

                CameraController.ShakeCamera(0.25f);
                PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(4, currentBL.transform.position);
            }
        }

        public override Projectile CreateHoldProjectile()
        {
            // For the ultimate, minCharge equals maxCharge, so the ball is created at 10 of 10;
            // otherwise it starts at 5.
            minCharge = isUltimate ? maxCharge : baseMinCharge;

            currentBL = (BallLightning)base.CreateHoldProjectile();
            currentBL.isUltimate = isUltimate;
            currentBL.currentCharge = minCharge;
            currentBL.maxCharge = maxCharge;

            return currentBL;
        }

        public override void PlayChargeEffects() { }

        public override void AddProjectileCharge()
        {
            if (currentBL != null)
            {
                currentBL.currentCharge++;
            }
        }
    }
}
