/*
 * A float stat modifier whose Apply changes a stat's ModifiedValue according to its mode and can
 * also top up CurrentValue.
 */
using UnityEngine;

public class NumVarStatMod : VarStatMod<float>{
	public float modValue;
	public bool fillDiff;
	public bool fillToNewMax;
	public NumVarStatMod(string newID, float newModValue, int newPriority = 10, VarStatModType modType = VarStatModType.Additive, bool fillDiff = false, bool fillToNewMax = false) : base(newID,newPriority,modType){
		modValue = newModValue;
		this.modType = modType;
		this.fillDiff = fillDiff;
		this.fillToNewMax = fillToNewMax;
	}

	public void ApplyMultiplicative(ref float increasedAmount, VarStat<float> varStatToMod){
		// This works out to ModifiedValue × modValue: 100 with modValue 0.2 gains 20 and becomes
		// 120.
		increasedAmount = (varStatToMod.ModifiedValue *(1f + (modValue))) - varStatToMod.ModifiedValue;
		varStatToMod.ModifiedValue += increasedAmount;
	}

	public override void Apply (VarStat<float> varStatToMod)
	{
		base.Apply (varStatToMod);
		float increasedAmount = 0;
		// Both modes set the value outright, so the gain can be negative: setting 80 when the
		// value was 100 gives −20.
		if (modType == VarStatModType.Absolute || modType == VarStatModType.OverrideWithMods) {
			increasedAmount = modValue - varStatToMod.ModifiedValue;
			varStatToMod.ModifiedValue = modValue;
		} else {
			switch (modType) {
			case VarStatModType.Additive:
				increasedAmount = modValue;
				varStatToMod.ModifiedValue += increasedAmount;
				break;
			case VarStatModType.Multiplicative:
				ApplyMultiplicative(ref increasedAmount,varStatToMod);
				break;
			case VarStatModType.LateMultiplicative:
				ApplyMultiplicative(ref increasedAmount,varStatToMod);
				break;
			default:
				break;
			}
		}
		// Only gains top up CurrentValue, so a lowered maximum leaves it alone. fillToNewMax is
		// checked afterwards and overrides this by setting CurrentValue to the new ModifiedValue.
		if (fillDiff && increasedAmount >= 0) {
			varStatToMod.CurrentValue += increasedAmount;
		}
		if (fillToNewMax) {
			varStatToMod.CurrentValue = varStatToMod.ModifiedValue;
		}
	}

	public void Remove(VarStat<float> varStatToMod){
		base.Remove (varStatToMod);
	}

}
