/*
 * While active, puts a multiplicative 0.25 mod on the duration stat of the owner's summon skills,
 * which IsSummonSkillConditional selects; the flag passed to Player.ModifySkills adds or removes
 * it.
 */
using UnityEngine;

public class SummonDurationItem : Item
{
	public static string staticID = "SummonDurationItem";

	NumVarStatMod durationMod;

	public SummonDurationItem()
	{
		ID = staticID;

		category = Category.Misc;

		durationMod = new NumVarStatMod(ID, 0.25f, 10, VarStatModType.Multiplicative);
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

	void SetModStatus(bool givenStatus)
	{
		if(!SetParentAsPlayer())
			return;

		Player.ModifySkills(durationMod, parentPlayer, "duration", IsSummonSkillConditional, givenStatus);
	}
}
