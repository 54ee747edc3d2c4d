using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base for items that trigger on hits from the item's skill category against an entity already
/// under a listed crowd control effect.
/// </summary>
public class OnCCItem : Item
{
    public delegate bool CheckForCCEvent();
    public List<CheckForCCEvent> ccEventList = new List<CheckForCCEvent>();

    public Entity currentHurtEntity;
    public bool checkCleared = false;

    public OnCCItem()
        : base()
    {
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
        // Cleared on every call so re-equipping never duplicates checks added by SetCCEventList.
        ccEventList.Clear();
        Health.globalTakeDamageEnterHandlers -= OnGlobalTakeDamage;
        if (givenStatus)
        {
            SetCCEventList();
            Health.globalTakeDamageEnterHandlers += OnGlobalTakeDamage;
        }
    }

    public virtual void OnGlobalTakeDamage(AttackInfo givenInfo, Entity atkEntity, Entity hurtEntity)
    {
        if (hurtEntity == null || hurtEntity.fsm == null || hurtEntity.dotManager == null)
            return;

        // Hits from other skill categories and status ticks never trigger the effect.
        if (givenInfo.skillCategory != parentSkillCategory || givenInfo.skillID.Contains("Status"))
            return;

        // The check methods read currentHurtEntity, so it must be set before the loop calls them.
        currentHurtEntity = hurtEntity;
        checkCleared = false;
        for (int i = ccEventList.Count - 1; i >= 0; i--) //Start at end of the list because some effects may remove later effects.
        {
            // One passing check is enough; the effect applies at most once per hit.
            if (ccEventList[i] != null && ccEventList[i]())
            {
                checkCleared = true;
                break;
            }
        }

        if (checkCleared)
            ApplyEffect(givenInfo, atkEntity, hurtEntity);
    }

    /// <summary>
    /// Add CC events to a list to check.
    /// </summary>
    public virtual void SetCCEventList()
    {
    }

    /// <summary>
    /// Apply effect when a hit lands on an enemy.
    /// </summary>
    /// <param name="givenInfo">Information about the hit the entity took.</param>
    /// <param name="atkEntity">Attacking entity.</param>
    /// <param name="hurtEntity">Hurt entity.</param>
    public virtual void ApplyEffect(AttackInfo givenInfo, Entity atkEntity, Entity hurtEntity)
    {
    }

    #region CC Check Events.
    public bool BurnCheck()
    {
        // Each check relies on currentHurtEntity and its dotManager or fsm having passed the guard
        // in OnGlobalTakeDamage.
        return currentHurtEntity.dotManager.HasDoT("BurnStatus");
    }

    public bool SlowCheck()
    {
        return currentHurtEntity.dotManager.HasDoT("SlowStatus");
    }

    public bool PoisonCheck()
    {
        return currentHurtEntity.dotManager.HasDoT("PoisonStatus");
    }
    
    public bool ShockCheck()
    {
        return currentHurtEntity.dotManager.HasDoT("ShockStatus");
    }

    public bool FrozenCheck()
    {
        return currentHurtEntity.fsm.currentStateName.Contains("Frozen");
    }

    public bool StunCheck()
    {
        // Counts as stunned only when the Hurt state exists, is an Entity.HurtState, and reports
        // IsStunned.
        return (currentHurtEntity.fsm.HasState("Hurt") && currentHurtEntity.fsm.GetState("Hurt") is Entity.HurtState && (currentHurtEntity.fsm.GetState("Hurt") as Entity.HurtState).IsStunned);
    }

    #endregion
}
