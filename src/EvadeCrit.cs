/// <summary>
/// Sets the holder's health evadeCrit flag while the item is active and clears it on deactivation.
/// Nothing happens when there is no parent entity.
/// </summary>
public class EvadeCrit : Item {
	public static string staticID = "EvadeCrit";

	public EvadeCrit() {
		ID = staticID;
		category = Category.Defense;
	}

	public override void Activate() {
		SetModStatus(true);
	}

	public override void Deactivate() {
		SetModStatus(false);
	}

	private void SetModStatus(bool givenStatus) {
		if(parentEntity != null) {
			parentEntity.health.evadeCrit = givenStatus;
		}
	}
}
