/// <summary>
/// Base for items that add a flat amount to one status level field (burnLevel, slowLevel,
/// poisonLevel or shockLevel) on the stat entries in the owner's skill category. The constructor
/// maps the element to the field name once, and SetModStatus applies or withdraws the additive
/// modifier.
/// </summary>
public class ElementalStatusLevelUp : Item {

    #region ELEMENTAL_STATUS_LEVEL_UP
    private ElementType element;
    private string statusLevelStr;
    private NumVarStatMod statusLevelUpMod;

    /// <summary>
    /// givenLevelInc defaults to 1 and becomes the modifier value.
    /// </summary>
    public ElementalStatusLevelUp(string givenID, ElementType givenElement, int givenLevelInc = 1) {
        ID = givenID;
        category = Category.Offense;
        element = givenElement;
        statusLevelStr = ElementToStatusLevel(element);
        statusLevelUpMod = 
            new NumVarStatMod(ID, givenLevelInc, 10, VarStatModType.Additive, false, false);
    }

    /// <summary>
    /// Water and any other unlisted element map to an empty field name.
    /// </summary>
    private string ElementToStatusLevel(ElementType element) {
        switch(element) {
            case ElementType.Fire:
                return "burnLevel";
            case ElementType.Air:
                return "slowLevel";
            case ElementType.Earth:
                return "poisonLevel";
            case ElementType.Lightning:
                return "shockLevel";
        }

        return string.Empty;
    }

    public override void Activate() {
        SetModStatus(true);
    }

    public override void Deactivate() {
        SetModStatus(false);
    }

    private void SetModStatus(bool givenStatus) {
        // Which entries change is decided by IgnoreStatusConditional.
        StatManager.ModifyAllStatData(statusLevelUpMod, parentSkillCategory, statusLevelStr, IgnoreStatusConditional, givenStatus);
    }
    #endregion
}

#region INHERITED_CLASSES
/// <summary>
/// PoisonLevelUp adds 2 levels; BurnLevelUp and ShockLevelUp add 1.
/// </summary>
public class BurnLevelUp : ElementalStatusLevelUp {
    public static string staticID = "BurnLevelUp";
    public BurnLevelUp() : base(staticID, ElementType.Fire, 1) { }
}

public class PoisonLevelUp : ElementalStatusLevelUp {
    public static string staticID = "PoisonLevelUp";
    public PoisonLevelUp() : base(staticID, ElementType.Earth, 2) { }
}

public class ShockLevelUp : ElementalStatusLevelUp {
    public static string staticID = "ShockLevelUp";
    public ShockLevelUp() : base(staticID, ElementType.Lightning, 1) { }
}
#endregion
