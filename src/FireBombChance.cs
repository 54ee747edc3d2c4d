/*
 * Listens to every damage event in the game and, with a 10% chance, drops a fire bomb on an enemy
 * that the holder's attacks have hit. The handler is attached only when the holder is a player.
 */
using UnityEngine;

public class FireBombChance : Item {
	public static string staticID = "FireBombChance";

	private float fireBombChance = 0.10f;

	public FireBombChance() {
		ID			= staticID;
		category	= Category.Offense;
	}

	public override void Activate() {
		SetParentAsPlayer();

		if(parentPlayer == null) {
			return;  
		}

		Health.globalTakeDamageActualHandlers += OnTakeDamage;
	}

	public override void Deactivate() {
		if(parentPlayer == null) {
			return;
		}

		Health.globalTakeDamageActualHandlers -= OnTakeDamage;
	}

	public void OnTakeDamage(AttackInfo givenAtkInfo, Entity attackEntity = null, Entity hurtEntity = null) {
		// The bomb below is given this same skill ID, so damage tagged with it stops here instead
		// of spawning further bombs.
		if(givenAtkInfo.skillID == Player.UseExplosiveCharge.staticID) {
			return;
		}

		// The handler is global, so matching skill categories is what limits it to hits by this
		// holder's attacks.
		if(	!(hurtEntity is Enemy) ||
			!(attackEntity is Player) ||
			parentPlayer == null ||
			parentPlayer.skillCategory != givenAtkInfo.skillCategory)
		{
			return;
		}

		// Random.value above 0.10 aborts, leaving roughly one bomb per ten qualifying hits.
		if(Random.value > fireBombChance) {
			return;
		}

		FireBomb.SpawnFireBomb(hurtEntity.hurtBoxTransform.position,
			parentPlayer.skillCategory,
			Player.UseExplosiveCharge.staticID,
			hurtEntity,
			0.8f
		);
	}
}
