/// <summary>
/// Base for items that raise skill damage of one element. It puts a multiplicative modifier, 0.12
/// by default, on the damage field of each stat entry in the owner's skill category that
/// AppliedCondition accepts. The condition skips entries whose ID contains Status and keeps those
/// whose element field names this item's element, or whose sub-element field does when
/// useSubElement is set. The subclasses at the end only fix the ID and element.
/// </summary>
public class ElementalDamageUp : Item {

    #region ELEMENTAL_DAMAGE_UP
    protected const string eleFieldStr = "elementType";
    protected const string subEleFieldStr = "subElementType";

    protected ElementType element;
    protected NumVarStatMod damageMod;
    protected string elementStr;
    protected string calcFieldStr;
    /// <summary>
    /// False unless a subclass sets it; it is read again on each SetModStatus call.
    /// </summary>
    protected bool useSubElement;

    public ElementalDamageUp(string givenID, ElementType givenElement, float givenIncrease = 0.12f) {
        ID = givenID;
        category = Category.Offense;
        element = givenElement;
        elementStr = element.ToString();
        damageMod = new NumVarStatMod(ID, givenIncrease, 10, VarStatModType.Multiplicative, false, false);
    }

    public override void Activate() {
        SetModStatus(true);
    }

    public override void Deactivate() {
        SetModStatus(false);
    }

    public virtual void SetModStatus(bool givenStatus) {
        // This is set before ModifyAllStatData so that AppliedCondition reads the right field name
        // when it is called back.
        calcFieldStr = useSubElement ? subEleFieldStr : eleFieldStr;
        StatManager.ModifyAllStatData(damageMod, parentSkillCategory, "damage", AppliedCondition, givenStatus);
    }

    /// <summary>
    /// Example: for FireDamageUp, an entry with elementType Fire and an ID without Status is
    /// modified, while a Fire entry whose ID contains Status is not.
    /// </summary>
    public virtual bool AppliedCondition(StatData givenStatData) {
        // Don't modify status effects
        return (!givenStatData.GetValue<string>("ID").Contains("Status")  && givenStatData.GetValue<string>(calcFieldStr) == elementStr);
    }
    #endregion
}

#region INHERITED_CLASSES
public class FireDamageUp : ElementalDamageUp {
    public static string staticID = "FireDamageUp";
    public FireDamageUp() : base(staticID, ElementType.Fire) {}
}
public class AirDamageUp : ElementalDamageUp {
    public static string staticID = "AirDamageUp";
    public AirDamageUp() : base(staticID, ElementType.Air) { }
}
public class EarthDamageUp : ElementalDamageUp {
    public static string staticID = "EarthDamageUp";
    public EarthDamageUp() : base(staticID, ElementType.Earth) { }
}
public class LightningDamageUp : ElementalDamageUp {
    public static string staticID = "LightningDamageUp";
    public LightningDamageUp() : base(staticID, ElementType.Lightning) { }
}
public class WaterDamageUp : ElementalDamageUp {
    public static string staticID = "WaterDamageUp";
    public WaterDamageUp() : base(staticID, ElementType.Water) { }
}
#endregion
