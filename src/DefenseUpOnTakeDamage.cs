using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Each hit that takes health adds 0.01 armour, up to 0.2. The bonus is kept per player for the
/// whole run and cleared when the run resets.
/// </summary>
public class DefenseUpOnTakeDamage : OnTakeDamageItem {
	public static string staticID = "DefenseUpOnTakeDamage";

	private static Dictionary<int, float> idArmorDict = new Dictionary<int, float>();

	private static void OnRunReset() {
		idArmorDict.Clear();
	}

	private NumVarStatMod armorMod;
	private float maxIncrease = 0.2f;
	private float armorIncrease = 0.01f;
	private int parentID = -1;

	private float ArmorModValue {
		get { return idArmorDict.ContainsKey(parentID) ? idArmorDict[parentID] : 0f; }
		set {
			idArmorDict[parentID] = value;
			armorMod.modValue = value;
		}
	}

	public DefenseUpOnTakeDamage() {
		ID = staticID;
		category = Category.Defense;

		// Hooks the actual damage stage, so only damage that reaches health counts.
		activateOnActual = true;

		GameController.runResetEventHandlers -= OnRunReset;
		GameController.runResetEventHandlers += OnRunReset;

		armorMod = new NumVarStatMod(ID, 0f, (int)StatPriority.Persistent);
	}

	public override void Activate() {
		base.Activate();
		SetModStatus(true);
	}

	public override void Deactivate() {
		base.Deactivate();
		SetModStatus(false);
	}

	public override void OnTakeDamageActual(AttackInfo givenAtkInfo, Entity givenEnt) {
		// Status effect ticks and zero damage hits do not add armour.
		if (parentPlayer == null || givenAtkInfo == null || givenAtkInfo.damage <= 0 || givenAtkInfo.skillID.Contains("Status")) {
			return;
		}

		ApplyArmorMod(true, armorIncrease);
	}

	private void SetModStatus(bool givenStatus) {
		if (!SetParentAsPlayer()) {
			return;
		}
		parentID = parentPlayer.playerID;
		ApplyArmorMod(givenStatus);
	}

	private void ApplyArmorMod(bool givenStatus, float givenValue = 0f) {
		if (givenStatus) {
			ArmorModValue = Mathf.Min(ArmorModValue + givenValue, maxIncrease);
		}
		// Reapplying with a new value relies on Modify replacing the existing mod of the same ID.
		parentPlayer.health.armorStat.Modify(armorMod, givenStatus);
	}
}
