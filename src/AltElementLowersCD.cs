/// <summary>
/// Shortens the cooldown of the previously entered skill when the player enters a skill of a
/// different element. A handler on the player's skill-enter event remembers the last skill. If the
/// stopwatch is running and that earlier skill is still cooling down, the handler cuts its
/// remaining cooldown and pings the HUD.
/// </summary>
public class AltElementLowersCD : Item {
	public static string staticID = "AltElementLowersCD";
	private Player.SkillState prevSkill;
	private ChaosQuickStopwatch waitStopwatch = new ChaosQuickStopwatch(1.5f);
	private float cdrMultiplier = 0.25f;

	public AltElementLowersCD() {
		ID = staticID;
		category = Category.Misc;
	}

	public override void Activate() {
		SetEventHandlers(true);
	}

	public override void Deactivate() {
		SetEventHandlers(false);
	}

	private void SetEventHandlers(bool givenStatus) {
		if (!SetParentAsPlayer())
			return;
		// Gets rid of duplicate
		parentPlayer.skillEnterEventHandlers -= OnSkillEnter;
		if (givenStatus) {
			parentPlayer.skillEnterEventHandlers += OnSkillEnter;
		}
	}

	private void OnSkillEnter(Player.SkillState givenSkill) {
		if (parentPlayer == null || givenSkill == null)
			return;

		if (waitStopwatch.IsRunning && prevSkill != null && prevSkill.cooldownRef != null &&
			prevSkill.element != givenSkill.element &&
			prevSkill.cooldownRef.RemainingTime > 0) {
			parentPlayer.hud.MiscPing("HourglassUI");
			// With cdrMultiplier 0.25 and a MaxTime of 8 seconds, 2 seconds are removed from the
			// remaining cooldown.
			prevSkill.cooldownRef.ReduceRemainingTime(prevSkill.cooldownRef.MaxTime * cdrMultiplier);
		}

		waitStopwatch.IsRunning = true;
		prevSkill = givenSkill;
	}
}
