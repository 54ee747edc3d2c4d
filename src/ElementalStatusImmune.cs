/*
 * Base for items that switch on one status immunity flag on the owner's health while active: Fire
 * sets ignoreBurn, Air ignoreSlow, Earth ignorePoison, Lightning ignoreShock and Water
 * ignoreFrozenState. The five subclasses at the end each fix the ID and element.
 */
using UnityEngine;

public class ElementalStatusImmune : Item {

    private ElementType element;

    /// <summary>
    /// givenElement picks which flag SetStatus writes.
    /// </summary>
    public ElementalStatusImmune(string givenID, ElementType givenElement) {
        ID = givenID;
        category = Category.Defense;
        element = givenElement;
    }

    public override void Activate() {
        SetStatus(true);
    }

    public override void Deactivate() {
        SetStatus(false);
    }

    private void SetStatus(bool givenStatus) {
        if(parentEntity == null) {
            return;
        }

        // The flag is assigned givenStatus directly rather than counted, so deactivating clears it
        // even if it was already set before activation.
        switch(element) {
            case ElementType.Fire:
                parentEntity.health.ignoreBurn = givenStatus;
                break;
            case ElementType.Air:
                parentEntity.health.ignoreSlow = givenStatus;
                break;
            case ElementType.Earth:
                parentEntity.health.ignorePoison = givenStatus;
                break;
            case ElementType.Lightning:
                parentEntity.health.ignoreShock = givenStatus;
                break;
            case ElementType.Water:
                parentEntity.health.ignoreFrozenState = givenStatus;
                break;
            // Any other element, such as Chaos, changes nothing.
            default:
                break;
        }
    }
}

#region INHERITED_CLASSES
public class BurnImmune : ElementalStatusImmune {
    public static string staticID = "BurnImmune";
    public BurnImmune() : base(staticID, ElementType.Fire) { }
}

public class SlowImmune : ElementalStatusImmune {
    public static string staticID = "SlowImmune";
    public SlowImmune() : base(staticID, ElementType.Air) { }
}

public class PoisonImmune : ElementalStatusImmune {
    public static string staticID = "PoisonImmune";
    public PoisonImmune() : base(staticID, ElementType.Earth) { }
}

public class ShockImmune : ElementalStatusImmune {
    public static string staticID = "ShockImmune";
    public ShockImmune() : base(staticID, ElementType.Lightning) { }
}

public class FreezeImmune : ElementalStatusImmune {
    public static string staticID = "FreezeImmune";
    public FreezeImmune() : base(staticID, ElementType.Water) { }
}
#endregion
