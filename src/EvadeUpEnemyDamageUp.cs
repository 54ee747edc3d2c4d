/*
 * Cursed defense item that, for as long as it is active, adds 0.45 evade and a 1.00 multiplicative
 * damage-taken mod to its holder. Both mods are always added or removed together, and nothing
 * happens without a parent entity.
 */
using UnityEngine;

public class EvadeUpEnemyDamageUp : Item {
	public static string staticID = "EvadeUpEnemyDamageUp";

	private NumVarStatMod evadeMod;
	private NumVarStatMod damageMod;

	public EvadeUpEnemyDamageUp() {
		ID			= staticID;
		category	= Category.Defense;
		isCursed 	= true;

		evadeMod	= new NumVarStatMod(ID,0.45f,10);
		damageMod	= new NumVarStatMod(ID,1.00f,10,VarStatModType.Multiplicative);
	}

	public override void Activate() {
		SetModStatus(true);
	}

	public override void Deactivate() {
		SetModStatus(false);
	}

	private void SetModStatus(bool givenStatus) {
		if(parentEntity == null) {
			return;
		}

		parentEntity.health.evadeStat.Modify(evadeMod,givenStatus);
		parentEntity.health.damageTakenStat.Modify(damageMod,givenStatus);
	}
}
