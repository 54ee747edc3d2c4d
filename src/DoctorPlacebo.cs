/// <summary>
/// Combine-only item: every hit the holder lands is shown as a critical hit. It is a placebo:
/// Health only marks the hit critical after its damage is set, so no damage is added.
/// </summary>
public class DoctorPlacebo : Item {

	#region ITEM_VARIABLES
	public static string staticID = "DoctorPlacebo";

	/// <summary>
	/// Indexed by playerID; Health reads it for every hit a player lands.
	/// </summary>
	public static bool[] placeboStatus = new bool[GameController.maxPlayerCount];
	#endregion

	public DoctorPlacebo() {
		ID = staticID;
		category = Category.Offense;
		combineOnly = true;
	}

	public override void Activate() {
		SetPlaceboStatus(true);
	}

	public override void Deactivate() {
		SetPlaceboStatus(false);
	}

	private void SetPlaceboStatus(bool givenStatus) {
		if (SetParentAsPlayer()) {
			placeboStatus[parentPlayer.playerID] = givenStatus;
		}
	}
}
