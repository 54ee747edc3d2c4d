/*
 * Animates a chest-like NPC with weighted random animations every 4 to 7 seconds, drawn from one
 * of two sets depending on whether it is open or closed. When its dialog exits, it opens the relic
 * chest UI for the player. The closed flag changes when Open or Close is picked and when a player
 * interacts. Prompts and interaction are held back while the relic chest or other UI is in use.
 */
using Chaos.AnimatorExtensions;
using UnityEngine;

public class MimicNpc : Npc
{
    private static GameObject prefab;
    /// <summary>
    /// The new modifier hides Npc.Prefab, so code that reaches this through the Npc type gets the
    /// base prefab.
    /// </summary>
    public static new GameObject Prefab
    {
        get
        {
            if (prefab == null)
                prefab = ChaosBundle.Get("Assets/Prefabs/Allies/Mimic.prefab");
            return prefab;
        }
    }

    bool closed = true;

    ChaosQuickStopwatch animStopwatch;

    WeightedRandomizer openAnimRandomizer;
    WeightedRandomizer closeAnimRandomizer;
    string nextAnim = "Closed";
    string lastAnim = "Closed";

    public override void Awake()
    {
        base.Awake();

        openAnimRandomizer = new WeightedRandomizer();
        // Open weights total 70: Blink 30/70 (about 43%), Opened 20/70, Close 10/70, and each look
        // 5/70. When closed, Peek and Open are equally likely.
        openAnimRandomizer.Add(new WeightedItem("LookLeft", 5));
        openAnimRandomizer.Add(new WeightedItem("LookRight", 5));
        openAnimRandomizer.Add(new WeightedItem("Opened", 20));
        openAnimRandomizer.Add(new WeightedItem("Blink", 30));
        openAnimRandomizer.Add(new WeightedItem("Close", 10));

        closeAnimRandomizer = new WeightedRandomizer();
        closeAnimRandomizer.Add(new WeightedItem("Peek", 10));
        closeAnimRandomizer.Add(new WeightedItem("Open", 10));
    }

    public override void Start()
    {
        base.Start();

        animStopwatch = new ChaosQuickStopwatch(Random.Range(4f, 7f));
        animStopwatch.IsRunning = true;
    }

    public override void Update()
    {
        // A new animation is picked only when the stopwatch is idle and the current animation has
        // finished.
        if (!animStopwatch.IsRunning && anim.AnimPlayed())
        {
            nextAnim = "Closed";

            if (closed)
            {
                // Up to five draws try to avoid repeating the last animation. If all five match
                // it, the repeat is played.
                for (int i = 0; i < 5; i++)
                {
                    nextAnim = closeAnimRandomizer.GetRandomItem().name;

                    if (nextAnim != lastAnim)
                        break;
                }
            }
            else
            {
                for (int i = 0; i < 5; i++)
                {
                    nextAnim = openAnimRandomizer.GetRandomItem().name;

                    // While speaking, a Close draw is discarded and redrawn.
                    if (isSpeaking)
                        if (nextAnim == "Close")
                            continue;

                    if (nextAnim != lastAnim)
                        break;
                }
            }

            anim.Play(nextAnim, -1, 0);

            lastAnim = nextAnim;

            // Only Close and Open change the closed flag. Peek, Blink and the looks leave it as it
            // is.
            if (nextAnim == "Close")
                closed = true;
            else if (nextAnim == "Open")
                closed = false;

            // Draws a fresh 4 to 7 second delay before the next pick.
            animStopwatch.SetDelay(Random.Range(4f, 7f));
        }

        // The animation logic above still runs, but base Update is skipped while this player is in
        // the spell book.
        if (player != null && PlayerRoomUI.CurrentUI.IsUsingSpellBook(player))
            return;

        base.Update();
    }

    public override void Interacted()
    {
        // With any UI open, interacting becomes an immediate exit and clears the overhead prompt.
        if (PlayerRoomUI.CurrentUI.AnyUIOpen)
        {
            CurrentOverheadPrompt = null;
            Exiting();
        }
        else
            base.Interacted();
    }

    public override void InteractEvent()
    {
        if (isSpeaking)
            return;

        // Interacting opens a closed mimic. An open one jumps, but only once its current animation
        // has finished.
        if (closed)
        {
            anim.Play("Open");
            closed = false;
        }
        else
        {
            if (anim.AnimPlayed())
                anim.Play("Jump", -1, 0);
        }

        animStopwatch.SetDelay(Random.Range(4f, 7f));
    }

    public override void Exiting()
    {
        Player tempPlayer = player; // Need to do it before the player reference is cleared in the base method.
        base.Exiting();

        // Dialogs whose IDs end in "Ending" do not open the relic chest.
        if (myDialogID.EndsWith("Ending"))
            return;

        if (!PlayerRoomUI.CurrentUI.IsUsingRelicChest(tempPlayer))
            PlayerRoomUI.CurrentUI.OpenRelicChest(tempPlayer, transform.position);
    }

    public override void OnTriggerStay2D(Collider2D col)
    {
        if (col.gameObject.name == "AllyFloorContact")
        {
            var tempPlayer = col.transform.parent.gameObject.GetComponent<Player>();
            // Only the first player is claimed, and a player already using the relic chest is
            // ignored. The base trigger handler is not called.
            if (player == null && tempPlayer != null && !PlayerRoomUI.CurrentUI.IsUsingRelicChest(tempPlayer))
            {
                player = tempPlayer;
                CurrentOverheadPrompt.Initialize(transform, player.inputDevice.inputScheme, overheadPromptHeight);
                CurrentOverheadPrompt.DisplayPrompt("Interact");
            }
        }
    }
}
