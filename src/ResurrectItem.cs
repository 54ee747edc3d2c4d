/*
 * Base resurrection item: ResurrectPlayer calls HandleReset, which by default removes this item
 * from the inventory, then resets the player with resHealthValue (0.25 unless a subclass changes
 * it), finds another living active player and teleports to them. Subclasses can override
 * IsAvailable and HandleReset to change the cost and the heal.
 */
using UnityEngine;
using UnityEngine.Events;

public class ResurrectItem : Item
{
    //data
    protected Player otherPlayer;
    protected float resHealthValue = 0.25f;
    
    //properties
    public virtual bool IsAvailable => true;

    //init
    public ResurrectItem ()
    {
    }

    //methods
    public virtual void ResurrectPlayer ()
    {
        if (SetParentAsPlayer ())
        {
            HandleReset ();
            parentPlayer.ResetPlayer (false, false, true, true, resHealthValue);
            FindOtherPlayer ();
            TeleportToOtherPlayer ();
        }
    }

    public virtual void FindOtherPlayer ()
    {
        otherPlayer = null;

        foreach (Player item in GameController.activePlayers)
        {
            // Takes the first active player with a different ID whose state is not "Dead"; with
            // none found, otherPlayer stays null and the teleport is skipped.
            if (item.playerID != parentPlayer.playerID && item.fsm.currentStateName != "Dead")
            {
                otherPlayer = item;
                break;
            }
        }
    }

    public virtual void TeleportToOtherPlayer ()
    {
        if (otherPlayer != null)
        {
            // When TeleportToArea reports failure, the position is copied directly so the player
            // still reaches the ally before the portal spawns.
            if (!parentPlayer.TeleportToArea (otherPlayer.transform.position, false, true))
            {
                parentPlayer.transform.position = otherPlayer.transform.position;
            }
            
            Player.SpawnAllyPortal (parentPlayer.transform.position);
        }
    }

    public virtual void HandleReset ()
    {
        parentEntity.inventory.RemoveItem (ID, true);
    }
}
