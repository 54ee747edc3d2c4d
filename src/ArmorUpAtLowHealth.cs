/*
 * Grants a 0.2 armor mod only while the parent's health is at or below the status bar's blink
 * threshold. The base class's powerup hooks toggle both the mod and the item bar icon.
 */
using UnityEngine;

public class ArmorUpAtLowHealth : ModWithHP {
	public static string staticID = "ArmorUpAtLowHealth";

	public ArmorUpAtLowHealth() {
		ID = staticID;
		category = Category.Defense;
		comparisonType = IntComparisonType.LessThanEquals;
		HPThreshold = PlayerStatusBar.healthBlinkThreshold;
		statMod = new NumVarStatMod(ID, 0.2f, (int)StatPriority.Persistent);
	}

	public override void Activate() {
		// The bar is set to Disabled before the base class runs, so the icon starts out inactive.
		UpdateItemBar(ItemStatusBar.ItemState.Disabled);
		base.Activate();
	}

	public override void Deactivate() {
		base.Deactivate();
		RemoveFromItemBar();
	}

	public override void ActivatePowerup() {
		base.ActivatePowerup();
		SetModStatus(true);
		UpdateItemBar(ItemStatusBar.ItemState.Active);
	}

	public override void DeactivatePowerup() {
		base.DeactivatePowerup();
		SetModStatus(false);
		UpdateItemBar(ItemStatusBar.ItemState.Disabled);
	}

	private void SetModStatus(bool givenStatus) {
		if (parentEntity != null) {
			parentEntity.health.armorStat.Modify(statMod, givenStatus);
		}
	}
}
