/*
 * When a skill is canceled from a basic attack, adds a 0.25 crit chance mod to that skill's data.
 * The mod is removed once the player's state machine leaves that skill's state.
 */
using System.Collections;
using System.Collections.Generic;

public class BasicCancelIncreasesCrit : BasicCancelItem {
	public static string staticID = "BasicCancelIncreasesCrit";
	private NumVarStatMod critMod;
	private string critFieldStr = "criticalHitChance";

	public BasicCancelIncreasesCrit() {
		ID = staticID;
		category = Category.Offense;
		cancelToBasic = false;
		critMod = new NumVarStatMod(ID, 0.25f, (int)StatPriority.Persistent);
	}

	public override void OnCancelFromBasic(Player.SkillState givenSkill, Player.SkillState basicSkill) {
		parentPlayer.StartCoroutine(IncreaseCrit(givenSkill));
	}

	private IEnumerator IncreaseCrit(Player.SkillState givenSkill) {
		if (givenSkill != null && givenSkill.skillData != null) {
			givenSkill.skillData.AddMod(critFieldStr, critMod);
		}
		// Polls once per frame, so the mod lasts only as long as the current state name equals the
		// skill's ID.
		while (parentPlayer.fsm.currentStateName == givenSkill.skillID) {
			yield return null;
		}
		if (givenSkill != null && givenSkill.skillData != null) {
			givenSkill.skillData.RemoveMod(critFieldStr, critMod.ID);
		}
	}
}
