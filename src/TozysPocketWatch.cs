/*
 * While active, applies multiplicative mods of -0.2 to cooldown and -0.25 to
 * overdriveProgressMultiplier across the stat data for the item's skill category, through
 * StatManager.ModifyAllStatData with the status flag.
 */
using System.Collections.Generic;
using UnityEngine;

public class TozysPocketWatch : Item
{
	public static string staticID = "TozysPocketWatch";

	Dictionary<string, NumVarStatMod> statDict;

	public TozysPocketWatch()
	{
		ID = staticID;

		category = Category.Misc;

		// Each key is the name of the stat its mod targets.
		statDict = new Dictionary<string, NumVarStatMod>()
		{
			{ "cooldown", new NumVarStatMod(ID, -0.2f, 10, VarStatModType.Multiplicative) },
			{"overdriveProgressMultiplier", new NumVarStatMod(ID, -0.25f, 10, VarStatModType.Multiplicative) }
		};
	}

	public override void Activate()
	{
		SetModStatus(true);
	}

	public override void Deactivate()
	{
		SetModStatus(false);
	}

	void SetModStatus(bool givenStatus)
	{
		StatManager.ModifyAllStatData(statDict, parentSkillCategory, IgnoreStatusConditional, givenStatus);
	}
}
