using UnityEngine;
using Chaos.ArrayExtensions;

/// <summary>
/// Used for mods that adjust power whenever an enemy is killed.
/// </summary>
public class ModWithKills : Item
{
    /// <summary>
    /// Enemy types listed here never count as kills.
    /// </summary>
    static string[] killIgnoreArr = { "MiniBlob" };

    protected Enemy currentEnemy;
     
    /// <summary>
    /// Called when there is a change in item equip.
    /// </summary>
    public override void Activate()
    {
        // Adds without a prior removal, so activating twice without deactivating subscribes the
        // handler twice.
        if (SetParentAsPlayer())
            parentPlayer.enemyKillEventHandlers += HandleKillEvent;
    }

    public override void Deactivate()
    {
        if (parentPlayer != null)
            parentPlayer.enemyKillEventHandlers -= HandleKillEvent;
    }

    /// <summary>
    /// Called from an event when a kill occurs.
    /// </summary>
    /// <param name="killedEntity"></param>
    public virtual void HandleKillEvent(Entity killedEntity)
    {
        /* Do work on events. When there isn't an 'is' requirement for
         * whatever event this item is subscribed to, be sure to include
         * an IsValidKill check. */
    }

    /// <summary>
    /// Returns true if a kill can affect this mod.
    /// </summary>
    public virtual bool IsValidKill(Entity givenEntity)
    {
        currentEnemy = givenEntity as Enemy;
        // Summoned enemies and those with a summoner do not count, so summoner kills cannot be
        // farmed through their summons.
        return (currentEnemy != null && !currentEnemy.summoned && currentEnemy.parentSummoner == null && !(killIgnoreArr.Contains(currentEnemy.enemyTypeString)));
    }
}
