/// <summary>
/// Cancelling a skill into a dash cuts that skill's running cooldown by a quarter of its full
/// length.
/// </summary>
public class DashCancelLowersCD : DashCancelItem {
	public static string staticID = "DashCancelLowersCD";
	private float cdrMultiplier = 0.25f;

	public DashCancelLowersCD() {
		ID = staticID;
		category = Category.Misc;
	}

	public override void OnCancelToDash(Player.SkillState dashSkill, Player.SkillState givenSkill) {
		// The cancelled skill has left its state, so its cooldown is already running.
		if (parentPlayer == null || givenSkill == null || givenSkill.cooldownRef == null || givenSkill.cooldownRef.RemainingTime <= 0) {
			return;
		}

		parentPlayer.hud.MiscPing("HourglassUI");
		// Example: a 4 second cooldown with 3 seconds left loses 1 second, leaving 2.
		givenSkill.cooldownRef.ReduceRemainingTime(givenSkill.cooldownRef.MaxTime * cdrMultiplier);
	}
}
