/*
 * A spinning fire boomerang that eases its speed from a fixed start value to its configured speed.
 * Each physics step it steers toward a target point, which becomes its owner's position while
 * returning. A looping spin sound is kept playing and is stopped on reset. A forced return resets
 * the boomerang instead of flying it back.
 */
using UnityEngine;

public class FireBoomerang : Projectile
{
    static GameObject prefab;
    public static GameObject Prefab
    { get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/FireBoomerang.prefab")); } }

    [HideInInspector]
    public Transform parentTrans;
    [HideInInspector]
    public Vector3 targetLocation = Vector3.zero;

    public float homingBias = 5f;
    float moveSpeedLerpTime = 1f;
    float baseMoveSpeed = 8f;

    Vector2 originalMoveVector;
    Vector2 targetVector;
    float timePercentage;
    AudioSource spinAudio;
    int speedStopwatchID;
    float originalMoveSpeed;

    public override void Start()
    {
        base.Start();
        originalMoveVector = moveVector;
        // The return is considered complete within one unit of the owner.
        returningSnapDistance = 1;

        originalMoveSpeed = moveSpeed;

        speedStopwatchID = ChaosStopwatch.Begin(moveSpeedLerpTime);
    }

    public override void OnBoomerangReturn()
    {
        base.OnBoomerangReturn();
        InitTimers();
    }

    public override void Update()
    {
        base.Update();
        PlayAudio();
      
    }

    public override void FixedUpdate()
    {
        // Over one second, speed moves from 8 to the configured value; with a configured speed of
        // 16, the halfway point gives 12.
        moveSpeed = Mathf.Lerp(baseMoveSpeed, originalMoveSpeed, ChaosStopwatch.GetTimePercentage(speedStopwatchID));
        base.FixedUpdate();

        timePercentage = ChaosStopwatch.GetTimePercentage(flyStopwatchID);

        if (boomerangReturning && parentTrans != null)
        {
            targetLocation = parentTrans.position;
        }
        targetVector = (Vector2)(targetLocation - transform.position).normalized;

        // Adds a fraction of the target direction each step. With bias 5 and a 0.02 step, it adds
        // 0.1 before normalizing, so turns are gradual.
        moveVector = (moveVector + (targetVector * homingBias * Time.fixedDeltaTime)).normalized;
    }

    public override void ForceProjectileToReturn()
    {
        ResetProjectile();
    }

    public override void ResetProjectile()
    {
        base.ResetProjectile();
        FireExplosion.SpawnExplosion(transform.position, 0.5f, 0.5f);
        if (spinAudio != null)
        {
            spinAudio.Stop();
        }
    }

    void PlayAudio()
    {
        // Starts a new loop whenever the previous one has ended or was never started.
        if (spinAudio == null || !spinAudio.isPlaying)
        {
            spinAudio = SoundManager.PlayAudioWithDistance("FireSpinLoop", originTrans: transform);
        }
    }
}
