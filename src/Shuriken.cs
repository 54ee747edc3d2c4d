/*
 * A homing throwing star that steers its move vector toward targetTrans for homingDuration seconds
 * and then flies straight. Start records the base speed and starts the homing stopwatch. Each
 * physics step first recovers lost speed and then, while homing is active, bends the direction
 * toward the target. The pull rises to its peak halfway through the timer and falls off again.
 * Speed is cut in proportion to how sharply the direction turned in that step.
 */
using System;
using UnityEngine;

public class Shuriken : Projectile
{
    private static GameObject prefab;
    public static GameObject Prefab {
        get {
            return prefab ?? (prefab = ChaosBundle.Get ("Assets/Prefabs/Projectiles/Shuriken.prefab"));
        }
    }

    /// Connection variables
    [HideInInspector]
    public Transform targetTrans;

    /// Stopwatch variables
    protected ChaosQuickStopwatch durationStopwatch;

    /// Math variables
    protected Vector2 targetVector;
    protected Vector2 prevVector;
    protected float baseMoveSpeed;
    protected float moveSpeedLerpValue;
    protected float calcBias;
    protected float timePercentage;
    protected bool homingCompleted;

    /// Capability variables
    public float homingBias = 5f;
    public float homingDuration = 0.75f;


    // Properties
    protected bool TargetExists { get { return !homingCompleted && targetTrans != null; } }

    public override void Start()
    {
        base.Start();
        // Captured after base.Start; it is the cap for speed recovery and the top of the
        // turn-slowdown range.
        baseMoveSpeed = moveSpeed;
        durationStopwatch = new ChaosQuickStopwatch(homingDuration);
        durationStopwatch.IsRunning = true;
        SoundManager.PlayAudioWithDistance ("StandardThrow", transform.position);
        SoundManager.PlayAudioWithDistance ("FireBlastODEnd", transform.position);
        SoundManager.PlayAudioWithDistance ("StandardSpin", originTrans: transform, overrideVol: -1, overridePitch: 1f);
    }

    public override void FixedUpdate()
    {
        base.FixedUpdate();

        HandleSpeedUp();

        if (TargetExists)
            HandleHomingMovement();
    }

    public virtual void HandleSpeedUp()
    {
        // Adds one unit per second of physics time, and can end slightly above base by less than
        // one step's increment. While homing runs, HandleHomingMovement then overwrites moveSpeed,
        // so this only has effect after homing ends.
        if (moveSpeed < baseMoveSpeed)
            moveSpeed += Time.fixedDeltaTime;
    }

    public virtual void HandleHomingMovement()
    {
        timePercentage = durationStopwatch.TimePercentage;
        homingCompleted = timePercentage >= 1f;

        // Until the middle of the timer, bias increases to the max, and then vice-versa
        calcBias = Mathf.Lerp(1f, homingBias, 
                              2f * (timePercentage < 0.5f ? timePercentage : 1f-timePercentage) );

        // Establish the normalized target vector, and prev vector
        targetVector = (Vector2)(targetTrans.position-transform.position).normalized;
        prevVector = moveVector;

        // Perform the calculation
        moveVector = (moveVector + targetVector * calcBias * Time.fixedDeltaTime).normalized;

        // Modulate speed based on angle movement
        moveSpeedLerpValue = Vector2.Angle(prevVector, moveVector) * 0.00555f;
        moveSpeed = Mathf.Lerp(baseMoveSpeed, 0f, moveSpeedLerpValue);
    }
}
