/*
 * Item that overrides the criticalHitChance of a used skill with 1.0 for as long as the player
 * stays in that skill's state. This only happens when the shared cooldown stopwatch is idle; it is
 * constructed with 7.0. Dashes and ultimates never trigger it. A qualifying use while the
 * stopwatch runs grants nothing and only sets the stopwatch running again. The item bar shows
 * Disabled while the stopwatch runs and Active otherwise.
 */
using UnityEngine;
using System.Collections;

public class OutOfCombatCrit : Item
{
    #region Statics.

    public static string staticID = "OutOfCombatCrit";

    #endregion

    private NumVarStatMod critMod;
    private string critFieldStr = "criticalHitChance";
    /// <summary>
    /// Read by SetItemBarStatus so an unequip removes the bar entry instead of refreshing it.
    /// </summary>
    private bool itemHeld = false;
    private ChaosQuickStopwatch cdStopwatch = new ChaosQuickStopwatch(7.0f);

    public OutOfCombatCrit()
        : base()
    {
        ID = staticID;
        category = Item.Category.Offense;

        critMod = new NumVarStatMod(ID, 1.0f, 10, VarStatModType.Override, false, false);
    }

    /// <summary>
    /// Called when there is a change in item equip.
    /// </summary>
    public override void Activate()
    {
        SetEventHandlers(true);
    }

    public override void Deactivate()
    {
        SetEventHandlers(false);
    }

    private void SetEventHandlers(bool givenStatus)
    {
        if (!SetParentAsPlayer())
            return;

        itemHeld = givenStatus;
        SetItemBarStatus();

        parentPlayer.skillEnterEventHandlers -= OnSkillUse;
        if (givenStatus)
            parentPlayer.skillEnterEventHandlers += OnSkillUse;
    }

    private void OnSkillUse(Player.SkillState givenSkill)
    {
        if (parentPlayer == null || givenSkill == null || givenSkill.isDash || givenSkill.isUltimate)
            return;

        if (cdStopwatch.IsRunning)
        {
            // Sets the already-running stopwatch again instead of granting the crit.
            cdStopwatch.IsRunning = true;
            SetItemBarStatus();
        }
        else
        {
            // StartCooldownTimer reaches its first yield at once, so the stopwatch is already
            // running when the crit coroutine starts.
            parentPlayer.StartCoroutine(StartCooldownTimer());
            parentPlayer.StartCoroutine(IncreaseCrit(givenSkill));
        }
    }

    private void SetItemBarStatus()
    {
        if (!itemHeld)
            RemoveFromItemBar();
        else if (cdStopwatch.IsRunning)
            UpdateItemBar(ItemStatusBar.ItemState.Disabled);
        else
            UpdateItemBar(ItemStatusBar.ItemState.Active);
    }

    private IEnumerator IncreaseCrit(Player.SkillState givenSkill)
    {
        if (givenSkill != null && givenSkill.skillData != null)
            givenSkill.skillData.AddMod(critFieldStr, critMod);

        // Waits while the player's state name equals the skill's ID, which means the mod lasts
        // only as long as that skill.
        while (parentPlayer != null && givenSkill != null && parentPlayer.fsm.currentStateName == givenSkill.skillID)
            yield return null;

        // Removed by the mod's ID, matching how it was added above.
        if (givenSkill != null && givenSkill.skillData != null)
            givenSkill.skillData.RemoveMod(critFieldStr, critMod.ID);
    }

    private IEnumerator StartCooldownTimer()
    {
        cdStopwatch.IsRunning = true;
        SetItemBarStatus();
        while (cdStopwatch.IsRunning)
            yield return null;
        // Runs once the stopwatch stops, turning the bar back to Active if the item is still held.
        SetItemBarStatus();
    }
}
