/*
 * A cursed defense item that, while held by a player, turns on ignoring dash slide and applies a
 * multiplicative -0.25 move speed modifier. Activate and Deactivate apply or remove the same two
 * modifiers, and nothing changes when the holder is not a player.
 */
using UnityEngine;

public class IgnoreDashSlide : Item {
	public static string staticID = "IgnoreDashSlide";
	private NumVarStatMod speedMod;
	private BoolVarStatMod ignoreDashMod;

	public IgnoreDashSlide (): base() {
		ID = staticID;
		category = Category.Defense;
		isCursed = true;

		ignoreDashMod = new BoolVarStatMod(ID, true, 10);
		speedMod = new NumVarStatMod(ID, -0.25f, 10, VarStatModType.Multiplicative, false);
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
		parentPlayer.movement.moveSpeedStat.Modify(speedMod, givenStatus);
		parentPlayer.ignoreDashSlide.Modify(ignoreDashMod, givenStatus);
	}
}
