/*
 * Runs the floor circle that starts a mini-boss encounter. While a living player stands in its
 * trigger it shows an Interact prompt and a standby animation; leaving, dying or moving more than
 * 2 units away clears the prompt and returns it to Disabled. Pressing Interact activates it once:
 * the camera shakes, and a coroutine fires the room's exit handler and breaks the current altar,
 * then hides the circle with aura bursts. On level generation it finds that handler and becomes
 * the static current circle.
 */
using UnityEngine;
using System.Collections;
using Chaos.AnimatorExtensions;

public class MiniBossActivationCircle : MonoBehaviour
{
    private Player player;
    private Animator anim;
    private bool miniBossActivated;
    private ParticleSystem fgAuraEmitter;
    private ParticleSystem bgAuraEmitter;
    private ExitRoomEventHandler exitRoomEventHandler;
    /// <summary>
    /// One renderer per skull, from children Skull0 up to Skull(maxSkulls-1) under Skulls; Awake
    /// throws if any is missing.
    /// </summary>
    private SpriteRenderer[] skullRenderers;
    /// <summary>
    /// Shared by all instances; the first Awake sets it to black at 25% alpha, replacing the
    /// all-zero default.
    /// </summary>
    private static Color disabledColor;
    public static MiniBossActivationCircle currentMiniBossActivationCircle = null;
    private OverheadPrompt overHeadPrompt;
    private float overheadPromptHeight = 2.5f;

    public OverheadPrompt CurrentOverheadPrompt
    {
        // The getter takes a prompt from the pool on first use. Setting null hides and drops it;
        // any non-null value set is ignored.
        get { return overHeadPrompt ?? (overHeadPrompt = PoolManager.GetPoolItem<OverheadPrompt>()); }
        set
        {
            if (value == null && overHeadPrompt != null)
            {
                overHeadPrompt.HidePrompt(string.Empty);
                overHeadPrompt = null;
            }
        }
    }

    private void Awake()
    {
        anim = this.GetComponent<Animator>();
        fgAuraEmitter = transform.Find("AuraEmitterFG").GetComponent<ParticleSystem>();
        bgAuraEmitter = transform.Find("AuraEmitterBG").GetComponent<ParticleSystem>();
        Transform skullsTrans = transform.Find("Skulls");
        skullRenderers = new SpriteRenderer[EnemyCounterBar.maxSkulls];
        for (int i = 0; i < EnemyCounterBar.maxSkulls; i++)
        {
            skullRenderers[i] = skullsTrans.Find("Skull" + i).GetComponent<SpriteRenderer>();
        }

        // Subscribes to a static event; OnDestroy unsubscribes so a destroyed circle is not called
        // back.
        LevelGenerator.levelGeneratedEventHandlers += OnLevelGenerated;
        if (disabledColor == default(Color))
        {
            disabledColor = new Color(0, 0, 0, 0.25f);
        }
    }

    public void SetSkullStates(bool[] skullStates = null, bool enableAll = false, bool disableAll = false)
    {
        if (skullStates == null && !enableAll && !disableAll)
        {
            return;
        }

        for (int i = 0; i < EnemyCounterBar.maxSkulls; i++)
        {
            // enableAll takes precedence over disableAll. With only disableAll set, skullStates
            // may be null because the || stops before reading it. Otherwise the array needs
            // maxSkulls entries; for example, [true, false, …] makes skull 0 black and skull 1
            // dim.
            if (enableAll || (skullStates != null && skullStates[i]))
            {
                skullRenderers[i].color = Color.black;
            }
            else if (disableAll || !skullStates[i])
            {
                skullRenderers[i].color = disabledColor;
            }
        }
    }

    private void GetExitRoomEventHandler()
    {
        Room parentRoom = GetComponentInParent<Room>();
        Transform erehTrans = null;
        if (parentRoom != null)
        {
            erehTrans = parentRoom.transform.Find("Enemies/ExitRoomEventHandler");
        }
        if (erehTrans != null)
        {
            exitRoomEventHandler = erehTrans.GetComponent<ExitRoomEventHandler>();
        }
    }

    public virtual void Update()
    {
        if (player == null || miniBossActivated)
        {
            return;
        }

        // This also drops the player without a trigger exit: a dead player, or one more than 2
        // units from the centre.
        if (player.IsDead || Vector2.Distance(player.transform.position, transform.position) > 2f)
        {
            player = null;
            CurrentOverheadPrompt = null;
            anim.Play("Disabled", -1, 0f);
        }
        else
        {
            if (player.inputDevice.GetButtonDown("Interact"))
            {
                Activate();
            }
        }
    }

    private void Activate()
    {
        // The prompt is cleared and the flag set before the coroutine starts, so Update and the
        // trigger callbacks stop responding at once.
        CurrentOverheadPrompt = null;
        miniBossActivated = true;
        CameraController.ShakeCamera();
        // The coroutine is started by name, so renaming PlayExitAltarEffect breaks this call
        // without a compile error.
        StartCoroutine("PlayExitAltarEffect");
    }

    private IEnumerator PlayExitAltarEffect()
    {
        if (exitRoomEventHandler != null)
        {
            exitRoomEventHandler.Activate();
        }
        if (MiniBossAltar.currentMiniBossAltar != null)
        {
            MiniBossAltar.currentMiniBossAltar.Break();
            // Waits one frame, then until the skulls have flashed and the break animation starts.
            yield return null;
            while (!MiniBossAltar.currentMiniBossAltar.breakAnimStarted)
            {
                yield return null;
            }

            // Then waits until the altar animation has played through or the altar object is
            // deactivated at its end, whichever comes first.
            while (!MiniBossAltar.currentMiniBossAltar.anim.AnimPlayed(1f) && MiniBossAltar.currentMiniBossAltar.gameObject.activeSelf)
            {
                yield return null;
            }
        }
        // Reached at once when there is no current altar.
        anim.Play("Hide", -1, 0f);
        fgAuraEmitter.Emit(15);
        bgAuraEmitter.Emit(15);
    }

    private void OnLevelGenerated()
    {
        GetExitRoomEventHandler();
        // Whichever circle handles the event last becomes the static current one.
        currentMiniBossActivationCircle = this;
    }

    private void OnTriggerStay2D(Collider2D col)
    {
        if (miniBossActivated)
        {
            return;
        }

        if (player == null)
        {
            // Only one player is tracked; while one is held, other colliders in the trigger are
            // ignored.
            player = Player.CheckForPlayer(col);
            // A player whose state name contains Dead gets no prompt but is still stored.
            if (player != null && !player.fsm.currentStateName.Contains("Dead"))
            {
                CurrentOverheadPrompt.Initialize(transform, player.inputDevice.inputScheme, overheadPromptHeight);
                CurrentOverheadPrompt.DisplayPrompt("Interact");
                anim.Play("Standby", -1, 0f);
            }
        }
    }

    private void OnTriggerExit2D(Collider2D col)
    {
        if (miniBossActivated)
        {
            return;
        }

        // An exit by any collider clears the held player, unless that player's state name contains
        // Dead.
        if (player != null && !player.fsm.currentStateName.Contains("Dead"))
        {
            CurrentOverheadPrompt = null;
            player = null;
            anim.Play("Disabled", -1, 0f);
        }
    }

    private void OnDestroy()
    {
        LevelGenerator.levelGeneratedEventHandlers -= OnLevelGenerated;
    }
}
