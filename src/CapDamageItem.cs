/// <summary>
/// Sets the owner's damage cap stat, by override, to 10% of its modified health value. The cap is
/// kept in step as the health stat changes: OnHealthChange recomputes the value and reapplies the
/// mod.
/// </summary>
public class CapDamageItem : Item {

    public CapDamageItem(){

        ID =  staticID;
        category = Item.Category.Defense;

        capDamageMod = new NumVarStatMod(ID, -1, 10, VarStatModType.Override, false, false);
    }

    NumVarStatMod capDamageMod;
    float healthPercentCap = 0.1f;

    public override void Activate(){

        SetModStatus(true);

    }

    public override void Deactivate(){
    
        SetModStatus(false);
    
    }

    private void SetModStatus(bool givenStatus){

        if (parentEntity == null){return;}

        ApplyMod(givenStatus);


        // Unsubscribing first keeps a single handler after repeated activation.
        parentEntity.health.healthStat.statChangedEventHandlers -= OnHealthChange;

        if (givenStatus == true){

            parentEntity.health.healthStat.statChangedEventHandlers += OnHealthChange;


        }
    }

    void OnHealthChange(){

        if (parentEntity != null)
            ApplyMod(true);


    }

    void ApplyMod(bool givenStatus){

        if (givenStatus == true)
            capDamageMod.modValue = (int)(healthPercentCap * parentEntity.health.healthStat.ModifiedValue);

        parentEntity.health.damageCapStat.Modify(capDamageMod, givenStatus);



    }

    public static string staticID =  "CapDamageItem";
}
