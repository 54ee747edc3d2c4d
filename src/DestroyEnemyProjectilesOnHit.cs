using UnityEngine;

/// <summary>
/// Whenever the holder loses health to a hit, every enemy projectile in flight is negated.
/// </summary>
public class DestroyEnemyProjectilesOnHit : OnTakeDamageItem {
	public static string staticID = "DestroyEnemyProjectilesOnHit";

	public DestroyEnemyProjectilesOnHit() {
		ID = staticID;
		category = Category.Defense;
		// Hooks the actual damage stage, so guarded, shielded or evaded hits do not trigger it.
		activateOnActual = true;
	}

	public override void OnTakeDamageActual(AttackInfo givenAtkInfo, Entity givenEnt) {
		// Status effect ticks and zero damage hits do not trigger it.
		if (parentEntity == null || givenAtkInfo == null || givenAtkInfo.damage <= 0 || givenAtkInfo.skillID.Contains("Status")) {
			return;
		}

		bool negated = false;
		// Only active projectiles are found; pooled ones waiting for reuse are inactive.
		foreach (Projectile projectile in Object.FindObjectsOfType<Projectile>()) {
			if (projectile.ignoreNegate || projectile.attackBox == null || projectile.attackBox.atkInfo == null ||
				!projectile.attackBox.atkInfo.skillCategory.Contains("Enemy")) {
				continue;
			}

			PoolManager.GetPoolItem<HitSparkEmitter>().EmitSingle(HitSparkType.Medium, projectile.transform.position, projectile.transform.position);
			projectile.ResetProjectile();
			negated = true;
		}

		if (negated) {
			SoundManager.PlayAudioWithDistance("ImpactNegate", parentEntity.transform.position);
		}
	}
}
