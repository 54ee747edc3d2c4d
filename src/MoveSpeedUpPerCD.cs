/*
 * Each time the player enters a skill, counts the assigned skills whose cooldown is not ready and
 * adds 0.1 move speed for each. It then starts BoostSpeed, which plays a wind burst and applies
 * the mod. The first BoostSpeed to find the shared stopwatch idle waits for it to stop and then
 * removes the mod. Later calls during that time only set the stopwatch running again.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Increase move speed by 10% per skill on cooldown for 2.5 seconds whenever a skill is used.
/// </summary>
public class MoveSpeedUpPerCD : Item
{
    #region Statics.

    public static string staticID = "MoveSpeedUpPerCD";

    #endregion

    private NumVarStatMod speedMod;
    private Player.SkillState currentSkill;
    private float speedIncPerCD = 0.1f;
    private ChaosQuickStopwatch durationStopwatch = new ChaosQuickStopwatch(2.5f);

    public MoveSpeedUpPerCD()
        : base()
    {
        ID = staticID;
        category = Item.Category.Defense;

        speedMod = new NumVarStatMod(ID, 0, 10, VarStatModType.Multiplicative, false, false);
    }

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

        parentPlayer.skillEnterEventHandlers -= OnSkillUse;
        if (givenStatus)
            parentPlayer.skillEnterEventHandlers += OnSkillUse;
    }

    private void OnSkillUse(Player.SkillState givenSkill)
    {
        if (parentPlayer == null)
            return;

        // The single speedMod object is reused, so its value is recomputed from zero on every
        // skill use. Example: three skills on cooldown give 0.3.
        speedMod.modValue = 0;
        for (int i = 0; i < parentPlayer.assignedSkills.Length; i++)
        {
            if (parentPlayer.assignedSkills[i] != null && !parentPlayer.assignedSkills[i].cooldownRef.Ready)
                speedMod.modValue += speedIncPerCD;
        }
        // With nothing on cooldown the value stays 0 and no boost starts.
        if (speedMod.modValue > 0)
            parentPlayer.StartCoroutine(BoostSpeed());
    }

    private IEnumerator BoostSpeed()
    {
        //Burst effect.
        {
            Vector3 burstPos = parentPlayer.hurtBoxTransform.position;
            // Burst size grows with the bonus; for 0.3 it is 0.75 + 0.75 = 1.5.
            float scale = 0.75f + speedMod.modValue * 2.5f;
            WindBurst.CreateBurst(burstPos, string.Empty, string.Empty, 1, scale);
        }

        ApplyMods(true);
        // Only the coroutine that finds the stopwatch idle removes the mod when it stops; the
        // others fall through below.
        if (!durationStopwatch.IsRunning)
        {
            durationStopwatch.IsRunning = true;
            while (durationStopwatch.IsRunning)
                yield return null;
            ApplyMods(false);
            yield break;
        }

        // Sets the already-running stopwatch again while the owning coroutine keeps waiting.
        durationStopwatch.IsRunning = true;   
    }

    private void ApplyMods(bool givenStatus)
    {
        if (parentPlayer != null)
            parentPlayer.movement.moveSpeedStat.Modify(speedMod, givenStatus);
    }
}
