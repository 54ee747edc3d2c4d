/*
 * Activate adds a multiplicative baseHealth mod to every summon skill in the owner's skillsDict,
 * and Deactivate loops over them the same way, removing the mod by the item ID.
 */
using UnityEngine;

public class SummonHealthItem : Item
{
	public static string staticID = "SummonHealthItem";

	NumVarStatMod healthMod;
	/// <summary>
	/// The constructor copies this value into healthMod, so changing the field afterwards does not
	/// alter the mod.
	/// </summary>
	float healthIncrease = 1;

	public SummonHealthItem()
	{
		ID = staticID;

		category = Category.Misc;

		healthMod = new NumVarStatMod(ID, healthIncrease, 10, VarStatModType.Multiplicative);
	}

	public override void Activate()
	{
		if(!SetParentAsPlayer())
			return;

		foreach(Player.SkillState skillState in parentPlayer.skillsDict.Values)
		{
			// skip empty/unkwown slots
			if(skillState == null || !skillState.isSummonSkill)
				continue;
			
			skillState.skillData.AddMod("baseHealth", healthMod);
		}
	}
	public override void Deactivate()
	{
		if(!SetParentAsPlayer())
			return;

		foreach(Player.SkillState skillState in parentPlayer.skillsDict.Values)
		{
			// skip empty/unkwown slots
			if(skillState == null || !skillState.isSummonSkill)
				continue;
			
			skillState.skillData.RemoveMod("baseHealth", healthMod.ID);
		}
	}
}
