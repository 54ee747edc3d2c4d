/*
 * Cursed item that applies one -0.20 multiplicative health mod to both its holder and every enemy.
 * The same mod object is shared by all targets. Enemies alive at activation are changed directly.
 * Later spawns get the mod through an event handler that exists only while the item is active.
 */
using UnityEngine;

public class EnemyHealthDownPlayerHealthDown : Item {
	public static string staticID = "EnemyHealthDownPlayerHealthDown";

	private NumVarStatMod healthMod;

	public EnemyHealthDownPlayerHealthDown() {
		ID			= staticID;
		category	= Category.Misc;
		isCursed	= true;

		healthMod	= new NumVarStatMod(ID,-0.20f,10,VarStatModType.Multiplicative);
	}

	public override void Activate() {
		SetEventHandlers(true);
	}

	public override void Deactivate() {
		SetEventHandlers(false);
	}

	private void SetEventHandlers(bool givenStatus) {
		SetModStatus(givenStatus);

		// Removing before adding keeps a single subscription and leaves none after deactivation.
		Enemy.enemySpawnEventHandlers -= OnEnemySpawn;
		if(givenStatus) {
			Enemy.enemySpawnEventHandlers += OnEnemySpawn;
		}
	}

	private void OnEnemySpawn(Enemy givenEnemy) {
		ApplyHealthModToEntity(givenEnemy,true);
	}

	private void SetModStatus(bool givenStatus) {
		// The holder gets the mod as well as the enemies; a null parent is skipped by
		// ApplyHealthModToEntity.
		ApplyHealthModToEntity(parentEntity,givenStatus);

		for(int i = 0; i < GameController.enemies.Count; i++) {
			if(GameController.enemies[i] != null) {
				ApplyHealthModToEntity(GameController.enemies[i].GetComponent<Enemy>(),givenStatus);
			}
		}
	}

	private void ApplyHealthModToEntity(Entity givenEntity, bool givenStatus) {
		if(givenEntity != null) {
			givenEntity.health.healthStat.Modify(healthMod,givenStatus);
		}
	}
}
