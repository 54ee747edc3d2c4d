/*
 * Shows one floating number: Activate fills in the text, colours, optional damage icon and crit
 * splash, restarts the animator, and starts a coroutine that slides the object from its start
 * point to a point one unit to the side. Awake must run first, because it looks up the child Text,
 * Outline and splash images that Activate writes to. The slide ends when the coroutine reaches
 * full progress or when Deactivate is called. Instances are reused, so each call resets all
 * visible state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class OverheadNumber : MonoBehaviour
{
    public static Color defaultBorderColor = new Color(0f, 0f, 0f, 0.5f);

    public static float globalScaleMultiplier = 1f;

    public Image damageDownIcon;

    public Image damageUpIcon;

    private Text numberText;

    private Outline numberBorder;

    private Image critSplash;

    private Image healCritSplash;

    private Animator anim;

    private Transform activeTransform;

    private const float flyDist = 1f;

    private bool isRunning;

    private float flyTimePercentage;

    private Vector3 activationPosition = Vector3.zero;

    private Vector3 finalPosition = Vector3.zero;

    private Vector3 xOffset = Vector3.zero;

    private float dynamicScale = 1f;

    /// <summary>
    /// Only IsRunning and TimePercentage are used here, and the coroutine reads TimePercentage
    /// every frame as its lerp factor.
    /// </summary>
    private ChaosQuickStopwatch flyStopwatch = new ChaosQuickStopwatch(0.5f);

    private void Awake()
    {
        anim = GetComponent<Animator>();
        // The child paths are fixed, so a prefab without Canvas/Damage, Canvas/CritSplash or
        // Canvas/HealCritSplash throws here.
        numberText = transform.Find("Canvas/Damage").GetComponent<Text>();
        TextManager.AddUIRef(string.Empty, numberText, false);
        numberBorder = transform.Find("Canvas/Damage").GetComponent<Outline>();
        numberBorder.effectColor = defaultBorderColor;
        critSplash = transform.Find("Canvas/CritSplash").GetComponent<Image>();
        critSplash.enabled = false;
        healCritSplash = transform.Find("Canvas/HealCritSplash").GetComponent<Image>();
        healCritSplash.enabled = false;
        activeTransform = null;
    }

    public void Activate(string displayText, Vector2 originVector, Color fillColor, Color borderColor, Vector3 parentPosition, Transform parentTransform = null, bool activeXval = true, float textScaleVal = 1f, bool isCrit = false, OverheadNumberIcon icon = OverheadNumberIcon.None, CritType critType = CritType.Default)
    {
        damageUpIcon.enabled = false;
        damageDownIcon.enabled = false;
        switch (icon)
        {
            case OverheadNumberIcon.DamageDown:
                // The icon sits left of the text and moves further out for longer strings: "123"
                // gives x = -0.625 - 3 * 0.235 = -1.33.
                damageDownIcon.rectTransform.anchoredPosition = new Vector2(-0.625f - displayText.Length * 0.235f, 0f);
                damageDownIcon.enabled = true;
                break;
            case OverheadNumberIcon.DamageUp:
                damageUpIcon.rectTransform.anchoredPosition = new Vector2(-0.625f - displayText.Length * 0.235f, 0f);
                damageUpIcon.enabled = true;
                break;
            default:
                break;
        }

        activeTransform = parentTransform;
        // In Unity a destroyed transform compares equal to null, so it also falls back to
        // parentPosition.
        activationPosition = parentTransform != null ? parentTransform.position : parentPosition;
        // The number drifts away from the origin. With origin x 5 and start x 3, 5 - 3 = 2 is not
        // below zero, so it moves one unit left, while origin x 1 would move it right. When
        // activeXval is false it stays in place.
        xOffset = ((!activeXval) ? Vector3.zero : ((!(originVector.x - activationPosition.x < 0f)) ? Vector3.left : Vector3.right) * 1f);
        finalPosition = activationPosition + xOffset;
        base.transform.position = activationPosition;
        // Scale is held to the range 1 to 1.5, so 2 becomes 1.5. The splash then gets 1.5 * 1.1875
        // = 1.78125 and ignores globalScaleMultiplier.
        dynamicScale = Mathf.Clamp(textScaleVal, 1f, 1.5f);
        numberText.transform.localScale = Vector3.one * dynamicScale * globalScaleMultiplier;
        critSplash.transform.localScale = Vector3.one * dynamicScale * 1.1875f;
        numberText.text = displayText;
        numberText.color = fillColor;
        numberBorder.effectColor = borderColor;
        // Both splashes are cleared first so that a reused object doesn't keep a previous crit.
        healCritSplash.enabled = false;
        critSplash.enabled = false;
        switch (isCrit)
        {
            case true:
                switch (critType)
                {
                    case CritType.Heal:
                        healCritSplash.enabled = true;
                        critSplash.enabled = false;
                        break;
                    default:
                        healCritSplash.enabled = false;
                        critSplash.enabled = true;
                        break;
                }
                break;
        }
        // Layer -1 with normalized time 0 restarts the state from the beginning, even if it was
        // already playing.
        anim.Play("OverheadText", -1, 0f);
        flyTimePercentage = 0f;
        flyStopwatch.IsRunning = true;
        isRunning = true;
        StartCoroutine(LerpPosition());
    }

    public void Deactivate()
    {
        anim.Play("Deactivated", -1, 0f);
        flyStopwatch.IsRunning = false;
        isRunning = false;
    }

    private IEnumerator LerpPosition()
    {
        while (isRunning)
        {
            flyTimePercentage = flyStopwatch.TimePercentage;
            // Vector3.Lerp clamps its factor, so a percentage past 1 still lands exactly on
            // finalPosition.
            transform.position = Vector3.Lerp(activationPosition, finalPosition, flyTimePercentage);
            if (flyTimePercentage >= 1)
            {
                isRunning = false;
            }
            yield return null;
        }
    }
}
