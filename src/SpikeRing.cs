/*
 * Spawns expanding rings of spikes as a wave attack, building on the Wave base class. Each ring
 * places earth bursts and optional floor cracks at evenly spaced points, and ActivateWave sizes a
 * circular trigger just beyond the ring. An empowered ring draws all rings but the last at once in
 * Start, then cuts the base to a single wave before base.Start runs.
 */
using Chaos;
using UnityEngine;

public class SpikeRing : Wave
{
    public static GameObject Prefab { get { return ringPrefab ?? (ringPrefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/SpikeRing.prefab")); } }

    public bool isEmpowered;
    public bool offsetSpawn;
    public bool useFloorCrack = true;
    /// <summary>
    /// Ring radius grows by ringRadiusIncrement per wave: 1.5, 2.125, 2.75 and so on.
    /// </summary>
    private float initRingRadius = 1.5f;
    public float ringRadiusIncrement = 0.625f;
    private float currentRadius;
    private CircleCollider2D waveCollider;

    public int initSpawnCount = 7;

    private static GameObject ringPrefab;

    public override void Start()
    {
        stopLayerMask = ChaosCollisions.layerAll;

        if (isEmpowered)
        {
            // With maxWaveCount 4 this draws rings at radii 1.5, 2.125 and 2.75 immediately,
            // leaving wavesElapsed at 3.
            wavesElapsed = 0;

            while (wavesElapsed < maxWaveCount - 1)
            {
                currentRadius = initRingRadius + ringRadiusIncrement * wavesElapsed;
                CreateSpikeRing();
                wavesElapsed++;
            }

            // Set before base.Start so the base sets up only one wave and one pool slot.
            maxWaveCount = 1;
            wavePoolSize = 1;
        }

        base.Start();

        SoundManager.PlayAudioWithDistance("GroundSlam", transform.position, null, 24, -1, SoundManager.StandardPitchRange);

        PoolManager.GetPoolItem<DustEmitter>().EmitCircle(40, 1);

        if (useFloorCrack)
            PoolManager.GetPoolItem<FloorCrackEffect>().Crack(transform.position);
    }

    public override GameObject CreateWaveCollisionDetector(Transform parentTrans)
    {
        GameObject waveCollisionDetector = new GameObject("WaveCollisionDetector");
        waveCollisionDetector.transform.SetParent(parentTrans);
        waveCollisionDetector.transform.localPosition = Vector3.zero;
        waveCollisionDetector.AddComponent<WaveCollisionDetector>().waveCollisionEventHandler += OnWaveCollision;
        waveCollider = waveCollisionDetector.AddComponent<CircleCollider2D>();
        waveCollider.isTrigger = true;
        // Starts disabled and is enabled by ActivateWave once its radius matches the current ring.
        waveCollider.enabled = false;

        return waveCollisionDetector;
    }

    public override void ActivateWave()
    {
        if (wavePoolAttacks[waveCount].collider != null)
            wavePoolAttacks[waveCount].collider.enabled = false;

        // For wave 2 the ring is at 2.75 and the collider radius below becomes 3.25.
        currentRadius = initRingRadius + ringRadiusIncrement * wavesElapsed;
        CreateSpikeRing();
        base.ActivateWave();

        // The extra half unit lets the hit circle reach just past the spikes.
        currentRadius += 0.5f;

        if (wavePoolAttacks[waveCount].collider != null)
            ((CircleCollider2D)wavePoolAttacks[waveCount].collider).radius = currentRadius;

        waveCollider.radius = currentRadius;
        waveCollider.enabled = true;

        CameraController.ShakeCamera(0.5f);

        // The wave's pooled object is removed 0.2 seconds after activation, so each ring hits only
        // briefly.
        Destroy(wavePoolTrans[waveCount].gameObject, 0.2f);
    }

    private void CreateSpikeRing()
    {
        // Slots are twice the spike count and the loop steps by two, so each ring has 7 plus the
        // wave number spikes; offsetSpawn uses the odd slots, turning the ring by half a spike
        // gap.
        int totalSpikeCount = (initSpawnCount + wavesElapsed) * 2;
        Vector3 center = transform.position;
        Vector3 calcPos;

        for (int i = (!offsetSpawn ? 0 : 1); i < totalSpikeCount; i += 2)
        {
            calcPos = (Vector3)(Globals.GetCirclePositionVector(totalSpikeCount, i) * currentRadius) + center;

            // Positions where CheckCircle with a 0.25 radius returns false get no effects.
            if (!Globals.CheckCircle(calcPos, 0.25f, ChaosCollisions.layerAll))
                continue;

            PoolManager.GetPoolItem<ParticleEffect>("EarthWaveEffect").Emit(1, calcPos);

            if (useFloorCrack)
                PoolManager.GetPoolItem<FloorCrackEffect>().Crack(calcPos);
        }
    }
}
