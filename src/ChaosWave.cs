/*
 * Configures a Wave whose pooled pieces are ChaosPillars. It copies its own timing settings onto
 * each pillar and raises each pillar's final strike to attack level 2.
 */
using UnityEngine;

public class ChaosWave : Wave
{
    private static GameObject prefab = null;
    public static GameObject Prefab { get { return prefab == null ? prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/ChaosWave.prefab") : prefab; } }
    public float readyTime = 0.5f;
    public float attackDuration = 0.75f;
    public float hitInterval = 0.125f;
    public int maxHitCount = 6;
    protected ChaosPillar[] chaosPillars;
    private ChaosPillar currentCP;

    public override void Awake()
    {
        base.Awake();
        // Assigns an empty layer mask, so no layer is set as a stop layer for this wave.
        stopLayerMask = 0;
    }
    public override void Start()
    {
        base.Start();
        // base.Start runs first and fills wavePoolTrans. This loop depends on that pool.
        chaosPillars = new ChaosPillar[wavePoolSize];
        for (int i = 0; i < wavePoolSize; i++)
        {
            currentCP = wavePoolTrans[i].GetComponent<ChaosPillar>();
            currentCP.readyTime = readyTime;
            currentCP.attackDuration = attackDuration;
            currentCP.hitInterval = hitInterval;
            currentCP.maxHitCount = maxHitCount;
            currentCP.finalAttackLevel = 2;
            chaosPillars[i] = currentCP;
        }
    }
}
