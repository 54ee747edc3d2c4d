/*
 * Shows a mirror face while a player is in range and hides it when the player leaves. Exiting a
 * specific dialog at a specific step loads the Tutorial level.
 */
using UnityEngine;

public class MirrorNpc : Npc
{
    bool faceVisible;
    bool loadTutorial;

    public override void Start()
    {
        base.Start();

        overheadPromptHeight = 3.5f;
    }

    public override void Interacted()
    {
        // Speak plays after the base interaction logic.
        base.Interacted();
        anim.Play("Speak");
    }

    public override void Exiting()
    {
        base.Exiting();
        anim.Play("Float");

        // loadTutorial is set in HandleConditionalInteraction when "Mirror-PlayerRoom" reaches
        // index 2. The level only loads once the dialog is exited.
        if (loadTutorial)
            GameController.LoadLevel("Tutorial");
    }

    public override void OnTriggerStay2D(Collider2D col)
    {
        base.OnTriggerStay2D(col);

        // The faceVisible check stops Spawn from restarting on every trigger-stay frame.
        if (player != null && !faceVisible)
            ToggleFace(true);
    }

    public override void OnTriggerExit2D(Collider2D col)
    {
        base.OnTriggerExit2D(col);

        if (player == null && faceVisible)
            ToggleFace(false);
    }

    public void ToggleFace(bool makeVisible = false)
    {
        if (makeVisible)
        {
            anim.Play("Spawn", -1, 0);
            faceVisible = true;
        }
        else
        {
            anim.Play("Hide", -1, 0);
            faceVisible = false;
        }
    }

    public override bool HandleConditionalInteraction()
    {
        if (myDialogID == "Mirror-PlayerRoom" && DialogManager.dialogDict[myDialogID].CurrentIndex == 2)
            loadTutorial = true;

        // Never returns true, so it never ends the dialog itself.
        return false;
    }
}
