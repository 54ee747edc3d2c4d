/*
 * Lets the holder overheal, and turns half of each overheal amount into shield, truncated to an
 * int. For example, 5 overheal adds 2 shield.
 */
using UnityEngine;

public class OverhealGrantsShield : Item
{
    public static string staticID = "OverhealGrantsShield";

    private BoolVarStatMod overhealMod;

    public OverhealGrantsShield()
    {
        ID = staticID;
        category = Item.Category.Defense;
        overhealMod = new BoolVarStatMod(ID,true,10);
    }

    public override void Activate()
    {
        SetModStatus(true);
    }

    public override void Deactivate()
    {
        SetModStatus(false);
    }

    private void SetModStatus(bool givenStatus)
    {
        if(parentEntity == null)
        {
            return;
        }

        parentEntity.health.allowOverheal.Modify(overhealMod,givenStatus);
        // The handler is always removed first, so repeated activation subscribes it only once and
        // deactivation leaves it unsubscribed.
        parentEntity.health.healEventHandlers -= OnHealEvent;
        if(givenStatus)
        {
            parentEntity.health.healEventHandlers += OnHealEvent;
        }
    }

    private void OnHealEvent(int healVal, int overhealVal = 0)
    {
        if(overhealVal > 0)
        {
            parentEntity.health.CurrentShieldValue +=
                (int)(overhealVal*0.5f);
        }
    }
}
