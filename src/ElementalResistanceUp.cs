/// <summary>
/// Base for items that put a multiplicative modifier of -0.25 on the owner's per-element modifier
/// stat for one element while active. The six subclasses at the end each fix the ID and element.
/// The same modifier instance is passed to Modify with true on Activate and false on Deactivate.
/// </summary>
public class ElementalResistanceUp : Item {

    private ElementType element;
    private NumVarStatMod resistMod;

    //Current elements: Fire, Air, Earth, Lightning, Water, Chaos
    public ElementalResistanceUp(string givenID, ElementType givenElement) {
        ID = givenID;
        category = Category.Defense;
        element = givenElement;
        resistMod = new NumVarStatMod(ID, -0.25f, 10, VarStatModType.Multiplicative, false, false);
    }

    public override void Activate() {
        SetModStatus(true);
    }

    public override void Deactivate() {
        SetModStatus(false);
    }

    private void SetModStatus(bool givenStatus) {
        if(parentEntity != null && parentEntity.health != null) {
            // The element must be a key of elemModDict, since the Dictionary indexer throws
            // KeyNotFoundException otherwise. With no owner or no health, nothing happens.
            parentEntity.health.elemModDict[element].Modify(resistMod, givenStatus);
        }
    }
}

#region INHERITED_CLASSES
public class FireResistanceUp : ElementalResistanceUp {
    public static string staticID = "FireResistanceUp";
    public FireResistanceUp() : base(staticID, ElementType.Fire) { }
}
public class AirResistanceUp : ElementalResistanceUp {
    public static string staticID = "AirResistanceUp";
    public AirResistanceUp() : base(staticID, ElementType.Air) { }
}
public class EarthResistanceUp : ElementalResistanceUp {
    public static string staticID = "EarthResistanceUp";
    public EarthResistanceUp() : base(staticID, ElementType.Earth) { }
}
public class LightningResistanceUp : ElementalResistanceUp {
    public static string staticID = "LightningResistanceUp";
    public LightningResistanceUp() : base(staticID, ElementType.Lightning) { }
}
public class WaterResistanceUp : ElementalResistanceUp {
    public static string staticID = "WaterResistanceUp";
    public WaterResistanceUp() : base(staticID, ElementType.Water) { }
}
public class ChaosResistanceUp : ElementalResistanceUp {
    public static string staticID = "ChaosResistanceUp";
    public ChaosResistanceUp() : base(staticID, ElementType.Chaos) { }
}
#endregion
