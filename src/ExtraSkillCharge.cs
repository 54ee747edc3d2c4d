/// <summary>
/// For a player holder, adds a 0.20 multiplicative max-charge mod to every charge skill. After each
/// change the charge count is reset to 0 and the cooldown timer is restarted with -1. The
/// condition, result and mod are virtual or protected so subclasses can narrow or replace them.
/// </summary>
public class ExtraSkillCharge : Item {
	public static string staticID = "ExtraSkillCharge";

	protected NumVarStatMod chargeMod;

	public ExtraSkillCharge() {
		ID		= staticID;
		category = Category.Misc;

		chargeMod = new NumVarStatMod(ID,0.20f,10,VarStatModType.Multiplicative);
	}

	public override void Activate() {
		SetModStatus(true);
	}

	public override void Deactivate() {
		SetModStatus(false);
	}

	public virtual void SetModStatus(bool givenStatus) {
		if(SetParentAsPlayer()) {
			Player.ModifySkills(parentPlayer,AppliedCondition,AppliedResult,givenStatus);
		}
	}

	public virtual bool AppliedCondition(Player.SkillState givenSkill) {
		return givenSkill != null && givenSkill.isChargeSkill;
	}

	public virtual void AppliedResult(Player.SkillState givenSkill, bool givenStatus) {
		if(givenSkill == null) {
			return;
		}

		givenSkill.cooldownRef.maxChargeStat.Modify(chargeMod,givenStatus);

		givenSkill.cooldownRef.chargeCount = 0;
		givenSkill.StartCooldownTimer(-1);
	}
}
