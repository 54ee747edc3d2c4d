/*
 * Lets the holding entity, not only a player, ignore pits. While held, it sets the fall
 * component's flag, applies a true ignoreFall modifier and deactivates the preventFallCollider
 * object; removal reverses all three.
 */
using UnityEngine;

public class IgnorePits : Item {
	public static string staticID = "IgnorePits";
	private BoolVarStatMod ignorePitsMod;

	public IgnorePits (): base() {
		ID = staticID;
		category = Category.Defense;

		ignorePitsMod = new BoolVarStatMod(ID, true, 10);
	}
	
	public override void Activate () {
		SetModStatus(true);
	}
	
	public override void Deactivate () {
		SetModStatus(false);
	}

	private void SetModStatus (bool givenStatus) {
		// Entities without a fall component are left unchanged.
		if (parentEntity == null || parentEntity.fall == null) {
			return;
		}

		parentEntity.fall.hasIgnorePitsItem = givenStatus;
		parentEntity.fall.ignoreFall.Modify(ignorePitsMod, givenStatus);

		if (parentEntity.preventFallCollider != null) {
			parentEntity.preventFallCollider.gameObject.SetActive(!givenStatus);
		}
	}
}
