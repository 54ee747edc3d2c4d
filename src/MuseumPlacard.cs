/*
 * Shows a placard's dialog while a player is inside its trigger, within maxDistance and facing the
 * required direction. The dialog resets when the player leaves, walks away or turns. The trigger
 * callbacks claim and release the player, and Update opens the dialog once per approach.
 */
using UnityEngine;

public class MuseumPlacard : MonoBehaviour
{
    public string dialogID = "";
    public float maxDistance = 3;
    public bool useObjectNameAsDialogID;

    public FacingDirection requiredFacingDirection = FacingDirection.Neutral;

    [HideInInspector] public Player player;

    bool displayActive;

    /// <summary>
    /// Neutral accepts any facing. Otherwise the player's facingDirection must match exactly.
    /// </summary>
    public virtual bool IsFacingPlacard => player != null && (requiredFacingDirection == FacingDirection.Neutral || requiredFacingDirection == player.facingDirection);

    public virtual void Start()
    {
        // When enabled, the object name replaces the inspector dialogID at Start.
        if (useObjectNameAsDialogID)
            dialogID = gameObject.name;
    }

    public virtual void Update()
    {
        // An empty dialogID disables the placard.
        if (player == null || dialogID == "" || !IsFacingPlacard)
            return;

        if (Vector2.Distance(player.transform.position, transform.position) > maxDistance)
        {
            Exit();
            return;
        }

        // Opens only when no other dialog is in progress. displayActive stops it reopening every
        // frame.
        if (!displayActive && !DialogManager.dialogInProgress)
        {
            displayActive = true;
            GameUI.dialogManager.DisplayDialog(dialogID);
        }
    }

    public virtual void OnTriggerStay2D(Collider2D col)
    {
        if (player == null && col.gameObject.name == "AllyFloorContact")
            player = col.transform.parent.gameObject.GetComponent<Player>();

        // Turning away closes the dialog. Exit clears player, and a later trigger-stay claims it
        // again.
        if (displayActive && !IsFacingPlacard)
            Exit();
    }

    public virtual void OnTriggerExit2D(Collider2D col)
    {
        // Any player leaving the trigger calls Exit, not only the claimed one.
        if (col.gameObject.name == "AllyFloorContact" && col.transform.parent.gameObject.GetComponent<Player>() != null)
            Exit();
    }

    public void Exit()
    {
        displayActive = false;
        player = null;

        // Resets the dialog only if it is this placard's, so another dialog in progress is left
        // open.
        if (DialogManager.currentDialogID == dialogID)
        {
            GameUI.dialogManager.ResetDialog(dialogID);
            GameUI.dialogManager.Deactivate();
        }
    }
}
