/*
 * Fires one arrow per chain shot along the input vector, then plays the launch sound and an air
 * burst at the attack origin. When empowered, the arrow stays active after a hit and its fly time
 * is set to 0.2.
 */
using UnityEngine;

//Custom
using Chaos;

public partial class Player : Entity
{
    public partial class ShootArrowState : ProjectileChainAttackState
    {
        public static string staticID = "ShootArrow";

        public override void FireChainProjectile()
        {
            currentAS = CreateProjectile(Arrow.Prefab, null, Globals.GetRotationQuaternion(inputVector));
            if (IsEmpowered)
            {
                currentAS.disableOnHit = false;
                currentAS.flyTime = 0.2f;
            }
            FireProjectile(currentAS, inputVector);

            SoundManager.PlayAudioWithDistance("WindArrowStart", parent.transform.position);
            DashAirBurstPool.Burst(parent.attackOriginTrans.position, inputVector, true);
        }
    }
}
