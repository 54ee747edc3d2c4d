/*
 * Throws a poison bolas as a held projectile skill. The base state handles the hold and the
 * firing, and on execution the fired projectile, if it is a PoisonBolasProjectile, receives the
 * empowered flag and is released.
 */
using UnityEngine;
using Chaos;

public partial class Player : Entity {
    public class UsePoisonBolas : ProjectileHoldAttackState {
        #region Custom Variables
        public static string staticID = "UsePoisonBolas";
        #endregion
        #region Private Variables
        private PoisonBolasProjectile currentPB;
        #endregion
        public UsePoisonBolas(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity) {
            hasEmpowered = true;
            SetAnimTimes(0.0f, 0.2f, 0.25f, 0.6f, 0.8f, 1.0f);
            fireAudioID = "StandardThrow";
            projectilePrefab = PoisonBolasProjectile.Prefab;

            holdRange = odPauseValue;
        }

        public override void ExecuteSkill() {
            base.ExecuteSkill();

            // The as-cast yields null for any other projectile type, which skips the release.
            currentPB = currentProjectile as PoisonBolasProjectile;
            if (currentPB != null) {
                currentPB.isEmpowered = IsEmpowered;
                currentPB.ReleaseBolas();
            }
        }
    }
}
