/*
 * While held by a player, this item switches on a hurt-ignore modifier when each skill starts and
 * switches it off when the skill ends, through the player's skill enter and exit events.
 */
using UnityEngine;

public class IgnoreHurtDuringCast : Item {
	public static string staticID = "IgnoreHurtDuringCast";
	private BoolVarStatMod hurtMod;

	public IgnoreHurtDuringCast (): base() {
		ID = staticID;
		category = Category.Misc;

		hurtMod = new BoolVarStatMod(ID, true, 10);
	}
	
	public override void Activate () {
		SetEventHandlers(true);
	}
	
	public override void Deactivate () {
		SetEventHandlers(false);
	}

	private void SetEventHandlers (bool givenStatus) {
		if (!SetParentAsPlayer()) {
			return;
		}
		// Handlers are removed first on every call, so repeated activation never subscribes twice.
		parentPlayer.skillEnterEventHandlers -= OnSkillEnterEvent;
		parentPlayer.skillExitEventHandlers -= OnSkillExitEvent;

		if (givenStatus) {
			parentPlayer.skillEnterEventHandlers += OnSkillEnterEvent;
			parentPlayer.skillExitEventHandlers += OnSkillExitEvent;
		} else {
			// On removal the modifier is also switched off, which covers losing the item while a
			// skill is still running.
			parentPlayer.health.ToggleIgnoreHurt(hurtMod, false);
		}
	}
	
	private void OnSkillEnterEvent (Player.SkillState givenSkill) {
		if (parentPlayer != null)
			parentPlayer.health.ToggleIgnoreHurt(hurtMod, true);
	}
	
	private void OnSkillExitEvent (Player.SkillState givenSkill) {
		if (parentPlayer != null)
			parentPlayer.health.ToggleIgnoreHurt(hurtMod, false);
	}
}
