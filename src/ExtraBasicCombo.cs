/// <summary>
/// For a player holder, gives every basic skill one extra combo hit and turns on repeatFinalHit
/// while the item is active. Deactivation subtracts one hit and clears the flag, so activations and
/// deactivations must pair to restore the original count.
/// </summary>
public class ExtraBasicCombo : Item {
	public static string staticID = "ExtraBasicCombo";

	public ExtraBasicCombo() {
		ID			= staticID;
		category	= Category.Misc;
	}

	public override void Activate() {
		SetModStatus(true);
	}

	public override void Deactivate() {
		SetModStatus(false);
	}

	private void SetModStatus(bool givenStatus) {
		if(SetParentAsPlayer()) {
			Player.ModifySkills(parentPlayer,AppliedCondition,AppliedResult,givenStatus);
		}
	}

	private bool AppliedCondition(Player.SkillState givenSkill) {
		return givenSkill != null && givenSkill.isBasic;
	}

	private void AppliedResult(Player.SkillState givenSkill, bool givenStatus) {
		if(givenSkill == null) {
			return;
		}

		(givenSkill as Player.MeleeAttackState).maxComboCount += givenStatus ? 1 : -1;
		(givenSkill as Player.MeleeAttackState).repeatFinalHit = givenStatus;
	}
}
