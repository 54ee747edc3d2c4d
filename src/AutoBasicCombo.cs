/// <summary>
/// Turns on autoSingleCombo for the player's basic melee attack skills while active and turns it
/// off on deactivation, by passing a filter and a setter to Player.ModifySkills.
/// </summary>
public class AutoBasicCombo : Item {
	public static string staticID = "AutoBasicCombo";

	public AutoBasicCombo() {
		ID = staticID;
		category = Category.Misc;
	}

	public override void Activate() {
		SetModStatus(true);
	}

	public override void Deactivate() {
		SetModStatus(false);
	}

	private void SetModStatus(bool givenStatus) {
		if (SetParentAsPlayer()) {
			Player.ModifySkills(parentPlayer, IsBasicConditional, SetAutoCombo, givenStatus);
		}
	}

	private bool IsBasicConditional(Player.SkillState givenSkill) {
		return givenSkill != null && givenSkill.isBasic && givenSkill is Player.MeleeAttackState;
	}

	/// <summary>
	/// The cast relies on IsBasicConditional having limited calls to MeleeAttackState skills.
	/// </summary>
	private void SetAutoCombo(Player.SkillState givenSkill, bool givenStatus) {
		(givenSkill as Player.MeleeAttackState).autoSingleCombo = givenStatus;
	}
}
