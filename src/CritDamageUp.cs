/// <summary>
/// Adds 0.5 to criticalDamageModifier for the owner's skill category while held. Activate adds and
/// Deactivate removes the same mod object through SetModStatus.
/// </summary>
public class CritDamageUp : Item {

    public CritDamageUp(){

        ID =  staticID;

        category = Item.Category.Offense;

        critDmgMod = new NumVarStatMod(ID, 0.5f, 10, VarStatModType.Additive, false, false);

    }

    NumVarStatMod critDmgMod;

    public override void Activate(){

        SetModStatus(true);

    }

    public override void Deactivate(){
    
        SetModStatus(false);
    
    }

    private void SetModStatus(bool givenStatus){

        StatManager.ModifyAllStatData(critDmgMod, parentSkillCategory, "criticalDamageModifier", IgnoreStatusConditional, givenStatus); 


    }


    public static string staticID =  "CritDamageUp";
}
