/// <summary>
/// Lets the owning player buy a store item they can't afford by taking the gold shortfall as health
/// damage. On a balance check for an unaffordable item, the item's cost is overridden down to the
/// current gold balance and the difference is dealt to the player. When that item is bought, the
/// override is removed.
/// </summary>
public class BuyWithHP : Item {

    public BuyWithHP(){

        ID =  staticID;

        category = Item.Category.Misc;

        costMod = new NumVarStatMod(ID, 0f, 10, VarStatModType.Override, false, false);


    }

    NumVarStatMod costMod;
    StoreItem boughtItem;

    int goldDiff;

    public override void Activate(){

        SetEventHandlers(true);

    }

    public override void Deactivate(){
    
        SetEventHandlers(false);
    
    }

    private void SetEventHandlers(bool givenStatus){

        if (SetParentAsPlayer() == false){return;}


        StoreItem.globalBuyEventHandlers -= OnBuyEvent;
        StoreItem.globalBalanceCheckEventHandlers -= OnBalanceCheck;


        if (givenStatus == true){

            StoreItem.globalBuyEventHandlers += OnBuyEvent;
            StoreItem.globalBalanceCheckEventHandlers += OnBalanceCheck;

        }


    }

    public void OnBalanceCheck(Player givenPlayer, StoreItem givenItem){

        // Skips other players, the item already handled, and any item the gold balance already
        // covers.
        if (givenPlayer != parentPlayer || givenItem == boughtItem || Player.goldWallet.balance >= givenItem.Cost){return;}

        goldDiff = givenItem.Cost - Player.goldWallet.balance;

        // Cost minus shortfall equals the balance: a cost of 100 with a balance of 70 gives a
        // shortfall of 30 and an override of 70, so the player spends all 70 gold and takes 30
        // damage.
        costMod.modValue = givenItem.Cost - goldDiff;

        givenItem.costStat.AddMod(costMod);

        AttackInfo spendInfo = new AttackInfo();

        spendInfo.skillID = staticID;
        spendInfo.damage = goldDiff;

        parentPlayer.health.TakeDamage(spendInfo, null);

        // Remembering the item makes later balance checks on it return early, so the damage is
        // dealt once for this item.
        boughtItem = givenItem;


    }

    public void OnBuyEvent(Player givenPlayer, StoreItem givenItem){

        if (givenPlayer == parentPlayer && givenItem == boughtItem)
            givenItem.costStat.RemoveMod(costMod);

    }



    public static string staticID =  "BuyWithHP";
}
