/*
 * An NPC that opens the wardrobe UI for the player who finishes talking to it. It plays Open and
 * Close animations as the wardrobe opens and shuts, and random idle animations while it is closed.
 * A player is claimed through the floor-contact trigger. While that player is using the wardrobe,
 * Update skips the base NPC update.
 */
using UnityEngine;
using Chaos;
using Chaos.AnimatorExtensions;
using Chaos.ArrayExtensions;

public class WardrobeNpc : Npc
{
    static GameObject prefab;

    public static GameObject Prefab { get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Allies/WardrobeNpc.prefab")); } }

    /// <summary>
    /// False from the moment Exiting opens the wardrobe until Update plays Close after the UI
    /// shuts.
    /// </summary>
    bool closeAnimPlayed = true;
    int idleAnimTimer = -1;
    float idleAnimTime = 1f;
    float minIdleAnimTime = 2f;
    float maxIdleAnimTime = 5f;
    string[] idleAnimNames = { "Mustache", "Blink" };

    public override void Start()
    {
        base.Start();

        overheadPromptHeight = 4f;
    }

    public override void Interacted()
    {
        // If any UI is already open, the interaction exits at once without bouncing.
        if (PlayerRoomUI.CurrentUI.AnyUIOpen)
        {
            CurrentOverheadPrompt = null;
            Exiting();
            return;
        }
        if (!isSpeaking)
        {
            anim.Play("Bounce");
        }
        base.Interacted();
    }

    public override void Exiting()
    {
        // The player is saved before base.Exiting runs, and the wardrobe calls below use that
        // saved value rather than the field.
        Player playerTemp = player;
        base.Exiting();
        // Dialogs whose ID ends in "Ending" finish without opening the wardrobe.
        if(myDialogID.EndsWith("Ending")){
            return;
        }

        if (!PlayerRoomUI.CurrentUI.IsUsingWardrobe(playerTemp))
        {
            // Open is played only if the wardrobe is not already open, for example for another
            // player.
            if (!PlayerRoomUI.CurrentUI.WardrobeIsOpen)
            {
                anim.Play("Open");
            }
            PlayerRoomUI.CurrentUI.OpenWardrobe(playerTemp, transform.position);
            closeAnimPlayed = false;
        }
    }

    public override void Update()
    {
        HandleIdleAnim();

        if (!PlayerRoomUI.CurrentUI.WardrobeIsOpen && !closeAnimPlayed)
        {
            anim.Play("Close");
            closeAnimPlayed = true;
        }

        if (player != null && PlayerRoomUI.CurrentUI.IsUsingWardrobe(player)) return;
        base.Update();
    }

    public override void OnTriggerStay2D(Collider2D col)
    {
        if (col.gameObject.name == "AllyFloorContact")
        {
            Player playerTemp = col.transform.parent.gameObject.GetComponent<Player>();
            // The NPC claims a new player only when none is set and the new player is not already
            // in the wardrobe.
            if (player == null && playerTemp != null && !PlayerRoomUI.CurrentUI.IsUsingWardrobe(playerTemp))
            {
                player = playerTemp;
                CurrentOverheadPrompt.Initialize(transform, player.inputDevice.inputScheme, overheadPromptHeight);
                CurrentOverheadPrompt.DisplayPrompt("Interact");
            }
        }
    }

    public void HandleIdleAnim()
    {
        // Idle animations play only while the wardrobe is closed, Close has played, and the
        // current animation has finished.
        if (PlayerRoomUI.CurrentUI.WardrobeIsOpen || !closeAnimPlayed || !anim.AnimPlayed()) return;
        if (ChaosStopwatch.Check(idleAnimTimer))
        {
            anim.Play(idleAnimNames.GetRandomValue());
            // The timer uses the previous wait and then picks the next one, so the first wait is
            // 1s and later waits fall between 2 and 5s.
            idleAnimTimer = ChaosStopwatch.Begin(idleAnimTime);
            idleAnimTime = Random.Range(minIdleAnimTime, maxIdleAnimTime);
        }
    }
}
