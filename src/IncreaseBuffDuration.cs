/*
 * While held by a player, applies a multiplicative 0.4 modifier to the duration stat of that
 * player's skills. IsBuffConditional limits Player.ModifySkills to buff skills.
 */
using UnityEngine;

public class IncreaseBuffDuration : Item {
	public static string staticID = "IncreaseBuffDuration";
	private NumVarStatMod durationMod;

	public IncreaseBuffDuration (): base() {
		ID = staticID;
		category = Category.Defense;

		durationMod = new NumVarStatMod(ID, 0.4f, 10, VarStatModType.Multiplicative);
	}
	
	public override void Activate () {
		SetModStatus(true);
	}
	
	public override void Deactivate () {
		SetModStatus(false);
	}

	private void SetModStatus (bool givenStatus) {
		if (!SetParentAsPlayer()) {
			return;
		}
		Player.ModifySkills(durationMod, parentPlayer, "duration", IsBuffConditional, givenStatus);
	}

	private bool IsBuffConditional (Player.SkillState givenSkill) {
		bool result = false;

		// A null skill is treated as not a buff.
		if (givenSkill != null) {
			result = givenSkill.isBuffSkill;
		}
		return result;
	}
}
