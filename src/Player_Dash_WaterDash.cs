/*
 * Belongs to the player's water dash state. CreateWaterBall spawns a water ball at the attack
 * origin that is already released and fully charged, spins against the dash's horizontal
 * direction, and uses an enlarged attack box. It then bursts water drops and hooks OnHitTarget,
 * which records each entity the ball hits into hitEntList.
 */
using UnityEngine;
using System;
using Chaos;
public partial class Player {
    public partial class WaterDash : BaseDashState {

        public static new string staticID = "WaterDash";

        private void CreateWaterBall () {
            currentWB = ChaosInst<WaterBallProjectile>(WaterBallProjectile.Prefab, parent.attackOriginTrans.position);
            currentWB.parentObject = parent.gameObject;
            currentWB.parentEntity = parent;
            currentWB.UpdateCalculatedDamage (true);
            currentWB.attackBox.knockbackOverwriteVector = inputVector;
            currentWB.attackBox.SetAttackInfo (parent.skillCategory, skillID, 1, false);
            currentWB.released = true;
            currentWB.targetHit = true;
            // Both charge values are set to 10, so the ball starts at its maximum charge.
            currentWB.maxCharge = currentWB.currentCharge = 10;
            currentWB.hitStopwatchID = ChaosStopwatch.Begin (0f, true, 0.0625f, 10, 0);
            currentWB.rotation = true;
            // Dashing right (x > 0) gives -5 rotations per second and a normal sprite; otherwise
            // the spin is +5 and the sprite is mirrored on x.
            currentWB.rotationsPerSecond = inputVector.x > 0f ? -5 : 5;
            currentWB.projectileSprite.transform.localScale = inputVector.x > 0f ? Vector3.one : new Vector3 (-1f, 1f, 1f);
            currentWB.attackBox.transform.localScale = Vector3.one * 1.5f;
            currentWB.ignoreProjectileCollisions = true;
            currentWB.Show ();
            currentWB.attackBox.entityCollisionEventHandlers += OnHitTarget;
            PoolManager.GetPoolItem<WaterDropEmitter>().Emit(
                10,
                currentWB.transform.position,
                WaterDropEmitter.MedWaterExplosionOverride
            );
        }

        private void OnHitTarget (Entity hitEnt) {
            // Duplicates are skipped, so each hit entity appears in hitEntList once.
            if (!hitEntList.Contains (hitEnt)) {
                hitEntList.Add (hitEnt);
            }
        }
    }
}
