using UnityEngine;

/// <summary>
/// Small bar over a unit that shows a timed cast or a summon's remaining life: it drains over
/// StartCountDown, fills over StartCountUp, and hides itself when the time is up or the cast stops.
/// </summary>
public class CastBar : MiniUIBar
{
    private static GameObject prefab;

    public static GameObject Prefab
    {
        get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/UI/CastBar.prefab")); }
    }

    private Color castColor = new Color(0f, 0.8f, 1f, 0.8f);
    private int castStopwatchID = -1;
    private bool casting;
    private bool countingUp;

    public override void Awake()
    {
        base.Awake();
        SetBarColor(castColor);
        SetBarVisible(false);
    }

    private void Update()
    {
        if (!casting)
        {
            return;
        }

        float timePercentage = ChaosStopwatch.GetTimePercentage(castStopwatchID);
        SetFillValue(countingUp ? timePercentage : 1f - timePercentage);

        if (ChaosStopwatch.Check(castStopwatchID))
        {
            StopCasting();
        }
    }

    /// <summary>
    /// Starts full and empties over the given seconds.
    /// </summary>
    public void StartCountDown(float duration)
    {
        StartCast(duration, false);
    }

    /// <summary>
    /// Starts empty and fills over the given seconds.
    /// </summary>
    public void StartCountUp(float duration)
    {
        StartCast(duration, true);
    }

    public void StopCasting()
    {
        casting = false;
        ChaosStopwatch.Stop(castStopwatchID);
        SetBarVisible(false);
    }

    private void StartCast(float duration, bool fillUp)
    {
        ChaosStopwatch.Stop(castStopwatchID);
        castStopwatchID = ChaosStopwatch.Begin(duration);
        countingUp = fillUp;
        casting = true;
        SetFillValue(fillUp ? 0f : 1f);
        SetBarVisible(true);
    }
}
