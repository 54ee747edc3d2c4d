/*
 * Spawns a fire aura as a child of the player object, tagged with the player's skill category and
 * this item's ID, that follows the player until deactivation disables it.
 */
using UnityEngine;

public class FireAuraItem : Item {
	public static string staticID = "FireAura";

	private FireAura curFireAura;

	public FireAuraItem() {
		ID			= staticID;
		category	= Category.Offense;
	}

	public override void Activate() {
		if(!SetParentAsPlayer()) {
			return;
		}

		// Spawned at the player's position; the follow script then keeps it on the player's
		// transform.
		curFireAura = Globals.ChaosInst<FireAura>(FireAura.Prefab,parentPlayer.playerObjTrans,parentPlayer.transform.position);

		curFireAura.attack.SetAttackInfo(parentPlayer.skillCategory,ID,1,false);
		curFireAura.followScript.followTransform = parentPlayer.transform;
	}

	public override void Deactivate() {
		if(parentPlayer != null && curFireAura != null) {
			curFireAura.Disable();
		}
	}
}
