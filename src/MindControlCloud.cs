/*
 * Applies a mind-control damage-over-time effect to entities that its Attack child touches. Awake
 * subscribes OnTargetHit to the attack's collision event, and that handler filters out bosses,
 * repeat hits and ungrabbable targets before adding the effect. Start and OnActivateSkill only
 * play sound, dust and camera shake.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Chaos;
using Chaos.TransformExtensions;

public class MindControlCloud : MonoBehaviour {
    static GameObject prefab;
    public static GameObject Prefab {
        get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/MindControlCloud.prefab")); }
    }

    [HideInInspector]
    public Attack attack;
    List<Entity> hitEntityList = new List<Entity>();

    public float duration = 5f;

    void Awake () {
        attack = transform.FindAndGet<Attack>("Attack");
        attack.entityCollisionEventHandlers += OnTargetHit;
    }
	
	void Start () {
        SoundManager.PlayAudioWithDistance("Charm", transform.position);
    }

    public void OnActivateSkill() {
        PoolManager.GetPoolItem<DustEmitter>().EmitCircle(120, 2f, 5f, emitPosition: transform.position, emitterRotation: new Vector3(20f, 0, 0f));

        CameraController.ShakeCamera(.8f);

        SoundManager.PlayAudioWithDistance("PopClear", transform.position);

        SoundManager.PlayAudioWithDistance("WindArrowStart", transform.position, overridePitch: SoundManager.StandardPitchRange);
    }

    void OnTargetHit(Entity givenEnt) {
        if (givenEnt == null)
            return;
        if (givenEnt is MiniBoss || givenEnt is Boss)
            return;
        // hitEntityList is never cleared, so each entity gets the effect at most once over the
        // cloud's lifetime.
        if (hitEntityList.Contains(givenEnt))
            return;
        // Entities without a dot manager, or whose health is marked ignoreGrab, are skipped before
        // they are recorded, so they are checked again on later hits.
        if (givenEnt.dotManager == null
            || givenEnt.health.ignoreGrab)
            return;

        hitEntityList.Add(givenEnt);
        givenEnt.dotManager.Add(new MindControlCloudDotEffect(givenEnt, duration));
    }
}
