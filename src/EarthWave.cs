/*
 * Builds an earth wave on Wave that holds off for waveStartDelay before the base logic runs. Start
 * makes one dust emitter per pooled segment. It also sets up each segment's EarthFloorSpike so the
 * spike neither times out nor destroys itself. A casting circle draws during the wait. When the
 * start stopwatch ends, Update sets the spawn interval and lets the base Update and FixedUpdate
 * run. Each ActivateWave moves a dust emitter to the new segment, raises that segment's spike and
 * emits an effect. Only the first collision is handled.
 */
using UnityEngine;

public class EarthWave : Wave
{
    private static GameObject prefab;
    public static GameObject Prefab { get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/EarthWave.prefab")); } }

    [HideInInspector] public float waveStartDelay = 0.5f;
    private int startStopwatchID;
    private bool started, stopped;

    public bool disableCastingCircle;

    public bool singleHitOnly;

    private DustEmitter[] dustEmitters;
    private CastingCircle castCircle;
    private EarthFloorSpike[] earthFloorSpikes;

    public override void Awake()
    {
        base.Awake();
        // The wave stops on any wall layer.
        stopLayerMask = ChaosCollisions.layerAllWall;
    }

    public override void Start()
    {
        base.Start();

        startStopwatchID = ChaosStopwatch.Begin(waveStartDelay);
        started = stopped = false;

        // Both arrays are sized by wavePoolSize and indexed by waveCount in ActivateWave, so
        // waveCount has to stay below wavePoolSize.
        dustEmitters = new DustEmitter[wavePoolSize];
        for (int i = 0; i < wavePoolSize; i++)
        {
            dustEmitters[i] = Instantiate(DustEmitter.Prefab, transform.position, Quaternion.identity).GetComponent<DustEmitter>();
            dustEmitters[i].transform.SetParent(transform);
        }
        dustEmitters[0].transform.position = transform.position;

        if (!disableCastingCircle)
        {
            castCircle = CastingCirclePool.Spawn("Draw", transform.position,
            trackParentVal: true, parentObj: gameObject, color: CastingCircle.enemyColor, drawTime: waveStartDelay * 0.75f,
            unitSizeX: 1.5f, unitSizeY: 1.5f);
        }

        earthFloorSpikes = new EarthFloorSpike[wavePoolSize];
        for (int i = 0; i < wavePoolSize; i++)
        {
            EarthFloorSpike eSpike = wavePoolTrans[i].GetComponent<EarthFloorSpike>();
            // These flags turn off the spike's own shaking, auto-destroy, floor collider and
            // duration, leaving its lifetime to the wave.
            eSpike.shakeOnSpawn = eSpike.autoDestroy = eSpike.useFloorCollider = eSpike.useDuration = false;
            eSpike.breakDelay = -1;
            earthFloorSpikes[i] = eSpike;
        }
    }

    public override void Update()
    {
        if(!started)
        {
            // The circle is nulled after Reset, so StopWave does not reset it a second time.
            if(ChaosStopwatch.Check(startStopwatchID) == true)
            {
                ChangeInterval(spawnRate, maxWaveCount);
                started = true;
                
                if(castCircle != null)
                {
                    castCircle.Reset();
                    castCircle = null;
                }
            }
            else
            {
                return;
            }
        }

        base.Update();
    }

    public override void FixedUpdate()
    {
        // Physics steps of the base wave are skipped until the start delay has passed.
        if(started)
        {
            base.FixedUpdate();
        }
    }
    
    public override void ActivateWave()
    {
        base.ActivateWave();
        dustEmitters[waveCount].transform.position = wavePoolTrans[waveCount].position;
        earthFloorSpikes[waveCount].Activate(true, false);
        PoolManager.GetPoolItem<ParticleEffect>("EarthWaveEffect").Emit(position: wavePoolTrans[waveCount].position);
    }
    public override void HandleCollision(Collider2D other)
    {
        // The stopped flag makes every collision after the first return before reaching the base
        // handler or the sound.
        if (stopped)
            return;

        stopped = true;

        base.HandleCollision(other);
        SoundManager.PlayAudioWithDistance("ExplosionShort", transform.position, overridePitch: UnityEngine.Random.Range(0.9f, 1.1f));

        // For a head-only single-hit wave, every segment's attack object is deactivated, so no
        // segment can hit again.
        if(waveCollideOnlyAtHead && singleHitOnly)
        {
            for(int i = 0; i < wavePoolSize; i++)
            {
                if (wavePoolAttacks[i] != null)
                    wavePoolAttacks[i].gameObject.SetActive(false);
            }
        }
    }

    public override void StopWave(bool status = true)
    {
        base.StopWave(status);

        if(castCircle != null)
        {
            castCircle.Reset();
            castCircle = null;
        }
    }
}
