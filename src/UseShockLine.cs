/*
 * Fires a shock line projectile from the attack origin, rotated toward the input direction. Its
 * speed, expansion time, final width and fly time are chosen by empowerment, then the camera
 * shakes and hit particles are emitted ahead of the line.
 */
using Chaos;
using UnityEngine;

public partial class Player : Entity {
    public class UseShockLine : ProjectileAttackState {
        #region Custom Variables
        public static string staticID = "UseShockLine";
        #endregion

        #region Private Variables
        private ShockLine currentSL;

        private float baseSpeed = 24.0f;
        private float empoweredSpeed = 48.0f;
        private float baseExpTime = 1.0f;
        private float empoweredExpTime = 0.5f;
        private float baseWidth = 3.0f;
        private float empoweredWidth = 4.5f;
        private float baseDuration = 2.0f;
        private float empoweredDuration = 2.75f;
        #endregion
        public UseShockLine(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity) {
            SetAnimTimes(0.15f, 0.2f, 0.25f, 0.6f, 0.8f, 1.0f);
            hasEmpowered = true;
        }
        
        public override void ExecuteSkill() {
            base.ExecuteSkill();

            // The values below are set after creation but before FireProjectile, so the fired line
            // uses them.
            currentSL = (ShockLine)CreateProjectile(ShockLine.Prefab,
                                                    givenPosition:parent.attackOriginTrans.position,
                                                    givenQuaternion:Globals.GetRotationQuaternion(inputVector));
            // Empowered doubles the speed to 48, halves the expansion to 0.5 seconds, widens the
            // line to 4.5 and flies 2.75 seconds instead of 2.
            if (IsEmpowered) {
                currentSL.moveSpeed = empoweredSpeed;
                currentSL.expandTime = empoweredExpTime;
                currentSL.endWidth = empoweredWidth;
                currentSL.flyTime = empoweredDuration;
            }
            else {
                currentSL.moveSpeed = baseSpeed;
                currentSL.expandTime = baseExpTime;
                currentSL.endWidth = baseWidth;
                currentSL.flyTime = baseDuration;
            }
            FireProjectile(currentSL, inputVector, setKnockbackVector:true);
            CameraController.ShakeCamera(0.2f);
            // The particles appear one unit past the line's spawn point along the input direction.
            PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(5, (currentSL.transform.position + (Vector3)inputVector), LightningAuraEffect.SmallLongAuraOverride);
        }
    }
}
