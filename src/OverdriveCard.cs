/*
 * Shows a skill card that waits for its intro animation to finish, stays for durationTime, plays
 * FadeOut, and after that animation finishes destroys or deactivates itself. Update steps through
 * these stages with durationStarted and fadeAnimPlayed. OnEnable clears them so a deactivated card
 * can run again. ForceFadeOut jumps straight to the fade.
 */
using UnityEngine;
using Chaos.AnimatorExtensions;

public class OverdriveCard : MonoBehaviour
{
    // Prefabs
    private static GameObject prefab;

    public static GameObject Prefab
    {
        get
        {
            return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Effects/Cards/OverdriveCard.prefab"));
        }
    }

    // Class Variables
    public bool destroyOnDisable = true;
    public float durationTime = 1.0f;
    private bool durationStarted;
    private bool fadeAnimPlayed;
    private int durationStopwatchID = -1;
    [HideInInspector]
    public Animator anim;
    private SpriteRenderer iconSpriteRenderer;
    private SpriteRenderer iconBurstSpriteRenderer;

    // Unity Functions
    private void Awake()
    {
        // The frame sprite's material is set to palette index 1.
        anim = GetComponent<Animator>();
        // Set Palette
        transform.Find("Sprite/FrameSprite").GetComponent<SpriteRenderer>().material.SetFloat("_PaletteIndex", 1.0f);
        iconSpriteRenderer = transform.Find("Sprite/IconSprite").GetComponent<SpriteRenderer>();
        iconBurstSpriteRenderer = transform.Find("Sprite/IconBurstSprite").GetComponent<SpriteRenderer>();
    }

    private void OnEnable()
    {
        durationStarted = false;
        fadeAnimPlayed = false;
        durationStopwatchID = -1;
    }

    private void Update()
    {
        // Every stage needs both the current animation finished and the stopwatch expired. After
        // the duration wait, the FadeOut animation finishing is what lets the third stage run.
        if (!anim.AnimPlayed() || !ChaosStopwatch.Check(durationStopwatchID)) return;

        if (!durationStarted)
        {
            durationStarted = true;
            // The card holds for durationTime after its intro ends; 1.0 by default.
            durationStopwatchID = ChaosStopwatch.Begin(durationTime);
        }
        else if (!fadeAnimPlayed)
        {
            fadeAnimPlayed = true;
            anim.Play("FadeOut");
        }
        else
        {
            DisableCard();
        }
    }

    public void DisableCard()
    {
        // Destroy is the default. With destroyOnDisable false the card is only deactivated, and
        // OnEnable resets it for reuse.
        if (destroyOnDisable)
        {
            Destroy(gameObject);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    public void ForceFadeOut()
    {
        // Does nothing when the card is already fading or inactive.
        if (fadeAnimPlayed || !gameObject.activeSelf) return;

        ChaosStopwatch.Stop(durationStopwatchID);
        // Setting both flags routes the next Update past the duration stage.
        durationStarted = true;
        fadeAnimPlayed = true;
        anim.Play("FadeOut");
    }

    public void SetSkillIcon(string iconID)
    {
        iconSpriteRenderer.sprite = IconManager.GetSkillIcon(iconID);
        // The burst sprite mirrors the icon.
        iconBurstSpriteRenderer.sprite = iconSpriteRenderer.sprite;
    }
}
