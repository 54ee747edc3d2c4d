/// <summary>
/// Gives +10% damage and +15% move speed as multiplicative mods, but only in co-op with more than
/// one active player and when every player holds this item. SetEventHandlers checks the condition
/// at once and subscribes OnInventoryChange to each active player's inventory. On removal it strips
/// the mods and the bar entry. OnInventoryChange recomputes readiness, refreshes the bar, and adds
/// or removes mods only when readiness differs from itemActive.
/// </summary>
public class BuffWithFriendship : Item {

    public BuffWithFriendship(){

        ID =  staticID;

        category = Item.Category.Offense;
        notForSale = true;

        damageMod = new NumVarStatMod(ID, 0.10f, 10, VarStatModType.Multiplicative, false, false);
        speedMod = new NumVarStatMod(ID, 0.15f, 10, VarStatModType.Multiplicative, false, false);

    }

    NumVarStatMod damageMod;
    NumVarStatMod speedMod;

    public override void Activate(){

       SetEventHandlers(true);

    }

    public override void Deactivate(){
    
        SetEventHandlers(false);
    
    }


    private void SetEventHandlers(bool givenStatus){

        // Resetting itemActive makes the immediate OnInventoryChange apply the mods whenever the
        // condition already holds, because readiness then differs from false.
        itemActive = false;

        if (givenStatus == true)
            OnInventoryChange();
        else{

            ApplyMods(false);

            RemoveFromItemBar();

        }


        foreach(Player playerToCheck in GameController.activePlayers){

            if (playerToCheck == null){continue;}

            // Removing before adding keeps a single subscription per inventory across repeated
            // calls.
            playerToCheck.inventory.inventoryChangeEventHandler -= OnInventoryChange;


            if (givenStatus == true)
                playerToCheck.inventory.inventoryChangeEventHandler += OnInventoryChange;

        }


    }

    bool itemReady;
    bool itemActive;

    void OnInventoryChange(){

        itemReady = (GameController.coopOn == true && GameController.activePlayers.Length > 1 && Inventory.AllPlayersHaveItem(ID));

        if (itemReady == true)
            UpdateItemBar(ItemStatusBar.ItemState.Active);
        else
            UpdateItemBar(ItemStatusBar.ItemState.Disabled);


        // With the state unchanged, only the bar is refreshed and the mods are not added or
        // removed again.
        if (itemReady == itemActive){return;}

        itemActive = itemReady;

        ApplyMods(itemActive);

    }

    public void ApplyMods(bool givenStatus){

        if (parentEntity == null){return;}

        parentEntity.movement.moveSpeedStat.Modify(speedMod, givenStatus);

        StatManager.ModifyAllStatData(damageMod, parentSkillCategory, "damage", IgnoreStatusConditional, givenStatus);


    }

    public static string staticID =  "BuffWithFriendship";
}
