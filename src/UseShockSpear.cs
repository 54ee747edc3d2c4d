/*
 * Runs a held shock spear projectile. The base hold state creates and positions the spear, and
 * this class adds lightning effects, plays a crackle sound while the spear is held, and on release
 * switches the spear to flying mode, adding ricochets when empowered.
 */
using UnityEngine;
using Chaos;

public partial class Player : Entity {
    public class UseShockSpear : ProjectileHoldAttackState {
        #region Custom Variables
        public static string staticID = "UseShockSpear";
        #endregion

        #region Private Variables
        private int audioStopwatchID = -1;
        #endregion

        public UseShockSpear(FSM fsm, Player ent) : base(staticID, fsm, ent) {
            hasEmpowered = true;
            SetAnimTimes(0.0f, 0.2f, 0.25f, 0.6f, 0.8f, 1.0f);
            projectilePrefab = ShockSpear.Prefab;
            holdRange = odPauseValue;
            updateRotation = true;
            recenterOnRelease = false;
        }

        public override void SetEmpowered(bool givenStatus, BoolVarStatMod givenMod) {
            base.SetEmpowered(givenStatus, givenMod);

            // Empowerment sets the skill level to 3; otherwise it is 1.
            currentLevel = IsEmpowered ? 3 : 1;
        }

        public override Projectile CreateHoldProjectile() {
            base.CreateHoldProjectile();

            PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(6, currentProjectile.transform.position);

            currentProjectile.projectileLight.SetActive(true);
            return currentProjectile;
        }

        public override void HandleHoldButton() {
            base.HandleHoldButton();
            // Each time the check passes, a new 0.1 second stopwatch starts and a crackle plays at
            // a random pitch between 1.0 and 1.25.
            if (ChaosStopwatch.Check(audioStopwatchID)) {
                audioStopwatchID = ChaosStopwatch.Begin(0.1f);
                SoundManager.PlayAudioWithDistance("StaticCrackle", currentProjectile.transform.position, overridePitch: UnityEngine.Random.Range(1.0f, 1.25f));
            }
        }

        public override void ExecuteSkill() {
            if (currentProjectile != null) {
                ((ShockSpear)currentProjectile).SetMode("Flying");
                if (IsEmpowered) {
                    // Empowered spears ricochet up to 6 times within a radius of 12.
                    currentProjectile.ricochetAmount = 6;
                    currentProjectile.ricochetRadius = 12.0f;
                }
            }
            SoundManager.PlayAudioWithDistance("BallLightningEnd", (Vector2)currentProjectile.transform.position, overridePitch: 1.2f);
            PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(6, currentProjectile.transform.position + (Vector3)inputVector * 1.5f, LightningAuraEffect.SmallMedAuraOverride);
            CameraController.ShakeCamera(0.25f);
            // The base call comes last, after the mode and ricochet values have been set.
            base.ExecuteSkill();
        }
    }
}
