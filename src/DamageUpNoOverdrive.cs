/*
 * Cursed item that raises damage by 20% (multiplicative) and overrides overdriveProgressMultiplier
 * to 0 for the owner's skill category. Both mods sit in one dictionary, so a single StatManager
 * call adds or removes them together.
 */
using System.Collections.Generic;

public class DamageUpNoOverdrive : Item {

    public DamageUpNoOverdrive(){

        ID =  staticID;
        category = Item.Category.Offense;

        isCursed = true;


        modDict = new Dictionary<string, NumVarStatMod>{ {"damage", new NumVarStatMod(ID, 0.2f, 10, VarStatModType.Multiplicative, false, false)}, { "overdriveProgressMultiplier", new NumVarStatMod(ID, 0f, 10, VarStatModType.Override, false, false) }};
    }

    Dictionary<string, NumVarStatMod> modDict;

    public override void Activate(){

        SetModStatus(true);

    }

    public override void Deactivate(){
    
        SetModStatus(false);
    
    }

    private void SetModStatus(bool givenStatus){

        StatManager.ModifyAllStatData(modDict, parentSkillCategory, IgnoreStatusConditional, givenStatus);


    }

    public static string staticID =  "DamageUpNoOverdrive";
}
