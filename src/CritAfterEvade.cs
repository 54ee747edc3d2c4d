/*
 * Headgear item that overrides the owner's critical hit chance to 1 for three seconds after an
 * evade, and shows that window on the item bar. It subscribes OnEvadeEvent to the owner's health
 * evade event. Each evade starts StartCritBuff, which starts the stopwatch, applies the mod, waits
 * frame by frame until the stopwatch stops, then removes the mod. The stopwatch's running flag
 * tells a newly started coroutine whether a buff is already in progress.
 */
using System.Collections;
using UnityEngine;

public class CritAfterEvade : HeadgearItem {

    public CritAfterEvade(){

        ID =  staticID;
        category = Item.Category.Offense;

        // The mask prefab is static, so it is loaded once and reused by later instances.
        if (maskPrefab == null)        
            maskPrefab = ChaosBundle.Get("Assets/Prefabs/Headgear/KitsuneMask.prefab");

        headgearPrefab = maskPrefab;


        critMod = new NumVarStatMod(ID, 1f, 10, VarStatModType.Override, false, false);


    }

    ChaosQuickStopwatch durationStopwatch = new ChaosQuickStopwatch(3f);
    static GameObject maskPrefab;
    NumVarStatMod critMod;

    bool itemHeld;

    public override void Activate(){

        base.Activate();

        SetEventHandlers(true);

    }

    public override void Deactivate(){

        base.Deactivate();

        SetEventHandlers(false);
    
    }

    private void SetEventHandlers(bool givenStatus){

        if (parentEntity == null){return;}

        itemHeld = givenStatus;

        SetItemBarStatus();

        parentEntity.health.evadeEventHandlers -= OnEvadeEvent;

        if (givenStatus == true){

            parentEntity.health.evadeEventHandlers += OnEvadeEvent;

        }
    }

    private void SetItemBarStatus(){


        if (!itemHeld){
            RemoveFromItemBar();

            return;
        }

        // The bar shows Active while the buff's stopwatch runs and Ready otherwise.
        if (durationStopwatch.IsRunning)
            UpdateItemBar(ItemStatusBar.ItemState.Active);
        else
            UpdateItemBar(ItemStatusBar.ItemState.Ready);


    }

    private void OnEvadeEvent(){

        if (parentEntity != null)
            parentEntity.StartCoroutine(StartCritBuff());

    }

    IEnumerator StartCritBuff(){

        // An evade during a running buff starts no second buff and does not reapply the mod; it
        // only sets the running flag again and exits.
        if (durationStopwatch.IsRunning){
            durationStopwatch.IsRunning = true;

            yield break;

        }

        durationStopwatch.IsRunning = true;
        SetItemBarStatus();



        ApplyMod(true);

        while (durationStopwatch.IsRunning){

            yield return null;
        }

        // The bar is refreshed after the stopwatch stops, so it returns to Ready before the mod is
        // removed.
        SetItemBarStatus();
        ApplyMod(false);

        yield break;



    }

    void ApplyMod(bool givenStatus){

        StatManager.ModifyAllStatData(critMod, parentSkillCategory, "criticalHitChance", IgnoreStatusConditional, givenStatus);

    }

    public static string staticID =  "CritAfterEvade";
}
