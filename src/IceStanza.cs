/*
 * Ice stanza with a 0.15 Ice damage boost that checks sub-elements. If FireStanza is already held,
 * both are replaced with FrostFlameStanza instead.
 */
using UnityEngine;

public class IceStanza : ElementalDamageUp {
	public static string staticID = "IceStanza";

	public IceStanza() : base(staticID,ElementType.Ice,0.15f) {
		useSubElement = true;
	}

	public override void Activate() {
		if(parentEntity.inventory.ContainsItem(FireStanza.staticID)) {
			parentEntity.inventory.AddItem(FrostFlameStanza.staticID,false);

			parentEntity.inventory.RemoveItem(FireStanza.staticID);
			parentEntity.inventory.RemoveItem(staticID,false);
		}
		else {
			base.Activate();
		}
	}
}
