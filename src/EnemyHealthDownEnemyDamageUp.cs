/*
 * Cursed item that weakens enemies and strengthens their attacks. While it is active, a -0.20
 * multiplicative mod sits on the health of every enemy, present or later spawned. A 0.30
 * multiplicative mod sits on the damage stat of enemy skill data. Activation and deactivation run
 * the same path with the status flag flipped.
 */
using UnityEngine;

public class EnemyHealthDownEnemyDamageUp : Item {
	public static string staticID = "EnemyHealthDownEnemyDamageUp";

	private NumVarStatMod damageMod;
	private NumVarStatMod healthMod;

	public EnemyHealthDownEnemyDamageUp() {
		ID			= staticID;
		category	= Category.Misc;
		isCursed 	= true;

		healthMod	= new NumVarStatMod(ID,-0.20f,10,VarStatModType.Multiplicative);
		damageMod	= new NumVarStatMod(ID,0.30f,10,VarStatModType.Multiplicative);
	}

	public override void Activate() {
		SetEventHandlers(true);
	}

	public override void Deactivate() {
		SetEventHandlers(false);
	}

	private void SetEventHandlers(bool givenStatus) {
		SetModStatus(givenStatus);

		// Always removed first, so the spawn handler is attached at most once and is gone after
		// deactivation.
		Enemy.enemySpawnEventHandlers -= OnEnemySpawn;
		if(givenStatus) {
			Enemy.enemySpawnEventHandlers += OnEnemySpawn;
		}
	}

	private void OnEnemySpawn(Enemy givenEnemy) {
		// Always true, because this handler is attached only while the item is active.
		ApplyHealthModToEnemy(givenEnemy,true);
	}

	private void SetModStatus(bool givenStatus) {
		StatManager.ModifyAllStatData(damageMod,Enemy.globalEnemySkillCategory,"damage",IgnoreStatusAndHazard,givenStatus);

		// Enemies already alive get the health mod here, and later ones get it through
		// OnEnemySpawn.
		for(int i = 0; i < GameController.enemies.Count; i++) {
			if(GameController.enemies[i] != null) {
				ApplyHealthModToEnemy(GameController.enemies[i].GetComponent<Enemy>(),givenStatus);
			}
		}
	}

	private bool IgnoreStatusAndHazard(StatData givenSD) {
		// Skips any stat entry whose ID contains "Basic" or "Hazard", so those attacks keep their
		// normal damage.
		return !(givenSD.GetValue<string>("ID").Contains("Basic") || givenSD.GetValue<string>("ID").Contains("Hazard"));
	}

	private void ApplyHealthModToEnemy(Enemy givenEnemy, bool givenStatus) {
		if(givenEnemy != null) {
			givenEnemy.health.healthStat.Modify(healthMod,givenStatus);
		}
	}
}
