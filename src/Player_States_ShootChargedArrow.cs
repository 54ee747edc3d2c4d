/*
 * Charged arrow skill. While the button is held, a ChargedArrow is created at charge 5 of 10 and
 * gains one charge per AddProjectileCharge call, with rotation updated as the player aims. On
 * execute the arrow is flagged released, and no extra charge effects play.
 */
using UnityEngine;

//Custom
using Chaos;

public partial class Player : Entity
{
    public class ShootChargedArrowState : ProjectileChargeAttackState
    {
        public static string staticID = "ShootChargedArrow";

        ChargedArrow currentCA;

        public ShootChargedArrowState(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            SetAnimTimes(0f, 0.2f, 0.25f, 0.6f, 0.8f, 1f);

            projectilePrefab = ChargedArrow.Prefab;
            fireAudioID = "ChargedArrowShoot";

            holdRange = 0.5f;

            maxCharge = 10;
            minCharge = 5;
            chargeTime = 0.2f;

            updateRotation = true;
        }

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();
            if (currentCA != null)
            {
                // Only flagged when a hold projectile was created; otherwise nothing is released.
                currentCA.released = true;
            }
        }

        public override Projectile CreateHoldProjectile()
        {
            currentCA = (ChargedArrow)base.CreateHoldProjectile();
            // Starting at minCharge means the arrow begins at 5 of 10 before any
            // AddProjectileCharge call.
            currentCA.currentCharge = minCharge;
            currentCA.maxCharge = maxCharge;

            return currentCA;
        }

        public override void PlayChargeEffects() { }
        public override void AddProjectileCharge()
        {
            if (currentCA != null)
            {
                currentCA.currentCharge++;
            }
        }
    }
}
