/*
 * Fires a frost nova at the player's position whenever the player's overdrive event reports ready;
 * events with ready false are ignored. One FrostNova is created on the first activation, kept in
 * frostNova and reused. Each time Activate runs, it is reparented under the player's object
 * transform.
 */
using UnityEngine;

public class FrostNovaWithOverdrive : Item
{
    public static string staticID = "FrostNovaWithOverdrive";
    public static string skillID = "FrostAura";

    private ParticleSystem pSys;
    private FrostNova frostNova;

    public FrostNovaWithOverdrive()
    {
        ID = staticID;
        category = Category.Misc;
    }

    public override void Activate()
    {
        SetParentAsPlayer();

        if (parentPlayer != null)
            parentPlayer.overdriveEventHandlers += OverdriveEvent;

        // Later activations reuse the existing nova instead of spawning another.
        if (frostNova == null)
            frostNova = Globals.ChaosInst<FrostNova>(FrostNova.Prefab, null);

        frostNova.transform.SetParent(parentPlayer.playerObjTrans);
    }

    public override void Deactivate()
    {
        if (parentPlayer != null)
            parentPlayer.overdriveEventHandlers -= OverdriveEvent;

        frostNova.Disable();
    }

    public void OverdriveEvent(bool ready, bool timedOut = false)
    {
        if (!ready)
            return;

        frostNova.SetAttackInfo(parentPlayer.skillCategory, skillID, 1);
        frostNova.Activate(parentPlayer.transform.position);
    }
}
