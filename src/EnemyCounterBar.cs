/*
 * Shows three skulls that are removed one by one as the share of defeated enemies in the level
 * passes 30%, 60% and 90%. Each Update finds the highest-indexed skull still enabled and either
 * disables it when the next threshold is reached or drains its fill in proportion to progress
 * towards that threshold. Whenever a skull is disabled, the states are pushed in reverse order to
 * the current mini-boss altar and activation circle, if either exists. Scene loads outside tier
 * scenes reset and hide the bar, and each generated level resets and shows it again.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class EnemyCounterBar : MonoBehaviour
{
    private MiniBossAltar miniBossAltar;
    private MiniBossActivationCircle miniBossActivationCircle;
    /// <summary>
    /// Ascending defeat fractions; currentDisableIndex walks through them, and thresholdMin holds
    /// the last one passed.
    /// </summary>
    private float[] skullDisableThreshold = { 0.3f, 0.6f, 0.9f };
    public static readonly int maxSkulls = 3;
    private bool hidden;
    private Animator[] skullAnimArray;
    private Image[] skullImageArray;
    private bool[] skullEnabledArray;
    private int currentDisableIndex;
    private int lastActiveSkull = -1;
    private bool skullAltered;
    private float thresholdMin;
    private bool skipFrame;

    private void Awake()
    {
        skullAnimArray = new Animator[maxSkulls];
        skullEnabledArray = new bool[maxSkulls];
        skullImageArray = new Image[maxSkulls];

        for (int a = 0; a < maxSkulls; a++)
        {
            skullAnimArray[a] = transform.Find("EnemyCounterBarSkull" + a).GetComponent<Animator>();
            skullEnabledArray[a] = true;
            skullImageArray[a] = skullAnimArray[a].transform.Find("Skull").GetComponent<Image>();
            skullImageArray[a].fillAmount = 1;
        }

        SceneManager.sceneLoaded += OnSceneLoaded;
        LevelGenerator.levelGeneratedEventHandlers += OnLevelGenerated;
    }

    private void Update()
    {
        if (hidden) { return; }
        // Set by OnLevelGenerated, so the first Update after a new level does no skull work.
        if (skipFrame) { skipFrame = false; return; }

        skullAltered = false;
        lastActiveSkull = -1;

        // Skulls are consumed from the highest index down, so the last enabled one is the one
        // currently draining.
        for (int i = 0; i < maxSkulls; i++)
        {
            if (skullEnabledArray[i]) { lastActiveSkull = i; }
        }


        // At most one skull is disabled per frame; clearing lastActiveSkull afterwards skips the
        // drain below for that frame.
        if ((currentDisableIndex < skullEnabledArray.Length) &&
            (Level.EnemyDefeatedPercentage >= skullDisableThreshold[currentDisableIndex]))
        {
            skullAnimArray[lastActiveSkull].Play("Disable", -1, 0);
            skullEnabledArray[lastActiveSkull] = false;
            skullAltered = true;
            skullImageArray[lastActiveSkull].fillAmount = 1f;
            thresholdMin = skullDisableThreshold[currentDisableIndex];
            currentDisableIndex++;
            lastActiveSkull = -1;
        }

        // Example: before any threshold, 15% defeated gives 1 - 0.15 / 0.3 = 0.5; after passing
        // 0.3, 45% defeated gives 1 - InverseLerp(0.3, 0.6, 0.45) = 0.5.
        if (lastActiveSkull != -1)
        {
            if (thresholdMin == 0f)
            {
                skullImageArray[lastActiveSkull].fillAmount =  1 - (Level.EnemyDefeatedPercentage / skullDisableThreshold[currentDisableIndex]);
            }
            else
            {
                skullImageArray[lastActiveSkull].fillAmount = 1 - Mathf.InverseLerp(thresholdMin, skullDisableThreshold[currentDisableIndex], Level.EnemyDefeatedPercentage);
            }
        }

        if (skullAltered)
        {
            // The altar and circle receive the states in reverse order, so their first entry
            // matches this bar's last skull; cloning leaves skullEnabledArray untouched.
            bool[] reversedBools = (bool[])skullEnabledArray.Clone();
            Array.Reverse(reversedBools);

            if (MiniBossAltar.currentMiniBossAltar != null)
            {
                MiniBossAltar.currentMiniBossAltar.SetSkullStates(reversedBools, false, false);
            }

            if (MiniBossActivationCircle.currentMiniBossActivationCircle != null)
            {
                MiniBossActivationCircle.currentMiniBossActivationCircle.SetSkullStates(reversedBools, false, false);
            }
        }
    }

    private void Hide()
    {
        if (hidden) { return; }

        hidden = true;
        gameObject.SetActive(false);
    }

    private void Show()
    {
        if (!hidden) { return; }

        hidden = false;
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Enables all skulls and sets percentages for all skulls to 100%.
    /// </summary>
    private void Reset()
    {
        for (int i = 0; i < maxSkulls; i++)
        {
            skullEnabledArray[i] = true;
            // The animation is only played while the bar is shown, since Hide deactivates the
            // GameObject; the fill is reset either way.
            if (!hidden)
            {
                skullAnimArray[i].Play("Enabled", -1, 0);
            }
            skullImageArray[i].fillAmount = 1f;
        }

        thresholdMin = 0f;

        currentDisableIndex = 0;
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode loadSceneMode)
    {
        // Non-tier scenes reset the bar as well as hiding it, so nothing stale is left when a
        // later level shows it again.
        if (!NextLevelLoader.InTierScene(scene.name)) 
        {
            Reset();
            Hide();
        }
    }

    private void OnLevelGenerated()
    {
        Reset();
        Show();
        skipFrame = true;
    }

    private void OnDestroy()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
        LevelGenerator.levelGeneratedEventHandlers -= OnLevelGenerated;
    }
}
