/*
 * Cursed item that adds a multiplicative knockback mod of 2 to skills whose knockbackMultiplier is
 * above 0 and at most 40.
 */
using System.Collections.Generic;

public class KnockbackUpForAll : Item
{
	public static string staticID = "KnockbackUpForAll";

	protected NumVarStatMod knockbackUpMod;

	protected float knockbackIncrease = 2f;

	private string kbFieldStr = "knockbackMultiplier";

	public KnockbackUpForAll()
	{
		category = Category.Misc;
		ID = staticID;
		knockbackUpMod = new NumVarStatMod(ID, knockbackIncrease, 10, VarStatModType.Multiplicative);
		isCursed = true;
	}

	public override void Activate()
	{
		List<StatData> allStatData = StatManager.GetAllStatData("Skills", parentSkillCategory);
		foreach (StatData item in allStatData)
		{
			// The bound is inclusive, so a value of 40 qualifies and 41 doesn't.
			if (item.GetValue<float>(kbFieldStr) <= 40f && item.GetValue<float>(kbFieldStr) > 0f)
			{
				item.AddMod(kbFieldStr, knockbackUpMod);
			}
		}
	}

	public override void Deactivate()
	{
		List<StatData> allStatData = StatManager.GetAllStatData("Skills", parentSkillCategory);
		foreach (StatData item in allStatData)
		{
			// Removal is by mod ID on every skill, including ones that never got the mod.
			item.RemoveMod(kbFieldStr, knockbackUpMod.ID);
		}
	}
}
