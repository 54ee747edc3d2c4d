/// <summary>
/// Adds a 0.08 mod to the holder's evade stat on activation and removes the same mod object on
/// deactivation. Nothing happens when there is no parent entity.
/// </summary>
public class EvadeUp : Item {
	public static string staticID = "EvadeUp";

	private NumVarStatMod evadeMod;

	public EvadeUp() {
		ID			= staticID;
		category	= Category.Defense;

		evadeMod = new NumVarStatMod(ID,0.08f,10);
	}

	public override void Activate() {
		SetModStatus(true);
	}

	public override void Deactivate() {
		SetModStatus(false);
	}

	private void SetModStatus(bool givenStatus) {
		if(parentEntity != null) {
			parentEntity.health.evadeStat.Modify(evadeMod,givenStatus);
		}
	}
}
