/*
 * Base class for items that react to their holder taking damage. Four public flags, set by
 * subclasses before Activate, choose which Health events get hooked. Each flag maps to one of the
 * empty virtual handlers that subclasses override. Activate subscribes the chosen handlers and
 * Deactivate removes them.
 */
using UnityEngine;

public class OnTakeDamageItem : Item
{
    /// <summary>
    /// A flag changed between Activate and Deactivate changes which handlers Deactivate removes, so
    /// set the flags in the constructor only.
    /// </summary>
    public bool activateOnEnter = false;
    public bool activateOnEvent = false;
    public bool activateOnActual = false;
    public bool activateOnPreShield = false;

    public OnTakeDamageItem()
        : base()
    { }

    public override void Activate()
    {
        SetHandlers(true);
    }

    public override void Deactivate()
    {
        SetHandlers(false);
    }

    private void SetHandlers(bool givenStatus)
    {
        // Without a parent entity or health component, neither subscribing nor unsubscribing takes
        // place.
        if (parentEntity == null || parentEntity.health == null)
            return;

        if (activateOnEnter)
        {
            // Each handler is removed before it is added, so repeated Activate calls leave one
            // subscription per event.
            parentEntity.health.takeDamageEnterHandlers -= OnTakeDamageEnter;
            if (givenStatus)
                parentEntity.health.takeDamageEnterHandlers += OnTakeDamageEnter;
        }

        if (activateOnEvent)
        {
            parentEntity.health.takeDamageEventHandlers -= OnTakeDamageEvent;
            if (givenStatus)
                parentEntity.health.takeDamageEventHandlers += OnTakeDamageEvent;
        }

        if (activateOnActual)
        {
            parentEntity.health.takeDamageActualHandlers -= OnTakeDamageActual;
            if (givenStatus)
                parentEntity.health.takeDamageActualHandlers += OnTakeDamageActual;
        }

        if (activateOnPreShield)
        {
            parentEntity.health.preShieldEventHandlers -= OnPreShieldEvent;
            if (givenStatus)
                parentEntity.health.preShieldEventHandlers += OnPreShieldEvent;
        }
    }

    /// <summary>
    /// Empty so a subclass overrides only the handlers whose flags it sets.
    /// </summary>
    public virtual void OnTakeDamageEnter(AttackInfo givenAtkInfo, Entity givenEnt)
    {
    }

    public virtual void OnTakeDamageEvent(AttackInfo givenAtkInfo, Entity givenEnt)
    {
    }

    public virtual void OnTakeDamageActual(AttackInfo givenAtkInfo, Entity givenEnt)
    {
    }

    public virtual void OnPreShieldEvent(AttackInfo givenAtkInfo, Entity givenEnt)
    {
    }
}
