using UnityEngine;

/// <summary>
/// Hits from the holder's skills deal 25% more damage to bosses.
/// </summary>
public class DamageUpVsBoss : Item {
	public static string staticID = "DamageUpVsBoss";
	private float damageMultiplier = 1.25f;

	public DamageUpVsBoss() {
		ID = staticID;
		category = Category.Offense;
	}

	public override void Activate() {
		SetEventHandlers(true);
	}

	public override void Deactivate() {
		SetEventHandlers(false);
	}

	private void SetEventHandlers(bool givenStatus) {
		// Removed before adding so the global handler is never registered twice.
		Health.globalTakeDamageEnterHandlers -= OnGlobalTakeDamage;
		if (givenStatus) {
			Health.globalTakeDamageEnterHandlers += OnGlobalTakeDamage;
		}
	}

	private void OnGlobalTakeDamage(AttackInfo givenInfo, Entity atkEntity, Entity hurtEntity) {
		// Only the holder's own skill hits count; status ticks are left as they are.
		if (parentEntity == null || !(hurtEntity is Boss) || givenInfo.skillCategory != parentSkillCategory || givenInfo.skillID.Contains("Status")) {
			return;
		}

		// Rounded up: a 10 damage hit becomes 13.
		givenInfo.damage = Mathf.CeilToInt(givenInfo.damage * damageMultiplier);
	}
}
