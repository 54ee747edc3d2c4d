/// <summary>
/// Adds a 0.05 persistent armor mod to the parent entity's armor stat while active and removes that
/// same mod object on deactivation; nothing happens without a parent entity.
/// </summary>
public class ArmorUp : Item {
	public static string staticID = "ArmorUp";
	private NumVarStatMod armorMod;

	public ArmorUp() {
		ID = staticID;
		category = Category.Defense;
		armorMod = new NumVarStatMod(ID, 0.05f, (int)StatPriority.Persistent);
	}

	public override void Activate() {
		SetModStatus(true);
	}

	public override void Deactivate() {
		SetModStatus(false);
	}

	private void SetModStatus(bool givenStatus) {
		if (parentEntity != null) {
			parentEntity.health.armorStat.Modify(armorMod, givenStatus);
		}
	}
}
