/*
 * Specializes a Wave whose pooled items are meteor strikes. At start it passes the cast-circle
 * settings to every pooled strike, and on each activation it gives the strike at the current wave
 * count its drop direction and animation speed.
 */
using UnityEngine;

public class MeteorWave : Wave {
    static GameObject prefab;
    public static GameObject Prefab {
        get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/MeteorWave.prefab")); }
    }

    [HideInInspector]
    public string dropString;
    [HideInInspector]
    public Color? castingCircleColor;
    [HideInInspector]
    public bool useCastCircle = true;
    public float castSpeed = 1f;

    MeteorStrike[] meteorStrikes;
    MeteorStrike currentMS;

    public override void Start() {
        base.Start();

        meteorStrikes = new MeteorStrike[wavePoolSize];
        for (int i = 0; i < wavePoolSize; i++) {
            meteorStrikes[i] = wavePoolTrans[i].GetComponent<MeteorStrike>();
            meteorStrikes[i].castColor = castingCircleColor;
            meteorStrikes[i].useCastCircle = useCastCircle;
        }
    }

    public override void ActivateWave() {
        base.ActivateWave();

        // waveCount must be a valid index below wavePoolSize; an empty dropString lets the strike
        // pick a random direction.
        currentMS = meteorStrikes[waveCount];
        currentMS.forceAnimDirection = dropString;
        currentMS.anim.speed = castSpeed;
    }
}
