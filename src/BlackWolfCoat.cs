/*
 * Applies one 0.15 multiplicative mod in two places. It goes on the Water and Earth entries of the
 * parent's health element table, and on the damage of Fire or Lightning skill stat data in the
 * item's skill category that is not a Status entry.
 */
using System;
using System.Linq;

public class BlackWolfCoat : Item {
	public static string staticID = "BlackWolfCoat";
	private NumVarStatMod damageMod;
	private string fireEleStr;
	private string lightEleStr;

	public BlackWolfCoat() {
		ID = staticID;
		category = Category.Offense;
		damageMod = new NumVarStatMod(ID, 0.15f, (int)StatPriority.Persistent,
			VarStatModType.Multiplicative);
		// Element names are cached as strings because stat data stores elementType as a string.
		fireEleStr = ElementType.Fire.ToString();
		lightEleStr = ElementType.Lightning.ToString();
	}

	public override void Activate() {
		SetModStatus(true);
	}

	public override void Deactivate() {
		SetModStatus(false);
	}

	private void SetModStatus(bool givenStatus) {
		if (parentEntity == null) {
			return;
		}
		// The indexer throws if either element key is missing from the table.
		parentEntity.health.elemModDict[ElementType.Water].Modify(damageMod, givenStatus);
		parentEntity.health.elemModDict[ElementType.Earth].Modify(damageMod, givenStatus);
		StatManager.ModifyAllStatData(damageMod, parentSkillCategory, "damage", CheckElement,
			givenStatus);
	}

	private bool CheckElement(StatData givenStatData) {
		return !givenStatData.GetValue<string>("ID").Contains("Status")
			&& (givenStatData.GetValue<string>("elementType") == fireEleStr
				|| givenStatData.GetValue<string>("elementType") == lightEleStr);
	}
}
