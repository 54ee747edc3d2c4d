/*
 * Runs a blizzard area. Icicles rain at random points inside the attack circle while the attack
 * collider pulses over the duration. Afterwards the light, particles and casting circle shut down
 * and the object is destroyed. Start sizes everything from the object's x scale, spawns or adopts
 * a casting circle and starts the hit stopwatch. FixedUpdate spawns icicle batches, moves the area
 * when useMovement is set, and reacts to the stopwatch state.
 */
using UnityEngine;

public class Blizzard : MonoBehaviour
{    
    private static GameObject prefab;

    [HideInInspector] public float duration = 2.5f;
    [HideInInspector] public int maxHitCount = 10;
    public bool ignoreDestroy;
    [HideInInspector] public bool showCastCircle = true;
    private float currentScale;
    private float currentAtkRadius;
    [HideInInspector] public bool playSound = true;
    private Vector2 animSpeedRange = new Vector2(2f, 5f);
    private ChaosQuickStopwatch icicleStopwatch;
    private int icicleSpawnCount = 1;
    private Vector2 icicleSpawnOffset;
    private bool queuedForDestroy;
    private float icicleSpawnInterval = 0.06f;
    private int hitCDStopwatchID;
    private float hitDelay;
    private bool initialSpawnInterval = true;
    [HideInInspector] public Attack attackBox;
    private CircleCollider2D attackCollider;
    private ParticleSystem[] particleSystems;
    private Light light;
    [HideInInspector] public CastingCircle castingCircle;
    [HideInInspector] public bool spinCastingCircle;
    [HideInInspector] public Color? castingCircleColor;
    [HideInInspector] public Movement movement;
    [HideInInspector] public bool useMovement;

    public static GameObject Prefab
    {
        get
        {
            return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/Blizzard.prefab"));
        }
    }

    private void Awake()
    {
        attackBox = transform.Find("BlizzardAttack").GetComponent<Attack>();
        attackCollider = attackBox.GetComponent<CircleCollider2D>();
        attackCollider.enabled = false;
        particleSystems = GetComponentsInChildren<ParticleSystem>();
        light = GetComponentInChildren<Light>();
        movement = GetComponent<Movement>();
    }

    private void Start()
    {
        currentScale = transform.localScale.x;
        currentAtkRadius = attackCollider.radius;

        // A circle assigned before Start is kept instead of replaced, but it is still parented and
        // configured below.
        if (showCastCircle && castingCircle == null)
        {
            castingCircle = CastingCirclePool.Spawn(
                spinCastingCircle ? "Draw" : "DrawInsideOut", transform.position, true, gameObject,
                true, false, 0f, transform.localScale.x * currentAtkRadius, 0f,
                castingCircleColor, 0.01f);
        }

        if (castingCircle != null)
        {
            castingCircle.SetParent(gameObject);
            castingCircle.disableWithParent = true;
            castingCircle.trackParent = useMovement;
        }

        maxHitCount = Mathf.Max(0, maxHitCount);
        // Hits are spread evenly over the duration; the defaults request 10 intervals of 2.5 / 10
        // = 0.25 s.
        hitDelay = duration / maxHitCount;
        hitCDStopwatchID = ChaosStopwatch.Begin(hitDelay, true, hitDelay, maxHitCount, 0);

        if (playSound)
        { SoundManager.PlayAudioWithDistance("Blizzard", null, transform, 24f, -1f, 1f, false); }

        icicleStopwatch = new ChaosQuickStopwatch(icicleSpawnInterval);
        // One icicle per batch for each started unit of scale, so a scale of 1.5 gives 2.
        icicleSpawnCount = Mathf.CeilToInt(currentScale);

        //Scale magic
        for (int i = particleSystems.Length - 1; i >= 0; i--)
        { particleSystems[i].transform.localScale *= currentScale; }
    }

    private void SpawnIcicle(bool flash = false)
    {
        // The offset falls inside the collider's world-space radius, which is its radius times the
        // object scale.
        icicleSpawnOffset = Random.insideUnitCircle * currentAtkRadius * currentScale;

        PoolManager.GetPoolItem<BlizzardIcicle>().Emit(
            (Vector2)transform.position + icicleSpawnOffset,
            4f - icicleSpawnOffset.y, animSpeedRange,
            flash);
    }

    private void FixedUpdate()
    {
        // When ignoreDestroy is set the whole update is skipped, so no icicles, movement or hits
        // happen at all.
        if (ignoreDestroy || queuedForDestroy) { return; }

        // Each time the quick stopwatch is found stopped it is restarted with the 0.06 s interval
        // and a batch is spawned; the very first batch is ten flashing icicles instead.
        if (!icicleStopwatch.IsRunning)
        {
            icicleStopwatch.IsRunning = true;

            if (initialSpawnInterval)
            {
                initialSpawnInterval = false;

                for (int i = 0; i < 10; i++)
                { SpawnIcicle(true); }
            }
            else
                for (int i = 0; i < icicleSpawnCount; i++)
                { SpawnIcicle(); }
        }

        if (useMovement)
        { movement.MoveToMoveVector(0f, false); }

        switch (ChaosStopwatch.CheckInterval(hitCDStopwatchID, true))
        {
            case StopwatchState.Running:
                attackCollider.enabled = true;
                break;
            case StopwatchState.Ready:
                SoundManager.PlayAudioWithDistance("BlizzardLoop", transform.position, null, 24f, -1f, SoundManager.StandardPitchRange, false);
                // Stun is turned off at the first Ready state and never turned back on, so only
                // hits before that point can stun.
                attackBox.atkInfo.canHitStun = false;
                attackCollider.enabled = false;
                break;
            case StopwatchState.Done:
                Disable();
                // Disable sets queuedForDestroy, so FixedUpdate returns early from then on and
                // this branch runs only once.
                Destroy(gameObject, 2f);
                break;
            default:
                break;
        }
    }

    private void Disable()
    {
        queuedForDestroy = true;
        attackCollider.enabled = false;
        light.enabled = false;

        if (castingCircle != null)
        { castingCircle.Reset(false); }

        for (int i = 0; i < particleSystems.Length; i++)
        { particleSystems[i].Stop(); }
    }

    public void Stop()
    {
        // Only the hit timer is stopped here; the shutdown itself happens in FixedUpdate,
        // depending on what CheckInterval reports afterwards.
        ChaosStopwatch.Stop(hitCDStopwatchID);
    }
}
