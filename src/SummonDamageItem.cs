/*
 * While active, puts a multiplicative 0.2 mod on the damage stat of the owner's summon skills,
 * which IsSummonSkillConditional selects; deactivation removes it through the same
 * Player.ModifySkills call.
 */
using UnityEngine;

public class SummonDamageItem : Item
{
	public static string staticID = "SummonDamageItem";

	NumVarStatMod damageMod;

	public SummonDamageItem()
	{
		ID = staticID;

		category = Category.Misc;

		damageMod = new NumVarStatMod(ID, 0.2f, 10, VarStatModType.Multiplicative);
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

		Player.ModifySkills(damageMod, parentPlayer, "damage", IsSummonSkillConditional, givenStatus);
	}
}
