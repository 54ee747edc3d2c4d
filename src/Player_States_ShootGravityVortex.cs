/*
 * Gravity vortex. One vortex is cast one input vector ahead of the attack origin and can be
 * detonated with the same skill slot's button. IsReady blocks recasting while a vortex is held.
 * The coroutine shows the slot prompt and starts a 0.125 delay stopwatch, ignoring presses until
 * it stops. It then polls every frame until the vortex is gone or detonated, and hides the prompt.
 */
using System.Collections;
using UnityEngine;

//Custom
using Chaos;

public partial class Player : Entity
{
    public class ShootGravityVortex : ProjectileAttackState
    {
        public static string staticID = "ShootGravityVortex";

        GravityVortex currentGV;

        string holdStr;

        ChaosQuickStopwatch delayStopwatch = new ChaosQuickStopwatch(0.125f);

        public ShootGravityVortex(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            SetAnimTimes(0.2f, 0.2f, 0.3f, 0.6f, 0.8f, 1f);
        }

        public override bool IsReady()
        {
            //Can't fire if there's an existing vortex
            if (currentGV != null)
                return false;

            return base.IsReady();
        }

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();

            currentGV = (GravityVortex)CreateProjectile(GravityVortex.Prefab, parent.attackOriginTrans.position + (Vector3)inputVector);
            FireProjectile(currentGV, inputVector, false);

            parent.StartCoroutine(HandleDetonation());
        }
        IEnumerator HandleDetonation()
        {
            parent.overheadPrompt.DisplayPrompt("Slot" + skillSlot);

            delayStopwatch.IsRunning = true;

            yield return null;

            holdStr = "Skill" + skillSlot;

            while (currentGV != null && !currentGV.detonated)
            {
                // The delay check keeps a press right after casting from detonating the vortex at
                // once.
                if (!delayStopwatch.IsRunning && parent.inputDevice.GetButtonDown(holdStr))
                {
                    currentGV.Detonate();
                    // Clearing the reference ends the loop and lets IsReady allow the next vortex.
                    currentGV = null;
                }
                yield return null;
            }

            parent.overheadPrompt.HidePrompt();
        }
    }
}
