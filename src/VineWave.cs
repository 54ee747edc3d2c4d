/*
 * Runs a Wave whose pooled columns carry VineTrap components. Start caches one VineTrap per pool
 * slot, and DestroyColumn tells that column's vine to die.
 */
using UnityEngine;

public class VineWave : Wave
{
    private static GameObject prefab;
    public static GameObject Prefab
    {
        get
        {
            return prefab ?? (
                prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/VineWave.prefab"));
        }
    }

    private VineTrap[] vineTraps;

    public override void Start()
    {
        base.Start();

        vineTraps = new VineTrap[wavePoolSize];
        for (int i = 0; i < wavePoolSize; i++)
            vineTraps[i] = wavePoolTrans[i].GetComponent<VineTrap>();
    }

    public override void DestroyColumn(int givenCount)
    {
        if (vineTraps[givenCount] == null)
            return;

        vineTraps[givenCount].DestroyVine();
        if (vineTraps[givenCount].gameObject != null && vineTraps[givenCount].gameObject.activeSelf)
            vineTraps[givenCount].transform.SetParent(null);
    }
}
