/*
 * Item that applies a knockback override mod of 40 to the player's skills while active and removes
 * it on deactivation.
 */
using Chaos;

public class KnockbackUp : Item
{
	public static string staticID = "KnockbackUp";

	private NumVarStatMod kbMod;

	private float kbValue = 40f;

	private string kbFieldStr = "knockbackMultiplier";

	private float tempKBVal;

	public KnockbackUp()
	{
		category = Category.Misc;
		ID = staticID;
		kbMod = new NumVarStatMod(ID, kbValue, 10, VarStatModType.Override);
	}

	public override void Activate()
	{
		SetModStatus(givenStatus: true);
	}

	public override void Deactivate()
	{
		SetModStatus(givenStatus: false);
	}

	public virtual void SetModStatus(bool givenStatus)
	{
		// Nothing changes unless the item's parent is a player.
		if (!SetParentAsPlayer())
		{
			return;
		}
		if (givenStatus)
		{
			StatManager.ModifyAllStatData(kbMod, parentSkillCategory, kbFieldStr, IgnoreHighKBSkill);
		}
		else
		{
			StatManager.ModifyAllStatData(kbMod, parentSkillCategory, kbFieldStr, IgnoreStatusConditional, false);
		}
	}

	private bool IgnoreHighKBSkill(StatData givenStatData)
	{
		tempKBVal = givenStatData.GetValue<float>(kbFieldStr);
		// Only non-Status skills with knockback above 0 and below 40 qualify: 12 does, while 0, 40
		// and 50 don't.
		return !givenStatData.GetValue<string>("ID").Contains("Status") && tempKBVal > 0f && tempKBVal < kbValue;
	}
}
