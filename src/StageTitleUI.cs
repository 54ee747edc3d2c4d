/*
 * Shows one on-screen announcement at a time, either as a stage title with an underline or as a
 * number, driven by an Animator. Awake keeps one instance alive across scenes and caches the title
 * text and underline, and Start records the underline's resting position. Announce and its preset
 * wrappers start the Announcement coroutine. That coroutine cancels a running one through the
 * shared announcementInProgress flag, styles the text, underline and outlines, plays the clip,
 * then holds it at a fixed point until a stopwatch expires. AnnounceVictory also emits three
 * confetti bursts around the camera.
 */
using System.Collections;
using System.Collections.Generic;
using Chaos.AnimatorExtensions;
using UnityEngine;
using UnityEngine.UI;

public class StageTitleUI : MonoBehaviour {
    public static Color redOutlineColor = new Color(0.40f, 0.10f, 0.10f, 0.90f);
    public static Color yellowOutlineColor = new Color(0.60f, 0.41f, 0.20f, 1.00f);
    public static Color yellowColor = new Color(0.93f, 0.85f, 0.40f, 1.00f);
    public static Vector3 thickLineScale = new Vector3(1f, 5f, 1f);
    public static Vector3 thickLongLineScale = new Vector3(1.15f, 5f, 1f);
    public static Vector3 longLineScale = new Vector3(1.35f, 1.2f, 1f);
    public static Vector3 slightlyLongLineScale = new Vector3(1.15f, 1.2f, 1f);
    public static float largeFontLineOffset = 20;
    /// <summary>
    /// Holds the last non-number announcement text; Awake resets it to empty, and number-mode
    /// announcements leave it unchanged.
    /// </summary>
    public static string stageTitle = "";
    /// <summary>
    /// The single surviving component; any later copy destroys its own GameObject in Awake.
    /// </summary>
    private static StageTitleUI instance = null;
    private Text stageTitleText;
    private Image stageTitleUnderline;
    /// <summary>
    /// Shared by every running Announcement coroutine: clearing it makes an earlier coroutine leave
    /// its loops, and each coroutine clears it again when it ends.
    /// </summary>
    private bool announcementInProgress = false;
    public Outline stageTitleOutline;
    public Outline underlineOutline;
    public Animator anim;
    public Canvas canvas;
    public Text numberText;
    /// <summary>
    /// The underline position before any large-font offset, so each announcement offsets from the
    /// same base instead of adding to the previous offset.
    /// </summary>
    private Vector2 ogUnderlinePos;

    private void Awake() {
        if (instance != null && instance != this) {
            Destroy(gameObject);
            return;
        } else {
            instance = this;
        }

        stageTitleText = transform.Find("StageTitle").GetComponent<Text>();
        TextManager.AddUIRef(string.Empty, stageTitleText);
        stageTitleUnderline = transform.Find("Underline").GetComponent<Image>();
        stageTitle = "";
    
        DontDestroyOnLoad(gameObject);
    }
  
    private void Start() {
        ogUnderlinePos = stageTitleUnderline.rectTransform.anchoredPosition;    
    }

    /// <summary>
    /// Runs as a coroutine; delayTime is waited out first, so the cancel check below happens when
    /// the delayed announcement actually begins.
    /// </summary>
    private IEnumerator Announcement(string announceText, float duration, int fontSize, Color? textColor, Color? lineColor, bool showUnderline, float animSpeed, float startingFrame, bool numberMode, Color? outlineColor, Vector3? lineScale, Color? underlineOutlineColor, float delayTime = 0) {
        int durationStopwatchID = -1;
        
        if (delayTime > 0) {
            yield return new WaitForSeconds(delayTime);
        }
        
        // Clearing the flag makes an older coroutine still in its loops exit on its next frame and
        // run its own final clear. Waiting three frames lets that happen before this one sets the
        // flag, so the older clear does not land after the new announcement has started.
        if (announcementInProgress) {
            announcementInProgress = false;
            for (int index = 0; index < 3; index++) {
                yield return null;
            }
        }
        
        announcementInProgress = true;
        
        anim.Play("Idle");

        yield return null;
        
        anim.speed = animSpeed;
        
        Text textToMod = stageTitleText;
        
        // Number mode writes to numberText and hides the underline, leaving stageTitle unchanged.
        if (numberMode) {
            textToMod = numberText;
        } else {
            stageTitle = announceText;
        }
        
        textToMod.text = announceText;
        textToMod.fontSize = TextManager.GetAdjustedFontSize(fontSize);
        textToMod.color = (textColor == null) ? Color.white : (Color)textColor;
        stageTitleUnderline.color = (lineColor == null) ? Color.white : (Color)lineColor;
        stageTitleUnderline.enabled = showUnderline && !numberMode;

        // if the font is too large fore the standard postion, move the underline downwards
        if (textToMod.fontSize >= 90 * TextManager.CurrentFontSizeMultiplier) {
            // The offset grows with font size. With a multiplier of 1 and largeFontLineOffset 20,
            // size 120 moves the line down 20*120/90 ≈ 26.7 units and size 180 moves it down 40.
            stageTitleUnderline.rectTransform.anchoredPosition = new Vector2(ogUnderlinePos.x, ogUnderlinePos.y - ((largeFontLineOffset * textToMod.fontSize) / (90 * TextManager.CurrentFontSizeMultiplier)));
        } else {
            stageTitleUnderline.rectTransform.anchoredPosition = ogUnderlinePos;
        }

        // if the line scale was provided use it, else just use the default scale
        if (lineScale == null) {
            stageTitleUnderline.rectTransform.localScale = Vector3.one;
        } else {
            stageTitleUnderline.rectTransform.localScale = (Vector3)lineScale;
        }

        // use the given outline color, else make the outline transparent
        if (outlineColor == null) {
            stageTitleOutline.effectColor = Color.clear;
        } else {
            stageTitleOutline.effectColor = (Color)outlineColor;
        }
        
        // use the given underline outline color, else make the outline trasnparent
        if (underlineOutlineColor == null) {
            underlineOutline.effectColor = Color.clear;
        } else {
            underlineOutline.effectColor = (Color)underlineOutlineColor;
        }

        // Checked again because a newer Announce may have cleared the flag during the frame
        // yielded after Idle; in that case no stopwatch starts and the loops below are skipped.
        if (announcementInProgress) {
            durationStopwatchID = ChaosStopwatch.Begin(duration);
            if (numberMode) {
                anim.Play("AnnounceNumber", -1, startingFrame);
            } else {
                anim.Play("Announce", -1, startingFrame);
            }
            yield return null;
        }
   
        // Lets the clip run until GetAnimTime reaches 0.3 before the hold phase; a cleared flag
        // ends this wait early.
        while (announcementInProgress && anim.GetAnimTime() < 0.3f) {
            yield return null;
        }

        while (announcementInProgress && !ChaosStopwatch.Check(durationStopwatchID)) {
            // Replays the clip at normalized time 0.55 every frame, freezing it there until the
            // stopwatch started with Begin(duration) passes its check.
            anim.Play(numberMode ? "AnnounceNumber" : "Announce", -1, 0.55f);
            yield return null;
        }

        announcementInProgress = false;
    }

    /// <summary>
    /// Resets the Animator to Idle without touching announcementInProgress.
    /// </summary>
    public void StopAnnounce() {
        anim.Play("Idle");
    }

    public void Announce(string announceText, float duration = 0, int fontSize = 60, Color? textColor = null, Color? lineColor = null, bool showUnderline = true, float animSpeed = 1, float startingFrame = 0, bool numberMode = false, Color? outlineColor = null, Vector3? lineScale = null, Color? underlineOutlineColor = null, float delayTime = 0) {
        // An empty text starts nothing, so stageTitle and the current display stay as they are.
        if (announceText == string.Empty) {
            return;
        }

        StartCoroutine(Announcement(announceText, duration, fontSize, textColor, lineColor, showUnderline, animSpeed, startingFrame, numberMode, outlineColor, lineScale, underlineOutlineColor, delayTime));
    }

    public void AnnounceVictory(string textOverride = null) {
        string victoryText = (textOverride == null) ? TextManager.GetUIText("bossRoom-victory") : textOverride;
        // Victory preset: a one-second hold, large yellow text and underline, with the clip
        // starting halfway in.
        Announce(victoryText, duration: 1, fontSize: 120, textColor: StageTitleUI.yellowColor, lineColor: StageTitleUI.yellowColor, animSpeed: 1, startingFrame: 0.5f, outlineColor: StageTitleUI.yellowOutlineColor, lineScale: StageTitleUI.slightlyLongLineScale, underlineOutlineColor: StageTitleUI.yellowOutlineColor);

        ConfettiEffect confetti;

        // Requests a pooled item for each of three bursts: a 24-particle one at the camera that
        // follows its transform, and two 8-particle ones 2.5 units left and right of it that stay
        // in place.
        confetti =  PoolManager.GetPoolItem<ConfettiEffect>();
        confetti.reqFollowTrans = true;
        confetti.Emit(particleCount: 24,
                      position: GameController.cameraController.cameraWorldTrans.position,
                      overrides: ParticleEffectOverrides.LocalSpaceOverride,
                      sortYOffset: null,
                      delayTime: 0.1f,
                      localEulerAngles: null,
                      followTransform: GameController.cameraController.cameraWorldTrans);
        
        confetti = PoolManager.GetPoolItem<ConfettiEffect>();
        confetti.Emit(particleCount: 8,
                      position: GameController.cameraController.cameraWorldTrans.position - (Vector3.right * 2.5f),
                      overrides: ParticleEffectOverrides.LocalSpaceOverride,
                      sortYOffset: null,
                      delayTime: 0.1f,
                      localEulerAngles: null,
                      followTransform: null);
        
        confetti = PoolManager.GetPoolItem<ConfettiEffect>();
        confetti.Emit(particleCount: 8,
                      position: GameController.cameraController.cameraWorldTrans.position + (Vector3.right * 2.5f),
                      overrides: ParticleEffectOverrides.LocalSpaceOverride,
                      sortYOffset: null,
                      delayTime: 0.1f,
                      localEulerAngles: null,
                      followTransform: null);
    }

    public void AnnounceCombo(int comboCount = 99) {
        // The count comes first; for example, 12 gives "12" followed by the localized combo
        // suffix.
        string comboString = comboCount.ToString() + TextManager.GetUIText("bossRoom-comboAnnounce");
        Announce(comboString, 0.75f, 60, textColor: Color.red, lineColor: Globals.chaosRed, outlineColor: StageTitleUI.redOutlineColor);
    }

    public void AnnounceFight(string textOverride = null) {
        string fightText = (textOverride == null) ? TextManager.GetUIText("bossRoom-fight") : textOverride;
        Announce(fightText, fontSize: 180, textColor: Color.red, lineColor: Color.red, animSpeed: 1.75f, lineScale: StageTitleUI.thickLineScale, outlineColor: StageTitleUI.redOutlineColor, underlineOutlineColor: StageTitleUI.redOutlineColor);
    }

    public bool AnimIsPlaying(float threshold = 1f) {
        // Negates AnimPlayed, so callers get true while that check against threshold is false.
        return !anim.AnimPlayed(threshold);
    }
}
