/// <summary>
/// Trades damage for armor: adds 0.12 armor to the parent entity and applies a -0.16 multiplicative
/// mod to damage stat data in the item's skill category, filtered by IgnoreStatusConditional.
/// </summary>
public class ArmorUpDamageDown : Item {
	public static string staticID = "ArmorUpDamageDown";
	private NumVarStatMod armorMod;
	private NumVarStatMod damageMod;

	public ArmorUpDamageDown() {
		ID = staticID;
		category = Category.Defense;
		isCursed = true;
		armorMod = new NumVarStatMod(ID, 0.12f, (int)StatPriority.Persistent);
		damageMod = new NumVarStatMod(ID, -0.16f, (int)StatPriority.Persistent, VarStatModType.Multiplicative);
	}

	public override void Activate() {
		SetModStatus(true);
	}

	public override void Deactivate() {
		SetModStatus(false);
	}

	private void SetModStatus(bool givenStatus) {
		// Without a parent, neither mod is touched.
		if (parentEntity == null) {
			return;
		}
		parentEntity.health.armorStat.Modify(armorMod, givenStatus);
		StatManager.ModifyAllStatData(damageMod, parentSkillCategory, "damage",
			IgnoreStatusConditional, givenStatus);
	}
}
