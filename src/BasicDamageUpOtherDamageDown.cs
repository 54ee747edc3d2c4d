/// <summary>
/// Gives basic skills a 0.4 multiplicative damage mod and each other skill passed to it a -0.2 mod,
/// through Player.ModifySkills with no filter.
/// </summary>
public class BasicDamageUpOtherDamageDown : Item {
	public static string staticID = "BasicDamageUpOtherDamageDown";
	private NumVarStatMod damageUpMod;
	private NumVarStatMod damageDownMod;
	private string damageStr = "damage";

	public BasicDamageUpOtherDamageDown() {
		ID = staticID;
		category = Category.Offense;
		isCursed = true;
		damageUpMod = new NumVarStatMod(ID, 0.4f, (int)StatPriority.Persistent,
			VarStatModType.Multiplicative);
		damageDownMod = new NumVarStatMod(ID, -0.2f, (int)StatPriority.Persistent,
			VarStatModType.Multiplicative);
	}

	public override void Activate() {
		SetModStatus(true);
	}

	public override void Deactivate() {
		SetModStatus(false);
	}

	private void SetModStatus(bool givenStatus) {
		if (SetParentAsPlayer()) {
			Player.ModifySkills(parentPlayer, null, ApplySkillMods, givenStatus);
		}
	}

	private void ApplySkillMods(Player.SkillState givenSkill, bool givenStatus) {
		if (givenSkill == null) {
			return;
		}
		if (givenStatus) {
			// The skill's isBasic flag at the time of application decides which mod it receives.
			givenSkill.skillData.AddMod(damageStr, givenSkill.isBasic ? damageUpMod : damageDownMod);
		} else {
			// Both mods carry the item ID, so removing by ID clears whichever one the skill
			// received.
			givenSkill.skillData.RemoveMod(damageStr, ID);
		}
	}
}
