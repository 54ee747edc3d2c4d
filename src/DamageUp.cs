/// <summary>
/// Adds an 8% multiplicative damage mod for the owner's skill category while held. Activate adds
/// and Deactivate removes the same mod object through SetModStatus.
/// </summary>
public class DamageUp : Item {

    public DamageUp(){

        ID =  staticID;
        category = Item.Category.Offense;

        damageMod = new NumVarStatMod(ID, 0.08f, 10, VarStatModType.Multiplicative, false, false);
    }

    NumVarStatMod damageMod;

    public override void Activate(){

        SetModStatus(true);

    }

    public override void Deactivate(){
    
        SetModStatus(false);
    
    }

    private void SetModStatus(bool givenStatus){

        StatManager.ModifyAllStatData(damageMod, parentSkillCategory, "damage", IgnoreStatusConditional, givenStatus);

    }

    public static string staticID =  "DamageUp";
}
