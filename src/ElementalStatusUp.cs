/// <summary>
/// Base for items that add a flat chance to one status chance field on the skill stat entries in
/// the owner's category: Fire burnChance, Air slowChance, Earth poisonChance, Lightning shockChance
/// and Water freezeChance. The modifier is built once and is applied or withdrawn only when the
/// owner can be set as a player.
/// </summary>
public class ElementalStatusUp : Item {

    #region ELEMENTAL_STATUS_UP
    private ElementType element;
    private string statusEffectStr;
    private NumVarStatMod statusEffectUpMod;

    /// <summary>
    /// givenValue defaults to 0.0625 and becomes the additive modifier value.
    /// </summary>
    public ElementalStatusUp(string givenID, ElementType givenElement, float givenValue = 0.0625f) {
        ID = givenID;
        category = Category.Offense;
        element = givenElement;
        statusEffectStr = ElementToStatusEffect(element);
        statusEffectUpMod =
            new NumVarStatMod(ID, givenValue, 10, VarStatModType.Additive, false, false);
    }

    private string ElementToStatusEffect(ElementType element) {
        switch(element) {
            case ElementType.Fire:
                return "burnChance";
            case ElementType.Air:
                return "slowChance";
            case ElementType.Earth:
                return "poisonChance";
            case ElementType.Lightning:
                return "shockChance";
            case ElementType.Water:
                return "freezeChance";
        }

        // Unlisted elements, such as Chaos, map to an empty field name.
        return string.Empty;
    }

    public override void Activate() {
        SetModStatus(true);
    }

    public override void Deactivate() {
        SetModStatus(false);
    }

    private void SetModStatus(bool givenStatus) {
        // When SetParentAsPlayer fails, nothing is applied or withdrawn.
        if(SetParentAsPlayer()) {
            // The field was chosen by element in the constructor, and IgnoreStatusConditional
            // selects which entries change.
            StatManager.ModifyAllStatData(statusEffectUpMod, parentSkillCategory, statusEffectStr, IgnoreStatusConditional, 
                                      givenStatus);
        }
    }
    #endregion
}

#region INHERITED_CLASSES
/// <summary>
/// SlowChanceUp adds 0.1; the other four add 0.0625.
/// </summary>
public class BurnChanceUp : ElementalStatusUp {
    public static string staticID = "BurnChanceUp";
    public BurnChanceUp() : base(staticID, ElementType.Fire, 0.0625f) { }
}

public class SlowChanceUp : ElementalStatusUp {
    public static string staticID = "SlowChanceUp";
    public SlowChanceUp() : base(staticID, ElementType.Air, 0.1f) { }
}

public class PoisonChanceUp : ElementalStatusUp {
    public static string staticID = "PoisonChanceUp";
    public PoisonChanceUp() : base(staticID, ElementType.Earth, 0.0625f) { }
}

public class ShockChanceUp : ElementalStatusUp {
    public static string staticID = "ShockChanceUp";
    public ShockChanceUp() : base(staticID, ElementType.Lightning, 0.0625f) { }
}

public class FreezeChanceUp : ElementalStatusUp {
    public static string staticID = "FreezeChanceUp";
    public FreezeChanceUp() : base(staticID, ElementType.Water, 0.0625f) { }
}
#endregion
