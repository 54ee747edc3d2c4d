/*
 * While held, spawns a ReflectShield under the holder that follows its hurt box, reflects with
 * chance 1, allows one reflect and uses a refresh timer of 10 in place of a duration. Player hide
 * and show events toggle the shield, but only for the owning player. Deactivate unsubscribes both
 * handlers and destroys the shield object.
 */
using UnityEngine;
using UnityEngine.Events;

public class ReflectProjectileShield : Item
{
    //data
    public static string staticID = "ReflectProjectileShield";
    ReflectShield reflectShield;

    //init
    public ReflectProjectileShield ()
    {
        ID = staticID;
        category = Category.Defense;
    }

    //methods
    public override void Activate ()
    {
        if (parentEntity == null)
        {
            return;
        }

        SetEventHandlers (true);
        // The shield is parented to the holder's transform at its position; the fields below set
        // its reflect behaviour.
        reflectShield = Globals.ChaosInst<ReflectShield> (ReflectShield.Prefab, parentEntity.transform, parentEntity.transform.position);
        reflectShield.parentEntity = parentEntity;
        reflectShield.parentObject = parentEntity.gameObject;
        reflectShield.followTrans = parentEntity.hurtBoxTransform;
        reflectShield.skillCategory = parentSkillCategory;
        reflectShield.reflectScript.reflectChance = 1;
        reflectShield.shieldScale = 1;
        reflectShield.useReflectCount = true;
        reflectShield.availableReflectCount = 1;
        reflectShield.useDuration = false;
        reflectShield.useRefreshTimer = true;
        reflectShield.refreshTime = 10;
    }

    public override void Deactivate ()
    {
        SetEventHandlers (false);

        if (reflectShield != null && reflectShield.gameObject != null)
        {
            GameObject.Destroy (reflectShield.gameObject);
        }
    }

    void SetEventHandlers (bool givenStatus)
    {
        // Refreshes parentPlayer, which both handlers compare with the event's player so only this
        // holder's shield reacts.
        SetParentAsPlayer ();
        // Unsubscribing first keeps one subscription per handler across repeated activations.
        Player.playerHideEventHandlers -= HideEventHandler;
        Player.playerShowEventHandlers -= ShowEventHandler;

        if (givenStatus)
        {
            Player.playerHideEventHandlers += HideEventHandler;
            Player.playerShowEventHandlers += ShowEventHandler;
        }
    }

    void HideEventHandler (Player givenPlayer)
    {
        if (givenPlayer == parentPlayer)
        {
            reflectShield.SetActiveStatus (false);
        }
    }

    void ShowEventHandler (Player givenPlayer)
    {
        if (givenPlayer == parentPlayer)
        {
            reflectShield.SetActiveStatus (true);
        }
    }
}
