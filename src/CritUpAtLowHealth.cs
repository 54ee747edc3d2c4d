/// <summary>
/// Adds 0.25 to critical hit chance while the owner's health is at or below the low-health blink
/// threshold of the player status bar. The constructor configures ModWithHP with a LessThanEquals
/// comparison and that threshold. The ActivatePowerup and DeactivatePowerup overrides apply or
/// remove the stat mod and switch the item bar between Active and Disabled.
/// </summary>
public class CritUpAtLowHealth : ModWithHP {

    public CritUpAtLowHealth(){

        ID =  staticID;
        category = Item.Category.Offense;

        comparisonType = IntComparisonType.LessThanEquals;
        HPThreshold = PlayerStatusBar.healthBlinkThreshold;

        statMod = new NumVarStatMod(ID, 0.25f, 10, VarStatModType.Additive, false, false);
    }

    public override void Activate(){

        // The bar is set to Disabled before base.Activate, so it shows that state until the
        // powerup turns on.
        UpdateItemBar(ItemStatusBar.ItemState.Disabled);

        base.Activate();

    }

    public override void Deactivate(){

        base.Deactivate();

        // RemoveFromItemBar runs after base.Deactivate, so the bar entry is cleared last.
        RemoveFromItemBar();

    }
    public override void ActivatePowerup(){
        base.ActivatePowerup();

        SetModStatus(true);

        UpdateItemBar(ItemStatusBar.ItemState.Active);



    }

    public override void DeactivatePowerup(){
        base.DeactivatePowerup();

        SetModStatus(false);

        UpdateItemBar(ItemStatusBar.ItemState.Disabled);

    }

    private void SetModStatus(bool givenStatus){

        StatManager.ModifyAllStatData(statMod, parentSkillCategory, "criticalHitChance", IgnoreStatusConditional, givenStatus);

    }
    public static string staticID =  "CritUpAtLowHealth";
}
