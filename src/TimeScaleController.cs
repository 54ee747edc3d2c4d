/*
 * Controls global slow motion, freezes and pause through Time.timeScale, with the fixed timestep
 * scaled along with it. A single persistent instance runs the coroutines, and it must exist before
 * any static method starts a delay. A delay sets a low scale and counts a real-time budget down
 * with unscaled time, restoring the original scale when the budget runs out. Overlapping requests
 * only adjust the shared budget and target while the first coroutine keeps counting. While paused
 * the scale is 0 and the countdown waits.
 */
using System.Collections;
using UnityEngine;

public class TimeScaleController : MonoBehaviour
{
  /// <summary>
  /// Keeps the fixed step proportional to the scale: a scale of 0.5 gives fixedDeltaTime 0.005.
  /// </summary>
  private static float CurrentTimeScale
  {
    get { return Time.timeScale; }
    set
    {
      Time.timeScale = value;
      Time.fixedDeltaTime = value * .01f;
    }
  }

  public static bool paused;
  public static int framesToSkip;
  public static float realTimeDelay, baseRealTimeDelay;
  public static float timeScaleIncrement;
  public static bool delayInProgress;
  private static bool easeOut;

  private static float originalTimeScale = 1f;
  private static float originalFixedDeltaTime = .01f;
  private static float timeScaleAtPause = 1f;
  private static TimeScaleController instance;
  private static Coroutine delayRoutine;

  void Awake()
  {
    if( instance == null )
    {
      instance = this;

      originalTimeScale = Time.timeScale;
      originalFixedDeltaTime = Time.fixedDeltaTime;
    }
    else if( instance != this )
    {
      Destroy( gameObject );
      return;
    }

      delayInProgress = false;
      DontDestroyOnLoad( gameObject );
  }

  /// <summary>
  /// Unpausing during a delay restores the scale saved at pause; otherwise it restores the original
  /// scale.
  /// </summary>
  public static void Pause( bool status )
  {
    paused = status;
    SoundManager.TogglePause( paused );

    if ( paused )
    {
      timeScaleAtPause = CurrentTimeScale;
      CurrentTimeScale = 0;
    }
    else
      CurrentTimeScale = delayInProgress ? timeScaleAtPause : originalTimeScale;
  }

  /// <summary>
  /// Only the first running copy loops; later copies adjust the shared values and exit at the
  /// delayInProgress check. Without ignoreAllPreviousDelays the scale only ever drops, and the
  /// budget grows only for a longer request: 0.2 s left plus a 0.5 s request gives 0.7 s.
  /// </summary>
  static IEnumerator TimeScaleDelayOverRealTime( float realTime, float targetTimeScale, bool ignoreAllPreviousDelays )
  {
    if( ignoreAllPreviousDelays )
    {
      CurrentTimeScale = targetTimeScale;
      realTimeDelay = realTime;
      baseRealTimeDelay = realTimeDelay;
    }
    else
    {
      if ( targetTimeScale < CurrentTimeScale )
        CurrentTimeScale = targetTimeScale;

      if ( realTimeDelay < realTime )
      {
        realTimeDelay += realTime;
        baseRealTimeDelay = realTimeDelay;
      }
    }


    if ( delayInProgress ) yield break;
    delayInProgress = true;

    while ( realTimeDelay > 0 && CurrentTimeScale < originalTimeScale )
    {
      if ( !paused )
      {
        if ( easeOut )
        {
          // The square root of the remaining fraction: with half the budget left, t is about
          // 0.707, so the scale sits about 71% of the way from the original toward the target.
          float lerpVal = Mathf.Pow( realTimeDelay / baseRealTimeDelay, 0.5f );
          CurrentTimeScale = Mathf.Lerp( originalTimeScale, targetTimeScale, lerpVal );
        }

        realTimeDelay -= Time.unscaledDeltaTime;
      }

      yield return null;
    }

    delayInProgress = false;
    CurrentTimeScale = originalTimeScale;

    yield break;
  }

  /// <summary>
  /// Resets the scale and the budget to normal at once.
  /// </summary>
  public static void StopTimeScaleDelay()
  {
    if ( delayRoutine != null && instance != null )
      instance.StopCoroutine( delayRoutine );
    delayRoutine = null;
    realTimeDelay = 0f;
    CurrentTimeScale = originalTimeScale;
    delayInProgress = false;
  }

  public static void SetTimeScaleDelayOverRealTime( float realTime, float timeScale = .01f, bool useEaseOut = true, bool ignoreAllPrevDelays = false )
  {
    easeOut = useEaseOut;
    if ( !delayInProgress )
      delayRoutine = instance.StartCoroutine( TimeScaleDelayOverRealTime( realTime, timeScale, ignoreAllPrevDelays ) );
    else
      instance.StartCoroutine( TimeScaleDelayOverRealTime( realTime, timeScale, ignoreAllPrevDelays ) );
  }

  public static void StandardFreezeIntoEaseOutTimeScale()
  {
    StopTimeScaleDelay();
    instance.StartCoroutine( FreezeEaseOut() );
  }

  /// <summary>
  /// Assumes 60 frames per real second: 3 frames give about 0.05 s at scale 0, with no easing.
  /// </summary>
  public static void FreezeForFrames( int frames = 1, bool ignoreAllPrevious = false )
  {
    StopTimeScaleDelay();
    SetTimeScaleDelayOverRealTime( .01666f * frames, 0, false, ignoreAllPrevious );
  }

  /// <summary>
  /// A 0.35 s near-freeze without easing, then, once it ends, a fresh 0.5 s eased recovery starting
  /// from 0.01.
  /// </summary>
  static IEnumerator FreezeEaseOut()
  {
    CameraController.ShakeCamera( 1f, false );
    SetTimeScaleDelayOverRealTime( 0.35f, 0.01f, false, true );

    while ( delayInProgress ) yield return null;

    SetTimeScaleDelayOverRealTime( 0.5f, 0.01f, true, true );

    yield break;
  }
}
