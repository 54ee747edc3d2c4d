/*
 * Raises overdrive progress gain while the holder's HP is at or below the status bar's blink
 * threshold. When the powerup turns on or off, a 0.3 multiplicative mod on
 * overdriveProgressMultiplier is added or removed across the parent's skill category. The item bar
 * icon switches between Active and Disabled to match.
 */
using UnityEngine;

public class OverdriveMaxAtLowHealth : ModWithHP
{
	public static string staticID = "OverdriveMaxAtLowHealth";

    public OverdriveMaxAtLowHealth()
    {
        ID = staticID;
        category = Item.Category.Misc;
        comparisonType = IntComparisonType.LessThanEquals;
        HPThreshold = PlayerStatusBar.healthBlinkThreshold;
        statMod = new NumVarStatMod(ID,0.3f,10,VarStatModType.Multiplicative,
        	false,false);
    }

    public override void Activate()
    {
    	// The bar entry starts Disabled and becomes Active only once the powerup turns on.
    	UpdateItemBar(ItemStatusBar.ItemState.Disabled);
        base.Activate();
    }

    public override void Deactivate()
    {
        base.Deactivate();
        // The bar entry is removed only after the base deactivation has run.
        RemoveFromItemBar();
    }

    public override void ActivatePowerup()
    {
        base.ActivatePowerup();
    	SetModStatus(true);
    	UpdateItemBar(ItemStatusBar.ItemState.Active);
    }

    public override void DeactivatePowerup()
    {
        base.DeactivatePowerup();
        SetModStatus(false);
        UpdateItemBar(ItemStatusBar.ItemState.Disabled);
    }

    private void SetModStatus(bool givenStatus)
    {
        StatManager.ModifyAllStatData(statMod,parentSkillCategory,
            "overdriveProgressMultiplier",IgnoreStatusConditional,
            givenStatus);
    }
}
