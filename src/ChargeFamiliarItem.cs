/*
 * Spawns a charge familiar of a fixed element beside the owning player while the item is held, and
 * removes it on deactivation. Five subclasses supply only an ID and an element to the base
 * constructor. Activate instantiates the prefab at the player's position, links it to the player,
 * and adds it to the player's summons list, which also becomes its do-not-target list. Deactivate
 * takes it off that list and then either queues its Dead state or destroys its object.
 */
using UnityEngine;

public class ChargeFamiliarItem : Item {

    public ChargeFamiliarItem(string givenID, ElementType givenElement){

        ID =  givenID;
        category = Item.Category.Misc;

        currentElement = givenElement;

    }

    ChargeFamiliar currentFamiliar;
    ElementType currentElement;

    public override void Activate(){

        if (SetParentAsPlayer() == false){return;}

        currentFamiliar = Globals.ChaosInst<ChargeFamiliar>(ChargeFamiliar.Prefab, null, parentPlayer.transform.position, Quaternion.identity);

        // Prefixing the player's object name tells each player's familiar apart.
        currentFamiliar.gameObject.name = parentPlayer.gameObject.name + currentFamiliar.gameObject.name;
        currentFamiliar.parentEntity = parentPlayer;
        currentFamiliar.parentTransform = parentPlayer.hurtBoxTransform;

        parentPlayer.playerSummonsList.Add(currentFamiliar.gameObject);
        // The do-not-target list is the player's summons list, which now includes this familiar as
        // well.
        currentFamiliar.doNotTargetList = parentPlayer.playerSummonsList;

        currentFamiliar.HandleElement(currentElement);

    }

    public override void Deactivate(){

        // Nothing to remove if no familiar was spawned or the owner isn't a player.
        if (currentFamiliar == null || SetParentAsPlayer() == false){return;}

        parentPlayer.playerSummonsList.Remove(currentFamiliar.gameObject);

        // A familiar that has a Dead state goes through it; any other familiar has its object
        // destroyed at once.
        if (currentFamiliar.fsm != null && currentFamiliar.fsm.HasState("Dead"))
            currentFamiliar.fsm.QueueChangeState("Dead");
        else
            GameObject.Destroy(currentFamiliar.gameObject);

    }


}

public class FireChargeFamiliarItem : ChargeFamiliarItem {

    /// <summary>
    /// Each subclass only fixes the ID and element; this one uses Fire.
    /// </summary>
    public FireChargeFamiliarItem() : base(staticID, ElementType.Fire) {}
    public static string staticID =  "FireChargeFamiliarItem";

}

public class AirChargeFamiliarItem : ChargeFamiliarItem {

    public AirChargeFamiliarItem() : base(staticID, ElementType.Air) {}
    public static string staticID =  "AirChargeFamiliarItem";

}

public class EarthChargeFamiliarItem : ChargeFamiliarItem {

    public EarthChargeFamiliarItem() : base(staticID, ElementType.Earth) {}
    public static string staticID =  "EarthChargeFamiliarItem";

}

public class LightningChargeFamiliarItem : ChargeFamiliarItem {

    public LightningChargeFamiliarItem() : base(staticID, ElementType.Lightning) {}
    public static string staticID =  "LightningChargeFamiliarItem";

}

public class WaterChargeFamiliarItem : ChargeFamiliarItem {

    public WaterChargeFamiliarItem() : base(staticID, ElementType.Water) {}
    public static string staticID =  "WaterChargeFamiliarItem";

}
