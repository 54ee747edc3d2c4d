/// <summary>
/// Cursed item that adds 20% damage and raises gold store prices through a 0.5 multiplicative cost
/// mod. Activation applies the damage mod and applies the price mod to every skill and item
/// currently in the store. It also subscribes to both store spawn events so that later items get
/// the mod too. Deactivation removes the mod from the current items and unsubscribes. Items priced
/// in platinum are skipped.
/// </summary>
public class DamageUpStorePriceUp : Item {

    public DamageUpStorePriceUp(){

        ID =  staticID;

        category = Item.Category.Offense;
        isCursed = true;

        damageMod = new NumVarStatMod(ID, 0.2f, 10, VarStatModType.Multiplicative, false, false);

        costMod = new NumVarStatMod(ID, 0.5f, 10, VarStatModType.Multiplicative, false, false);

    }

    NumVarStatMod damageMod;
    NumVarStatMod costMod;

    public override void Activate(){

        SetEventHandlers(true);

    }

    public override void Deactivate(){
    
        SetEventHandlers(false);
    
    }

    private void SetEventHandlers(bool givenStatus){

        ApplyDamageMod(givenStatus);

        ApplyPriceModToCurrentItems(givenStatus);

        // Unsubscribing before subscribing keeps a single handler per event.
        SkillStoreItem.spawnEventHandlers -= OnItemSpawn;
        ItemStoreItem.spawnEventHandlers -= OnItemSpawn;

        if (givenStatus == true){
            SkillStoreItem.spawnEventHandlers += OnItemSpawn;
            ItemStoreItem.spawnEventHandlers += OnItemSpawn;

        }

    }

    private void ApplyDamageMod(bool givenStatus){

        StatManager.ModifyAllStatData(damageMod, parentSkillCategory, "damage", IgnoreStatusConditional, givenStatus);

    }

    private void ApplyPriceModToCurrentItems(bool givenStatus){

        // Walks both current-store lists so items already on sale are updated, not only newly
        // spawned ones.
        for (int i = 0; i < SkillStoreItem.currentSkills.Count; i++)
            ApplyPriceModToItem(SkillStoreItem.currentSkills[i], givenStatus);

        for (int i = 0; i < ItemStoreItem.currentItems.Count; i++)
            ApplyPriceModToItem(ItemStoreItem.currentItems[i], givenStatus);



    }

    private void OnItemSpawn(StoreItem givenItem){

        // Spawned items only ever have the mod added; it is taken off them through the
        // current-item lists on deactivation.
        ApplyPriceModToItem(givenItem, true);


    }

    private void ApplyPriceModToItem(StoreItem givenItem, bool givenStatus){

        if (givenItem.usePlatinumCost)
            return;

        givenItem.costStat.Modify(costMod, givenStatus);
        // Refreshes the item's price after its cost stat changes.
        givenItem.UpdatePrice();

    }

    public static string staticID =  "DamageUpStorePriceUp";
}
