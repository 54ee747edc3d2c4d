/*
 * While held by a player, every heal the player receives adds the healed amount plus any overheal
 * to the player's OverdriveProgress.
 */
using UnityEngine;

public class HealOverdriveItem : Item
{
    public static string staticID = "HealOverdriveItem";

    public HealOverdriveItem() : base()
    {
        ID = staticID;
        category = Item.Category.Misc;
    }

    public override void Activate()
    {
        SetModStatus(true);
    }

    public override void Deactivate()
    {
        SetModStatus(false);
    }

    void SetModStatus(bool givenStatus)
    {
        if (!SetParentAsPlayer())
        {
            return;
        }

        // Removing first keeps repeated Activate calls to one subscription, and lets Deactivate
        // clear it.
        parentPlayer.health.healEventHandlers -= OnHealEvent;
        if (givenStatus)
        {
            parentPlayer.health.healEventHandlers += OnHealEvent;
        }
    }

    void OnHealEvent(int givenValue, int overhealAmount = 0)
    {
        if (parentPlayer != null)
        {
            parentPlayer.OverdriveProgress += (givenValue + overhealAmount);
        }
    }
}
