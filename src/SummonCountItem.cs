/*
 * While active, each summon skill of the owner gets an additive +1 on spawnCount and a
 * multiplicative -0.25 on baseHealth, both tagged with the item ID.
 */
using UnityEngine;

public class SummonCountItem : Item
{
	public static string staticID = "SummonCountItem";

	NumVarStatMod countMod;
	NumVarStatMod healthMod;

	public SummonCountItem()
	{
		ID = staticID;

		category = Category.Misc;

		countMod = new NumVarStatMod(ID, 1, 10, VarStatModType.Additive);
		healthMod = new NumVarStatMod(ID, -0.25f, 10, VarStatModType.Multiplicative);
	}

	public override void Activate()
	{
		SetModStatus(true);
	}
	public override void Deactivate()
	{
		SetModStatus(false);
	}

	bool IsSummonSkillConditional(Player.SkillState givenSkill)
	{
		return givenSkill != null && givenSkill.isSummonSkill;
	}

	void ApplyMods(Player.SkillState givenSkill, bool givenStatus)
	{
		if(givenStatus)
		{
			givenSkill.skillData.AddMod("spawnCount", countMod);
			givenSkill.skillData.AddMod("baseHealth", healthMod);
		}
		else
		{
			givenSkill.skillData.RemoveMod("spawnCount", countMod.ID);
			givenSkill.skillData.RemoveMod("baseHealth", healthMod.ID);
		}
	}

	void SetModStatus(bool givenStatus)
	{
		if(!SetParentAsPlayer())
			return;
		// ModifySkills receives the summon filter, ApplyMods and the flag, so activation and
		// deactivation take one path; nothing happens without a player parent.
		Player.ModifySkills(parentPlayer, IsSummonSkillConditional, ApplyMods, givenStatus);
	}
}
