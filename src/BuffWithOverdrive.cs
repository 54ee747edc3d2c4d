/// <summary>
/// Applies +8% damage and +16% move speed as multiplicative mods while the owning player's
/// overdrive is ready, and shows the bar as Active during that time. SetEventHandlers subscribes
/// OnOverdriveEvent and calls it once with the current overdriveReady, so the state is correct from
/// pickup. Deactivate unsubscribes, strips the mods and removes the bar entry.
/// </summary>
public class BuffWithOverdrive : Item {

    public BuffWithOverdrive(){

        ID =  staticID;

        category = Item.Category.Offense;

        damageMod = new NumVarStatMod(ID, damageIncrease, 10, VarStatModType.Multiplicative, false, false);
        speedMod = new NumVarStatMod(ID, moveSpeedIncrease, 10, VarStatModType.Multiplicative, false, false);


    }

    NumVarStatMod damageMod;
    NumVarStatMod speedMod;

    float damageIncrease = 0.08f;
    float moveSpeedIncrease = 0.16f;


    public override void Activate(){

        SetEventHandlers(true);

    }

    public override void Deactivate(){
    
        SetEventHandlers(false);
        SetModStatus(false);

        RemoveFromItemBar();
    
    }

    private void SetEventHandlers(bool givenStatus){

        if (SetParentAsPlayer() == false){return;}

        // Unsubscribing first keeps repeated activation from registering the handler twice.
        parentPlayer.overdriveEventHandlers -= OnOverdriveEvent;

        if (givenStatus == true){

            parentPlayer.overdriveEventHandlers += OnOverdriveEvent;

            OnOverdriveEvent(parentPlayer.overdriveReady);

        }
    }

    /// <summary>
    /// Only ready decides whether the mods are on and which bar state is shown.
    /// </summary>
    private void OnOverdriveEvent(bool ready, bool timedOut = false){

        SetModStatus(ready);

        if (ready == true)
            UpdateItemBar(ItemStatusBar.ItemState.Active);
        else
            UpdateItemBar(ItemStatusBar.ItemState.Disabled);

    }

    private void SetModStatus(bool givenStatus){

        if (parentPlayer == null){return;}

        parentPlayer.movement.moveSpeedStat.Modify(speedMod, givenStatus);

        StatManager.ModifyAllStatData(damageMod, parentSkillCategory, "damage", IgnoreStatusConditional, givenStatus);


    }

    public static string staticID =  "BuffWithOverdrive";
}
