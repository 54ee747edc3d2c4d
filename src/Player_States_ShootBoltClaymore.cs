/*
 * Places one BoltClaymore one input-vector length past the attack origin and lets the player
 * detonate it by pressing the same skill slot's button. IsReady refuses a new cast while currentBC
 * is set. After waiting on Globals.waitForHalf, the coroutine shows the slot prompt and polls the
 * button every frame until the claymore is gone, detonated or triggered, then hides the prompt.
 */
using System.Collections;
using UnityEngine;

//Custom
using Chaos;

public partial class Player : Entity
{
    public class ShootBoltClaymore : ProjectileAttackState
    {
        public static string staticID = "ShootBoltClaymore";

        BoltClaymore currentBC;
        string holdStr;

        public ShootBoltClaymore(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            hasEmpowered = true;
            SetAnimTimes(0.2f, 0.2f, 0.3f, 0.6f, 0.8f, 1f);
        }

        /// <summary>
        /// Only one claymore may exist at a time.
        /// </summary>
        public override bool IsReady()
        {
            //Can't fire if there's an existing bolt claymore
            if (currentBC != null)
                return false;

            return base.IsReady();
        }

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();

            currentBC = (BoltClaymore)CreateProjectile(BoltClaymore.Prefab, parent.attackOriginTrans.position + (Vector3)inputVector);
            currentBC.isEmpowered = IsEmpowered;
            FireProjectile(currentBC, inputVector, false);

            parent.StartCoroutine(HandleDetonation());

            CameraController.ShakeCamera(0.25f);
            PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(4, currentBC.transform.position);
        }
        IEnumerator HandleDetonation()
        {
            yield return Globals.waitForHalf;

            parent.overheadPrompt.DisplayPrompt("Slot" + skillSlot);
            holdStr = "Skill" + skillSlot;

            while(currentBC != null && !currentBC.detonated)
            {
                if (parent.inputDevice.GetButtonDown(holdStr))
                {
                    currentBC.Detonate();
                    // Clearing the reference ends the loop and lets IsReady allow the next cast.
                    currentBC = null;
                }
                yield return null;
            }

            parent.overheadPrompt.HidePrompt();
        }
    }
}
