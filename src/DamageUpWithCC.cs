using UnityEngine;

/// <summary>
/// Hits on an enemy that is burning, slowed, poisoned, shocked, frozen or stunned deal 30% more
/// damage.
/// </summary>
public class DamageUpWithCC : OnCCItem {
	public static string staticID = "DamageUpWithCC";
	private float damageMultiplier = 1.3f;

	public DamageUpWithCC() {
		ID = staticID;
		category = Category.Offense;
	}

	public override void SetCCEventList() {
		ccEventList.Add(BurnCheck);
		ccEventList.Add(SlowCheck);
		ccEventList.Add(PoisonCheck);
		ccEventList.Add(ShockCheck);
		ccEventList.Add(FrozenCheck);
		ccEventList.Add(StunCheck);
	}

	public override void ApplyEffect(AttackInfo givenInfo, Entity atkEntity, Entity hurtEntity) {
		// Rounded up: a 10 damage hit becomes 13.
		givenInfo.damage = Mathf.CeilToInt(givenInfo.damage * damageMultiplier);
	}
}
