/// <summary>
/// Adds a 20% multiplicative damage mod while the owner's health is at or below the low-health
/// blink threshold of the player status bar. The constructor configures ModWithHP with a
/// LessThanEquals comparison and that threshold. The ActivatePowerup and DeactivatePowerup
/// overrides apply or remove the mod and switch the item bar between Active and Disabled.
/// </summary>
public class DamageUpAtLowHealth : ModWithHP {

    public DamageUpAtLowHealth(){

        ID =  staticID;
        category = Item.Category.Offense;

        comparisonType = IntComparisonType.LessThanEquals;
        HPThreshold = PlayerStatusBar.healthBlinkThreshold;

        statMod = new NumVarStatMod(ID, 0.2f, 10, VarStatModType.Multiplicative, false, false);
    }

    public override void Activate(){

        // The bar is set to Disabled before base.Activate, so it shows that state until the
        // powerup turns on.
        UpdateItemBar(ItemStatusBar.ItemState.Disabled);

        base.Activate();

    }

    public override void Deactivate(){

        base.Deactivate();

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

        StatManager.ModifyAllStatData(statMod, parentSkillCategory, "damage", IgnoreStatusConditional, givenStatus);

    }
    public static string staticID =  "DamageUpAtLowHealth";
}
