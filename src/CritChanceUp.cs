/// <summary>
/// Adds a flat 0.08 to critical hit chance for the owner's skill category while held. Activate and
/// Deactivate both call SetModStatus, with true and false. SetModStatus is virtual, so subclasses
/// can replace how the mod is applied.
/// </summary>
public class CritChanceUp : Item {

    public CritChanceUp(){

        ID =  staticID;
        category = Item.Category.Offense;

        critMod = new NumVarStatMod(ID, 0.08f, 10, VarStatModType.Additive, false, false);
    }

    protected NumVarStatMod critMod;


    public override void Activate(){

        SetModStatus(true);

    }

    public override void Deactivate(){
    
        SetModStatus(false);
    
    }

    public virtual void SetModStatus(bool givenStatus){

        StatManager.ModifyAllStatData(critMod, parentSkillCategory, "criticalHitChance", IgnoreStatusConditional, givenStatus);

    }

    public static string staticID =  "CritChanceUp";
}
