/*
 * Cursed offense item with two outcomes. If the holder already has IceStanza, both stanzas are
 * swapped for FrostFlameStanza. Otherwise it sets burn chance to 1.00 (override) on the holder's
 * Fire skills and adds a 1.00 multiplicative mod to water damage taken.
 */
using UnityEngine;

public class FireStanza : Item {
	public static string staticID = "FireStanza";

	private NumVarStatMod burnChanceMod;
	private NumVarStatMod waterDmgTakenMod;

	public FireStanza() {
		ID			= staticID;
		category	= Category.Offense;
		isCursed	= true;

		burnChanceMod		= new NumVarStatMod(ID,1.00f,10,VarStatModType.Override);
		waterDmgTakenMod	= new NumVarStatMod(ID,1.00f,10,VarStatModType.Multiplicative);
	}

	public override void Activate() {
		if(parentEntity.inventory.ContainsItem(IceStanza.staticID)) {
			// The combined item is added before either stanza is removed.
			parentEntity.inventory.AddItem(FrostFlameStanza.staticID,false);

			parentEntity.inventory.RemoveItem(IceStanza.staticID,false);
			parentEntity.inventory.RemoveItem(staticID);
		}
		else {
			ModifyStats(true);
		}
	}

	public override void Deactivate() {
		ModifyStats(false);
	}

	private void ModifyStats(bool givenStatus) {
		if(parentEntity == null) {
			return;
		}

		parentEntity.health.elemModDict[ElementType.Water].Modify(waterDmgTakenMod,givenStatus);

		// Only entries whose elementType is "Fire" and that pass IgnoreStatusConditional get the
		// override.
		StatManager.ModifyAllStatData(burnChanceMod,parentSkillCategory,"burnChance",FireConditional,givenStatus);
	}

	private bool FireConditional(StatData givenData) {
		return givenData.GetValue<string>("elementType") == "Fire" && IgnoreStatusConditional(givenData);
	}
}
