/*
 * Grants multiplicative move speed (+0.25) and skill-category damage (+0.15) mods after the player
 * goes a stretch without taking damage, and strips them on the next hit. Activate subscribes
 * OnTakeDamage and starts a per-frame coroutine on the player. Damage clears buffActive, removes
 * the mods and restarts noDamageTimer. The coroutine reapplies the mods once that timer reports it
 * is not running. The activated and buffActive flags are shared state: activated ends the loop,
 * and buffActive keeps the mods from being added every frame.
 */
using System.Collections;

public class BuffOnTakeNoDamage : Item {

    public BuffOnTakeNoDamage(){

        category = Item.Category.Offense;
        ID =  staticID;

        moveSpeedMod = new NumVarStatMod(ID, moveSpeedIncrease, 10, VarStatModType.Multiplicative, false, false);
        damageUpMod = new NumVarStatMod(ID, damageIncrease, 10, VarStatModType.Multiplicative, false, false);

        // Field initializers run before the constructor body, so noDamageThreshold is already 10
        // here.
        noDamageTimer = new ChaosQuickStopwatch(noDamageThreshold);
    }

    protected NumVarStatMod moveSpeedMod;
    protected float moveSpeedIncrease = 0.25f;

    protected NumVarStatMod damageUpMod;
    protected float damageIncrease = 0.15f;

    bool activated = false;
    bool buffActive = false;

    ChaosQuickStopwatch noDamageTimer;
    float noDamageThreshold = 10f;

    public override void Activate(){

        SetParentAsPlayer();
        if (parentPlayer == null){return;}

        activated = true;

        parentPlayer.health.takeDamageActualHandlers += OnTakeDamage;

        noDamageTimer.IsRunning = true;

        // The loop keeps polling for as long as activated stays true.
        parentPlayer.StartCoroutine(CheckNoDamageTime());

        UpdateItemBar(ItemStatusBar.ItemState.Disabled);


    }

    public override void Deactivate(){

        if (parentPlayer == null){return;}

        activated = false;
        // Clearing activated ends the coroutine loop on its next pass.
        buffActive = false;

        ApplyMods(false);

        parentPlayer.health.takeDamageActualHandlers -= OnTakeDamage;

        noDamageTimer.IsRunning = false;

        parentPlayer.StopCoroutine(CheckNoDamageTime());

        RemoveFromItemBar();


    }

    public void OnTakeDamage(AttackInfo givenAtkInfo, Entity attackEntity = null){

        buffActive = false;

        ApplyMods(false);

        // Starts the timer if it had stopped; otherwise the countdown restarts from the latest
        // hit.
        if (noDamageTimer.IsRunning == false)
            noDamageTimer.IsRunning = true;
        else
            noDamageTimer.Refresh();

        UpdateItemBar(ItemStatusBar.ItemState.Disabled);

    }

    public void ApplyMods(bool enable = true){

        if (enable == false){

            UpdateItemBar(ItemStatusBar.ItemState.Disabled);

            parentPlayer.movement.moveSpeedStat.RemoveMod(moveSpeedMod.ID);

            StatManager.ModifyAllStatData(damageUpMod, parentSkillCategory, "damage", IgnoreStatusConditional, false);

        }
        else{

            UpdateItemBar(ItemStatusBar.ItemState.Active);

            parentPlayer.movement.moveSpeedStat.AddMod(moveSpeedMod);

            StatManager.ModifyAllStatData(damageUpMod, parentSkillCategory, "damage", IgnoreStatusConditional, true);

        }

    }

    IEnumerator CheckNoDamageTime(){

        while (activated == true){

            // buffActive keeps the mods from being added again on each frame while the timer stays
            // stopped.
            if (buffActive == false && noDamageTimer.IsRunning == false){

                ApplyMods(true);

                buffActive = true;

            }

            // Waits one frame between checks.
            yield return null;

        }


    }
    public static string staticID =  "BuffOnTakeNoDamage";
}
