using UnityEngine;

/// <summary>
/// Base of every talking NPC. A player standing on the trigger gets an Interact prompt; Interact
/// starts the dialog named myDialogID, and each Interact or Confirm press asks
/// HandleConditionalInteraction (which may jump CurrentDialogIndex or end the talk) before the
/// message at CurrentDialogIndex is shown. Cancel, the end of the script or playerLeavingDialog
/// end the talk in the next Update through Exiting.
/// </summary>
public class Npc : MonoBehaviour
{
    public string myDialogID = string.Empty;
    /// <summary>
    /// Starts the dialog as soon as a player is in range, without a press.
    /// </summary>
    public bool autoTriggerDialog;
    /// <summary>
    /// Disables this component when a talk ends, so the NPC speaks once until enabled again.
    /// </summary>
    public bool autoDisableNpc;
    public EmoteType defaultEmote = EmoteType.AwwYis;
    /// <summary>
    /// Added to the emote position while the NPC faces left.
    /// </summary>
    public Vector3 headLeftOffset = Vector3.zero;

    [HideInInspector] public float overheadPromptHeight = 2.5f;
    [HideInInspector] public Animator anim;
    [HideInInspector] public Player player;
    [HideInInspector] public bool isSpeaking;
    /// <summary>
    /// Set while the talk is to end: Interacted shows no more messages and the next Update calls
    /// Exiting.
    /// </summary>
    [HideInInspector] public bool playerLeavingDialog;
    [HideInInspector] public float defaultXScale = 1f;

    /// <summary>
    /// True when this NPC paused the players, so Exiting resumes only what it paused.
    /// </summary>
    bool pausedPlayers;

    OverheadPrompt overHeadPrompt;
    /// <summary>
    /// The getter pulls a prompt from the pool on first use; assigning null hides and drops it, and
    /// assigning any non-null value is ignored.
    /// </summary>
    public OverheadPrompt CurrentOverheadPrompt
    {
        get
        {
            return overHeadPrompt ?? (overHeadPrompt = PoolManager.GetPoolItem<OverheadPrompt>());
        }
        set
        {
            if (value == null && overHeadPrompt != null)
            {
                overHeadPrompt.HidePrompt(string.Empty);
                overHeadPrompt = null;
            }
        }
    }

    /// <summary>
    /// The index of the next message of this NPC's dialog; -1 when the dialog is not loaded.
    /// Out-of-range values are ignored by the dialog entry.
    /// </summary>
    public int CurrentDialogIndex
    {
        get
        {
            return HasDialog ? DialogManager.dialogDict[myDialogID].CurrentIndex : -1;
        }
        set
        {
            if (HasDialog)
                DialogManager.dialogDict[myDialogID].CurrentIndex = value;
        }
    }

    bool HasDialog
    {
        get { return DialogManager.dialogDict != null && myDialogID != null && DialogManager.dialogDict.ContainsKey(myDialogID); }
    }

    public virtual void Awake()
    {
        anim = GetComponent<Animator>();
        defaultXScale = transform.localScale.x;
    }

    public virtual void Start()
    {
        SpawnCompassTrigger();
    }

    public virtual void Update()
    {
        if (isSpeaking)
        {
            // The box was closed or taken over by someone else.
            if (playerLeavingDialog || player == null || !DialogManager.dialogInProgress || DialogManager.currentDialogID != myDialogID)
            {
                Exiting();
                return;
            }

            if (player.inputDevice.GetButtonDown("Cancel"))
            {
                Exiting();
                return;
            }

            // The first press only finishes the text being typed.
            if ((player.inputDevice.GetButtonDown("Interact") || player.inputDevice.GetButtonDown("Confirm")) &&
                !GameUI.dialogManager.EndGhostWrite())
            {
                Interacted();
            }
            return;
        }

        if (player == null || DialogManager.dialogInProgress)
            return;

        // As at a store stand, a talk starts only from idle or running, never mid-skill.
        if (!player.fsm.currentStateName.Contains("Idle") && !player.fsm.currentStateName.Contains("Run"))
            return;

        if (autoTriggerDialog || player.inputDevice.GetButtonDown("Interact"))
            Interacted();
    }

    /// <summary>
    /// One press by the player: starts the talk if none is running, then shows the next message
    /// unless HandleConditionalInteraction or the end of the script ends it.
    /// </summary>
    public virtual void Interacted()
    {
        if (player == null)
            return;

        InteractEvent();

        if (!isSpeaking)
        {
            isSpeaking = true;
            playerLeavingDialog = false;
            CurrentOverheadPrompt = null;
            FacePlayer(player.transform.position.x);

            // Players already paused by a scene event stay as they are after the talk.
            pausedPlayers = player.fsm.defaultStateName != "Paused";
            if (pausedPlayers)
                GameController.PauseAllPlayers(true);

            GameUI.dialogManager.ResetDialog(myDialogID);
        }

        if (HandleConditionalInteraction() || playerLeavingDialog)
        {
            playerLeavingDialog = true;
            return;
        }

        // False at the end of the script or for an unknown dialog.
        if (!GameUI.dialogManager.DisplayDialog(myDialogID))
            playerLeavingDialog = true;
    }

    /// <summary>
    /// Called on every press, before the talk is marked as started.
    /// </summary>
    public virtual void InteractEvent()
    {
    }

    /// <summary>
    /// Called before each message is shown, with CurrentDialogIndex on the message to come. It may
    /// move CurrentDialogIndex; true (or setting playerLeavingDialog) ends the talk instead.
    /// </summary>
    public virtual bool HandleConditionalInteraction()
    {
        return false;
    }

    /// <summary>
    /// Ends the talk: closes and rewinds the dialog, hides the prompt, resumes the players and
    /// clears player, so the trigger claims a player again.
    /// </summary>
    public virtual void Exiting()
    {
        bool wasSpeaking = isSpeaking;
        isSpeaking = false;
        playerLeavingDialog = false;

        if (DialogManager.currentDialogID == myDialogID && GameUI.dialogManager != null)
            GameUI.dialogManager.Deactivate(true);
        else if (GameUI.dialogManager != null)
            GameUI.dialogManager.ResetDialog(myDialogID);

        CurrentOverheadPrompt = null;

        if (wasSpeaking && pausedPlayers)
            GameController.PauseAllPlayers(false);
        pausedPlayers = false;

        player = null;

        if (autoDisableNpc)
            enabled = false;
    }

    /// <summary>
    /// Starts a talk with the given player wherever they stand.
    /// </summary>
    public void ForcePlayerActivation(Player givenPlayer)
    {
        if (isSpeaking)
            Exiting();

        player = givenPlayer;
        Interacted();
    }

    public virtual void OnTriggerStay2D(Collider2D col)
    {
        // Triggers reach disabled components too.
        if (!enabled || isSpeaking || col.gameObject.name != "AllyFloorContact" || col.transform.parent == null)
            return;

        Player colPlayer = col.transform.parent.gameObject.GetComponent<Player>();
        if (player == null && colPlayer != null)
        {
            player = colPlayer;
            if (!autoTriggerDialog)
            {
                CurrentOverheadPrompt.Initialize(transform, player.inputDevice.inputScheme, overheadPromptHeight);
                CurrentOverheadPrompt.DisplayPrompt("Interact");
            }
        }
    }

    public virtual void OnTriggerExit2D(Collider2D col)
    {
        if (isSpeaking || col.gameObject.name != "AllyFloorContact" || col.transform.parent == null)
            return;

        if (player != null && col.transform.parent.gameObject.GetComponent<Player>() == player)
        {
            player = null;
            CurrentOverheadPrompt = null;
        }
    }

    /// <summary>
    /// NPCs that mark a room on the compass override this; it runs in Start.
    /// </summary>
    public virtual void SpawnCompassTrigger()
    {
    }

    /// <summary>
    /// Turns to face the given x position by flipping the x scale; the sprite faces right at a
    /// positive scale.
    /// </summary>
    public void FacePlayer(float givenX)
    {
        float xScale = Mathf.Abs(defaultXScale);
        if (xScale == 0f)
            xScale = 1f;

        Vector3 scale = transform.localScale;
        scale.x = givenX < transform.position.x ? -xScale : xScale;
        transform.localScale = scale;
    }

    public void PlayEmote(EmoteType emoteType)
    {
        Vector3 emotePosition = transform.position + Vector3.up * overheadPromptHeight;
        if (transform.localScale.x < 0f)
            emotePosition += headLeftOffset;

        PoolManager.GetPoolItem<EmoteEmitter>().Emit(emoteType, 1, emotePosition);
    }

    public void PlayDefaultEmote()
    {
        PlayEmote(defaultEmote);
    }
}
