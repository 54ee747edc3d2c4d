/// <summary>
/// Narrows the extra-charge item to dash skills that are also charge skills, with a flat 1 charge
/// mod. For player holders it also toggles a 0.35 late-multiplicative dash-duration mod alongside
/// the base charge change.
/// </summary>
public class EnhanceDash : ExtraSkillCharge {
	public static string staticID = "EnhanceDash";

	private NumVarStatMod dashDurationMod;

	public EnhanceDash() {
		ID = staticID;
		category = Item.Category.Defense;

		dashDurationMod	= new NumVarStatMod(ID,0.35f,10,VarStatModType.LateMultiplicative);
		chargeMod		= new NumVarStatMod(ID,1f,10);
	}

	public override void SetModStatus(bool givenStatus) {
		base.SetModStatus(givenStatus);

		if(SetParentAsPlayer()) {
			parentPlayer.movement.dashDurationStat.Modify(dashDurationMod,givenStatus);
		}
	}

	public override bool AppliedCondition(Player.SkillState givenSkill) {
		return base.AppliedCondition(givenSkill) && givenSkill.isDash;
	}
}
