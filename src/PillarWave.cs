/*
 * Specializes a Wave whose pooled items are earth pillars. At start it copies the spawn and
 * destroy delays to every pillar and mutes each pillar's own audio.
 */
using UnityEngine;

public class PillarWave : Wave {
    static GameObject prefab;
    public static GameObject Prefab {
        get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/PillarWave.prefab")); }
    }

    EarthPillar[] earthPillars;

    /// <summary>
    /// Both delays must be set before Start, the only place where they are copied to the pillars.
    /// </summary>
    [HideInInspector]
    public float pillarDestroyDelay = 0f;
    [HideInInspector]
    public float pillarSpawnDelay = 0.5f;

    public override void Start() {
        base.Start();

        earthPillars = new EarthPillar[wavePoolSize];

        for (int i = 0; i < wavePoolSize; i++) {
            earthPillars[i] = wavePoolTrans[i].GetComponent<EarthPillar>();
            earthPillars[i].spawnDelay = pillarSpawnDelay;
            earthPillars[i].destroyDelay = pillarDestroyDelay;
            earthPillars[i].playAudio = false;
        }
    }
}
