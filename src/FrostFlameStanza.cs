/*
 * Combined stanza built from fire and ice, usable only through combination, that inherits a 0.20
 * Chaos damage mod. Each skill entry in the holder's category whose sub-element is Fire or Ice
 * gets the damage mod. Non-basic entries also gain the opposite element's status: freeze chance
 * and duration for fire, and burn chance for ice.
 */
using UnityEngine;

public class FrostFlameStanza : ElementalDamageUp {
	public static string staticID = "FrostFlameStanza";

	private string fireEleStr;
	private string iceEleStr;
	private NumVarStatMod statusChanceMod;
	private NumVarStatMod freezeDurationMod;

	private string currentSkillID;
	private string currentEleStr;

	public FrostFlameStanza() : base(staticID,ElementType.Chaos,0.20f) {
		ID				= staticID;
		category		= Category.Offense;
		combineOnly		= true;

		fireEleStr		= ElementType.Fire.ToString();
		iceEleStr		= ElementType.Ice.ToString();

		statusChanceMod		= new NumVarStatMod(staticID,0.35f,10);
		freezeDurationMod	= new NumVarStatMod(staticID,0.50f,10);
	}

	private bool CheckElement(StatData givenStatData) {
		// Also stores the element in currentEleStr, which Activate reads right after this returns
		// true.
		currentEleStr = givenStatData.GetValue<string>(subEleFieldStr);

		return currentEleStr == fireEleStr || currentEleStr == iceEleStr;
	}

	public override void Activate() {
		foreach(StatData statData in StatManager.GetAllStatData("Skills",parentSkillCategory)) {
			if(CheckElement(statData)) {
				currentSkillID = statData.GetValue<string>("ID");

				// Entries whose ID contains "Status" get nothing. Entries containing "Basic" get
				// only the damage mod, so a Fire entry named like "FireBasic" gains damage but no
				// freeze.
				if(!currentSkillID.Contains("Status")) {
					statData.AddMod("damage",damageMod);

					if(!currentSkillID.Contains("Basic")) {
						// The status added is the opposite of the skill's own element.
						if(currentEleStr == fireEleStr) {
							statData.AddMod("freezeChance",statusChanceMod);
							statData.AddMod("freezeDuration",freezeDurationMod);
						}
						else {
							statData.AddMod("burnChance",statusChanceMod);
						}
					}
				}
			}
		}
	}

	public override void Deactivate() {
		foreach(StatData statData in StatManager.GetAllStatData("Skills",parentSkillCategory)) {
			if(CheckElement(statData)) {
				// Removes all four mods by ID from every Fire or Ice entry, without repeating the
				// Status and Basic filters used in Activate.
				statData.RemoveMod("damage",damageMod.ID);

				statData.RemoveMod("burnChance",statusChanceMod.ID);
				statData.RemoveMod("freezeChance",statusChanceMod.ID);
				statData.RemoveMod("freezeDuration",freezeDurationMod.ID);
			}
		}
	}
}
