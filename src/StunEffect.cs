/*
 * Drives five spinning star animations during a stun and switches them to Idle one at a time as
 * the stun runs out. Play starts all stars spinning at staggered phases and binds a stopwatch.
 * Update reads that stopwatch every frame and idles stars from index 0 upward as the fill fraction
 * grows. Readjust brings stars back when the time changes, and Stop resets everything.
 * activeStarCount + disabledStarCount always equals 5, and disabledStarCount doubles as the index
 * of the next star to idle.
 */
using UnityEngine;
using Chaos.AnimatorExtensions;

public class StunEffect : MonoBehaviour
{
    GameObject[] gameObjects;
    Animator[] anims;

    public float duration = 1f;
    public bool playOnStart;
    bool playing;

    FollowTransform followTransform;

    public int stopwatchID;
    public float fullStunOverride;
    public bool useDurationAsFullStun;

    int activeStarCount;
    int disabledStarCount = 5;
    const int maxStarCount = 5;
    /// <summary>
    /// One fifth: each star covers 0.2 of the fill fraction and is spaced 0.2 apart in spin phase.
    /// </summary>
    float starUnitRatio = .2f;
    float timeRemaining;
    float timePercentage;

    AudioSource stunAudio;
    const string stunAudioStr = "StunEffect";

    void Awake()
    {
        gameObjects = new GameObject[5];
        anims = new Animator[5];

        for (int i = 0; i < gameObjects.Length; i++)
        {
            gameObjects[i] = transform.Find("Star" + i).gameObject;
            anims[i] = gameObjects[i].GetComponent<Animator>();
        }

        followTransform = GetComponent<FollowTransform>();
    }

    void Start()
    {
        if (playOnStart)
            Play();
    }

    void Update()
    {
        if (!playing)
            return;

        timeRemaining = ChaosStopwatch.GetRemainingTime(stopwatchID);

        // Stop sets activeStarCount to 0, so the star loop below has nothing left to do this
        // frame.
        if (timeRemaining == 0f)
            Stop();

        if (useDurationAsFullStun)
        {
            timePercentage = ChaosStopwatch.GetTimePercentage(stopwatchID);
        }
        else
        {
            // Stars only start dropping within the last fullStunOverride seconds, or the last 1.25
            // s by default. Before that, the method returns early.
            if (fullStunOverride > 0f)
            {
                if (timeRemaining > fullStunOverride)
                    return;

                timePercentage = 1f - (timeRemaining / fullStunOverride);
            }
            else
            {
                if (timeRemaining > 1.25f)
                    return;

                timePercentage = 1f - (timeRemaining / 1.25f);
            }
        }

        // The star at index d goes idle once the fraction reaches (d+1)*0.2. With the 1.25 s
        // window and 0.4 s left, the fraction is 1 - 0.32 = 0.68, so stars 0, 1 and 2 are idle.
        float nextUnitTime = (disabledStarCount + 1) * starUnitRatio;

        while (activeStarCount > 0 && timePercentage >= nextUnitTime)
        {
            anims[disabledStarCount].Play("Idle", -1, 0f);

            activeStarCount--;
            disabledStarCount++;

            nextUnitTime = (disabledStarCount + 1) * starUnitRatio;
        }
    }

    /// <summary>
    /// The timeRemaining parameter hides the field. A value of -1 reads the current stopwatch; any
    /// other value replaces the stopwatch with a new one of that length.
    /// </summary>
    public void Readjust(float timeRemaining = -1f, int givenStopwatchID = -1)
    {
        if (givenStopwatchID > -1)
            stopwatchID = givenStopwatchID;

        if (timeRemaining == -1f)
        {
            timeRemaining = ChaosStopwatch.GetRemainingTime(stopwatchID);
        }
        else
        {
            ChaosStopwatch.Stop(stopwatchID);
            stopwatchID = ChaosStopwatch.Begin(timeRemaining);
        }

        if (useDurationAsFullStun)
        {
            timePercentage = ChaosStopwatch.GetTimePercentage(stopwatchID);
        }
        else
        {
            if (fullStunOverride > 0f)
            {
                timePercentage = 1f - Mathf.Clamp(timeRemaining / fullStunOverride, 0f, 1f);
            }
            else
            {
                timePercentage = 1f - Mathf.Clamp(timeRemaining / 1.25f, 0f, 1f);
            }
        }

        float currentTimePercentage = (float)activeStarCount / (float)maxStarCount;

        // Re-enables stars until the active share covers 1 minus the fill fraction. For example,
        // with 2 active (0.4) and a fraction of 0.3, it adds stars up to 4 (0.8).
        while (currentTimePercentage < 1f - timePercentage)
        {
            // Star k should trail star 4 by (4-k)*0.2 in phase, which is the spacing Play set. A
            // negative time is wrapped by adding one.
            float animTime = anims[maxStarCount - 1].GetAnimTime() - (activeStarCount * starUnitRatio);

            if (animTime < 0f)
                animTime++;

            // The star revived is index disabledStarCount-1, the last one Update idled.
            anims[(maxStarCount - activeStarCount) - 1].Play("Spin", -1, animTime);

            activeStarCount++;
            disabledStarCount--;

            currentTimePercentage = (float)activeStarCount / (float)maxStarCount;
        }
    }

    public void Play(int externalStopwatchID = -1, Transform parentTransform = null, Vector3 followOffset = default(Vector3))
    {
        if (parentTransform != null)
        {
            followTransform.followTransform = parentTransform;
            followTransform.followOffset = followOffset;
        }

        stopwatchID = externalStopwatchID;

        for (int i = 0; i < gameObjects.Length; i++)
        {
            anims[i].Play("Spin", -1, i * starUnitRatio);
        }

        playing = true;
        activeStarCount = maxStarCount;
        disabledStarCount = 0;

        // An external stopwatch is used only if ChaosStopwatch.entries still holds it. Otherwise a
        // ChaosQuickStopwatch delayed by duration is created, and its ID is used.
        if (stopwatchID == -1 || !ChaosStopwatch.entries.ContainsKey(stopwatchID))
        {
            var qSW = new ChaosQuickStopwatch(1f);
            qSW.SetDelay(duration);
            qSW.IsRunning = true;

            stopwatchID = qSW.ID;
        }

        // Sound is placed at the followed parent when one is given.
        stunAudio = SoundManager.PlayAudioWithDistance(stunAudioStr, parentTransform != null ? parentTransform.position : transform.position);
    }

    public void Stop(bool playRecoveryFX = false)
    {
        for (int i = 0; i < gameObjects.Length; i++)
        {
            anims[i].Play("Idle", -1, 0f);
        }

        followTransform.followTransform = null;
        followTransform.followOffset = Vector3.zero;
        stopwatchID = -1;
        playing = false;
        activeStarCount = 0;
        disabledStarCount = maxStarCount;
        // These are cleared on every Stop, so they must be set again before each new stun.
        fullStunOverride = 0f;
        useDurationAsFullStun = false;

        if (stunAudio != null)
        {
            stunAudio.Stop();
            stunAudio = null;
        }

        if (playRecoveryFX)
        {
            SoundManager.PlayAudioWithDistance("StunRecover", transform.position);
            PoolManager.GetPoolItem<ParticleEffect>("StunRecoverEmote").Emit(1, transform.position);
        }
    }
}
