/*
 * Hooks the holding player's cooldown-start event and, with a 10% chance per start, resets that
 * skill's cooldown, pings the HUD and queues a cooldown ping. Basic and dash skills, and IDs
 * missing from the player's skill dictionary, are excluded.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class ResetCDChance : Item
{
    //data
    public static string staticID = "ResetCDChance";
    float resetChance = 0.1f;

    //init
    public ResetCDChance ()
    {
        ID = staticID;
        category = Category.Misc;
    }

    //methods
    public override void Activate ()
    {
        SetEventHandlers (true);
    }

    public override void Deactivate ()
    {
        SetEventHandlers (false);
    }

    void SetEventHandlers (bool givenStatus)
    {
        // Without a player holder, nothing is subscribed or unsubscribed.
        if (!SetParentAsPlayer ())
        {
            return;
        }

        parentPlayer.cooldownManager.startCDEventHandlers -= ResetCD;

        if (givenStatus)
        {
            parentPlayer.cooldownManager.startCDEventHandlers += ResetCD;
        }
    }

    void ResetCD (string givenID)
    {
        if (!parentPlayer.skillsDict.ContainsKey (givenID))          //on remove
        {
            return;
        }

        // UnityEngine.Random.value lies in [0,1], so the reset goes ahead only when it is at most
        // 0.1, about one start in ten.
        if (parentPlayer.skillsDict[givenID].isBasic || parentPlayer.skillsDict[givenID].isDash || UnityEngine.Random.value > resetChance)        //filter out stuff and roll chance
        {
            return;
        }

        parentPlayer.cooldownManager.ResetCooldown (givenID);
        parentPlayer.hud.MiscPing ("HourglassUI");
        parentPlayer.cooldownManager.cooldowns[givenID].queueCDPing = true;
    }
}
