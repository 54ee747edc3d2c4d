/*
 * Runs a spell book NPC that opens the spell book UI for the interacting player once its dialog
 * ends, and mirrors that UI in its animations. Open and Close follow whether a book element is
 * chosen, Straighten and Unstraighten follow the book opening and closing, and random idle
 * animations play in between. openAnimPlayed and returnAnimPlayed make each transition play once
 * per change, and Update skips base NPC handling while the current player is using the book.
 */
using Chaos.AnimatorExtensions;
using Chaos.ArrayExtensions;
using UnityEngine;

public class SpellBookNpc : Npc
{
    #region Static
    private static GameObject prefab;
    public static GameObject Prefab
    {
        get
        {
            // Loaded on first access and cached in the static field afterwards.
            return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Allies/SpellBookNpc.prefab"));
        }
    }
    #endregion

    #region Members
    #region Animation Variables
    private bool openAnimPlayed = false;
    /// <summary>
    /// Becomes false when this NPC opens the book and true again once Unstraighten has played.
    /// </summary>
    private bool returnAnimPlayed = true;
    /// <summary>
    /// Holds a ChaosStopwatch ID; -1 until the first one is begun.
    /// </summary>
    private int idleAnimTimer = -1;
    /// <summary>
    /// The interval for the next idle pick; it starts at 1.0 s and is re-rolled to 2 to 5 s after
    /// each pick.
    /// </summary>
    private float idleAnimTime = 1.0f;
    private float minIdleAnimTime = 2.0f, maxIdleAnimTime = 5.0f;
    private string[] idleAnimNames = new string[] { "BigChomp", "LeftRight" };
    #endregion

    #region Pertinent Components
    #endregion

    #region Movement and Pathfinding Variables
    #endregion

    #region Miscellaneous Variables
    #endregion
    #endregion // /Members

    #region Unity Methods
    public override void Start()
    {
        base.Start();
        overheadPromptHeight = 3.25f;
    }
    public override void Update()
    {
        HandleIdleAnim();

        if(PlayerRoomUI.CurrentUI.SpellBookElementChosen && !openAnimPlayed)
        {
            anim.Play("Open");
            openAnimPlayed = true;
        }
        if (!PlayerRoomUI.CurrentUI.SpellBookElementChosen && openAnimPlayed)
        {
            anim.Play("Close");
            openAnimPlayed = false;
        }
        // Fires once after the book closes, then restarts the idle timer.
        if(!PlayerRoomUI.CurrentUI.SpellBookIsOpen && !returnAnimPlayed)
        {
            anim.Play("Unstraighten");
            openAnimPlayed = false;
            returnAnimPlayed = true;
            idleAnimTimer = ChaosStopwatch.Begin(idleAnimTime);
        }

        if (player != null)
        {
            if (PlayerRoomUI.CurrentUI.IsUsingSpellBook(player))
            {
                // Skips base Update entirely while this player is using the book.
                return;
            }
        }
        base.Update();
    }
    #endregion // /Unity Specific

    #region Public Methods
    public override void Interacted()
    {
        // With any room UI already open, the prompt is cleared and the NPC exits without speaking.
        if (PlayerRoomUI.CurrentUI.AnyUIOpen)
        {
            CurrentOverheadPrompt = null;
            Exiting();
            return;
        }
        if (!isSpeaking)
        {
            anim.Play("BigChomp");
        }
        base.Interacted();
    }
    public override void Exiting()
    {
        // Read before base.Exiting runs, so the same player is used for the book afterwards.
        Player tempPlayer = player;

        base.Exiting();

        // Dialog IDs ending in "Ending" never open the book.
        if (myDialogID.EndsWith("Ending")) { return; }

        if (!PlayerRoomUI.CurrentUI.IsUsingSpellBook(tempPlayer))
        {
            // Straighten only plays when the book is not already open.
            if (!PlayerRoomUI.CurrentUI.SpellBookIsOpen)
            {
                anim.Play("Straighten");
                openAnimPlayed = false;
            }
            
            PlayerRoomUI.CurrentUI.OpenSpellBook(tempPlayer, transform.position);
            returnAnimPlayed = false;
        }
    }
    public override void OnTriggerStay2D(Collider2D col)
    {
        if (col.gameObject.name == "AllyFloorContact")
        {
            Player colPlayer = col.transform.parent.gameObject.GetComponent<Player>();
            // Only claims a player when none is held and that player is not already using the
            // book.
            if (player == null && colPlayer != null)
            {
                if (!PlayerRoomUI.CurrentUI.IsUsingSpellBook(colPlayer))
                {
                    player = colPlayer;
                    CurrentOverheadPrompt.Initialize(transform, player.inputDevice.inputScheme, overheadPromptHeight);
                    CurrentOverheadPrompt.DisplayPrompt("Interact");
                }
            }
        }
    }
    #endregion // /Public Methods

    #region Protected / Private Methods
    public void HandleIdleAnim()
    {
        // No idle animation while the book is open, before Unstraighten has played, or until
        // anim.AnimPlayed(1.0f) is true.
        if(PlayerRoomUI.CurrentUI.SpellBookIsOpen || !returnAnimPlayed || (PlayerRoomUI.CurrentUI.SpellBookIsOpen && !openAnimPlayed) || !(anim.AnimPlayed(1.0f))) { return; }

        if(ChaosStopwatch.Check(idleAnimTimer))
        {
            anim.Play(idleAnimNames.GetRandomValue());
            idleAnimTimer = ChaosStopwatch.Begin(idleAnimTime);
            // The new random interval is only used at the next pick, one cycle later.
            idleAnimTime = Random.Range(minIdleAnimTime, maxIdleAnimTime);
        }
    }
    #endregion // /Protected/Private Methods
}
