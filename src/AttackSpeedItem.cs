/// <summary>
/// Adds 0.4 to the parent's animation speed handler and applies a -0.4 multiplicative mod to move
/// speed.
/// </summary>
public class AttackSpeedItem : Item {
	public static string staticID = "AttackSpeedItem";
	private NumVarStatMod animSpeedMod;
	private NumVarStatMod moveSpeedMod;

	public AttackSpeedItem() {
		ID = staticID;
		category = Category.Misc;
		isCursed = true;
		animSpeedMod = new NumVarStatMod(ID, 0.4f, (int)StatPriority.Persistent);
		moveSpeedMod = new NumVarStatMod(ID, -0.4f, (int)StatPriority.Persistent, VarStatModType.Multiplicative);
	}

	public override void Activate() {
		SetModStatus(true);
	}

	public override void Deactivate() {
		SetModStatus(false);
	}

	private void SetModStatus(bool givenStatus) {
		if (parentEntity == null) {
			return;
		}
		// Entities without an animation speed handler still receive the move speed penalty.
		if (parentEntity.animSpeedHandler != null) {
			parentEntity.animSpeedHandler.Modify(animSpeedMod, givenStatus);
		}
		parentEntity.movement.moveSpeedStat.Modify(moveSpeedMod, givenStatus);
	}
}
