/*
 * Charges a chaos pillar for readyTime, then bursts into a run of repeated hits. Its attack
 * collider is enabled on each interval's Ready state and disabled while the interval runs. Update
 * handles the one-time switch from charge to burst, FixedUpdate drives the hit intervals through
 * hitStopwatchID, and OnTargetHit replaces that stopwatch on the first real hit. The timing fields
 * are public so that a spawner such as ChaosWave can set them before Start. StopAttack ends the
 * hits, plays BurstEnd and destroys the object one second later.
 */
using UnityEngine;

public class ChaosPillar : MonoBehaviour
{
    private static GameObject prefab = null;
    public static GameObject Prefab { get { return prefab == null ? prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/ChaosPillar.prefab") : prefab; } }
    [HideInInspector]
    public Animator anim;
    [HideInInspector]
    public Attack attack;
    private Collider2D attackCollider;

    public int finalAttackLevel = 1;
    public float readyTime = 0.5f;
    private int readyStopwatchID = -1;
    private bool readyComplete = false;
    public float attackDuration = 0.75f;
    public float hitInterval = 0.125f;
    private int hitStopwatchID = -1;
    public int maxHitCount = 6;
    private bool attackComplete = false;
    private bool targetHit = false;

    public bool useChargeEffect = true;
    private ParticleEffect chargeEffect;
    private ParticleEffect blobChargeEffect;
    public bool useCastCircle = true;
    private CastingCircle castCircle;

    private ParticleSystem chaosEmitter;
    private ParticleSystem.EmissionModule chaosEmitterEmissionMod;
    public bool playSFXOnInterval = false;
    private AudioSource pillarAudio;

    private void Awake()
    {
        anim = GetComponent<Animator>();
        Transform attackTransform = transform.Find("Attack");
        attack = attackTransform.GetComponent<Attack>();
        attackCollider = attackTransform.GetComponent<Collider2D>();
        // Removing the handler before adding it keeps OnTargetHit from being subscribed twice to
        // the same attack.
        attack.entityCollisionEventHandlers -= OnTargetHit;
        attack.entityCollisionEventHandlers += OnTargetHit;
        chaosEmitter = transform.Find("ChaosEmitter").GetComponent<ParticleSystem>();
        chaosEmitterEmissionMod = chaosEmitter.emission;
    }
    private void Start()
    {
        anim.Play("Ready", -1, 0);
        readyStopwatchID = ChaosStopwatch.Begin(readyTime);

        if (useChargeEffect)
        {
            chargeEffect = PoolManager.GetPoolItem<ParticleEffect>("ChaosChargeEffect");
            chargeEffect.Play(2, transform.position, null, readyTime * 0.5f, null, default, 0, true);
            chargeEffect.Play(2, transform.position + new Vector3(UnityEngine.Random.Range(0.0f, 0.25f), UnityEngine.Random.Range(0.0f, 0.25f), 0), null, readyTime * 0.5f, null, default, 0, true);
            chargeEffect.Play(2, transform.position + new Vector3(UnityEngine.Random.Range(0.0f, 0.25f), UnityEngine.Random.Range(0.0f, 0.25f), 0), null, readyTime * 0.5f, null, default, 0, true);
            blobChargeEffect = PoolManager.GetPoolItem<ParticleEffect>("ChaosBlobChargeEffect");
            blobChargeEffect.Play(30, transform.position, null, readyTime * 0.5f, null, default, 0, true);
        }
        if (useCastCircle)
        {
            // A readyTime of zero or less skips the casting circle, because the circle's duration
            // is derived from readyTime.
            if (readyTime > 0)
            {
                castCircle = CastingCirclePool.Spawn("Draw", transform.position, true, gameObject, true, false, 0, 2, 2, CastingCircle.enemyColor, readyTime * 0.75f);
            }
        }

        SoundManager.PlayAudioWithDistance("ChaosFormLong", transform.position);
    }
    private void Update()
    {
        if (readyComplete)
        {
            return;
        }
        if (ChaosStopwatch.Check(readyStopwatchID))
        {
            readyComplete = true;
            if (castCircle != null)
            {
                castCircle.Reset(false);
            }
            anim.Play("Burst", -1, 0);
            CameraController.ShakeCamera(0.75f);
            chaosEmitterEmissionMod.enabled = true;
            chaosEmitter.Play();
            // Without a hit, the burst lasts ceil(attackDuration / hitInterval) intervals. With
            // the defaults, 0.75 / 0.125 gives 6 intervals.
            hitStopwatchID = ChaosStopwatch.Begin(0, true, hitInterval, Mathf.CeilToInt(attackDuration / hitInterval));
            CameraController.ShakeCamera(0.5f);
            HandleAudio();
        }
    }
    private void FixedUpdate()
    {
        if (attackComplete)
        {
            return;
        }
        if (readyComplete)
        {
            switch (ChaosStopwatch.CheckInterval(hitStopwatchID))
            {
                case StopwatchState.Running:
                    // The collider stays off between intervals, so an entity standing inside is
                    // only hit again when the next Ready state turns the collider back on.
                    attackCollider.enabled = false;
                    break;
                case StopwatchState.Ready:
                    if (targetHit)
                    {
                        // This applies only after a target was hit: the last interval, with no
                        // intervals remaining, switches the attack to finalAttackLevel for the
                        // closing strike.
                        if (ChaosStopwatch.GetRemainingIntervals(hitStopwatchID) == 0)
                        {
                            attack.ChangeAttackInfoLevel(finalAttackLevel);
                        }
                    }
                    attackCollider.enabled = true;
                    if (playSFXOnInterval)
                    {
                        SoundManager.PlayAudioWithDistance("ChaosStormEnd", transform.position, null, 24, -1, SoundManager.StandardPitchRange);
                    }
                    break;
                case StopwatchState.Done:
                    StopAttack();
                    StopChaosEmitter();
                    break;
            }
        }
    }
    private void OnTargetHit(Entity givenEnt)
    {
        // Only the first hit on a non-Destructible entity counts. Later hits, null entities and
        // destructibles leave the stopwatch unchanged.
        if (targetHit || givenEnt == null || givenEnt is Destructible)
        {
            return;
        }
        targetHit = true;
        // Restarts the hit stopwatch with maxHitCount intervals. A pillar that connects therefore
        // hits for maxHitCount intervals counted from the hit, instead of finishing the burst's
        // original count.
        hitStopwatchID = ChaosStopwatch.Begin(0, true, hitInterval, maxHitCount);
    }
    public void StopAttack()
    {
        attackComplete = true;
        attackCollider.enabled = false;
        anim.Play("BurstEnd", -1, 0);
        Destroy(gameObject, 1);
        HandleAudio(false);
    }
    private void HandleAudio(bool status = true)
    {
        if (status)
        {
            // A clip is started only when none is playing, so repeated calls do not stack copies
            // of the pillar sound.
            if (pillarAudio == null || !pillarAudio.isPlaying)
            {
                pillarAudio = SoundManager.PlayAudioWithDistance("ChaosPillar", transform.position);
            }
        }
        else
        {
            if (pillarAudio != null)
            {
                pillarAudio.Stop();
                pillarAudio = null;
            }
        }
    }
    private void StopChaosEmitter()
    {
        if (chaosEmitter == null)
        {
            return;
        }
        chaosEmitterEmissionMod.enabled = false;
        chaosEmitter.Stop();
    }
    private void OnDestroy()
    {
        // Stops emission even when the pillar is destroyed before reaching its Done state.
        StopChaosEmitter();
    }
}
