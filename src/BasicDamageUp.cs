/*
 * Applies a 0.25 multiplicative damage mod to stat data in the item's skill category, limited by
 * the conditional to basic skills the player has.
 */
using System;
using System.Linq;

public class BasicDamageUp : Item {
	public static string staticID = "BasicDamageUp";
	protected NumVarStatMod damageUpMod;
	const string damageStr = "damage";
	private string conditionalID;

	public BasicDamageUp() {
		ID = staticID;
		category = Category.Offense;
		damageUpMod = new NumVarStatMod(ID, 0.25f, (int)StatPriority.Persistent,
			VarStatModType.Multiplicative);
	}

	public override void Activate() {
		if (!SetParentAsPlayer()) {
			return;
		}
		StatManager.ModifyAllStatData(damageUpMod, parentSkillCategory, damageStr,
			AddDamageConditional, true);
	}

	public override void Deactivate() {
		if (parentPlayer == null) {
			return;
		}
		StatManager.ModifyAllStatData(damageUpMod, parentSkillCategory, damageStr,
			AddDamageConditional, false);
	}

	/// <summary>
	/// Passes only when the stat data's ID lacks Status, is a key in the player's skill dictionary,
	/// and names a basic skill; conditionalID holds the ID between those checks.
	/// </summary>
	private bool AddDamageConditional(StatData givenStatData) {
		// Check to make sure it's not status
		conditionalID = givenStatData.GetValue<string>("ID");
		return !conditionalID.Contains("Status")
			&& parentPlayer.skillsDict.ContainsKey(conditionalID)
			&& parentPlayer.skillsDict[conditionalID].isBasic;
	}
}
