/*
 * Adds 0.16 armor while held and takes gold from the player's wallet each time the parent takes
 * qualifying damage.
 */
using System;
using System.Linq;
using UnityEngine;

public class ArmorUpLoseGoldOnHit : OnTakeDamageItem {
	public static string staticID = "ArmorUpLoseGoldOnHit";
	private NumVarStatMod armorMod;
	private int costPerHit = 10;

	public ArmorUpLoseGoldOnHit() {
		ID = staticID;
		category = Category.Defense;
		isCursed = true;
		activateOnActual = true;
		armorMod = new NumVarStatMod(ID, 0.16f, (int)StatPriority.Persistent);
	}

	public override void Activate() {
		base.Activate();
		ApplyArmorMod(true);
	}

	public override void Deactivate() {
		base.Deactivate();
		ApplyArmorMod(false);
	}

	private void ApplyArmorMod(bool givenStatus) {
		if (parentEntity != null) {
			parentEntity.health.armorStat.Modify(armorMod, givenStatus);
		}
	}

	public override void OnTakeDamageActual(AttackInfo givenAtkInfo, Entity givenEnt) {
		// Null attack info, zero or negative damage, and hits from skills whose ID contains Status
		// cost nothing.
		if (givenAtkInfo == null || givenAtkInfo.damage <= 0 || givenAtkInfo.skillID.Contains("Status")) {
			return;
		}
		// The withdrawal is capped at the balance: with 7 gold, 7 is withdrawn instead of 10.
		Player.goldWallet.Withdraw(Mathf.Min(costPerHit, Player.goldWallet.balance));
	}
}
