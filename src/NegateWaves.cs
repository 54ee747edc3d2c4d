/*
 * Cancels waves that enter this object's trigger. OnTriggerEnter2D finds the wave through the
 * collider's WaveCollisionDetector and filters out waves that must not be negated. It then calls
 * the wave's OnNegate and plays a camera shake, a hit spark and a sound at the wave's position.
 */
using System.Collections.Generic;
using UnityEngine;

public class NegateWaves : MonoBehaviour {
    Attack attack;
    Transform otherTrans;
    WaveCollisionDetector otherWCD;
    Wave otherScript;
    List<string> incomingTargetList;

    [HideInInspector]
    public GameObject parentObject;
    [HideInInspector]
    public Animator parentAnim;

    public string skillCategory = string.Empty;

    void Awake() {
        attack = GetComponent<Attack>();
    }

    /// <summary>
    /// An empty skillCategory falls back to the category in the attached Attack's info, when both
    /// the Attack and its info exist.
    /// </summary>
    void Start() {
        if (skillCategory == string.Empty)
            if (attack != null)
                if (attack.atkInfo != null)
                    skillCategory = attack.atkInfo.skillCategory;
    }

    void OnTriggerEnter2D(Collider2D other) {
        if (other == null || other.transform == null)
            return;

        otherTrans = other.transform;
        otherWCD = otherTrans.GetComponent<WaveCollisionDetector>();

        // set up code to work w/ the WaveCollisionDetector object
        if (otherWCD != null)
            otherScript = otherWCD.parentWave;
        else
            otherScript = null;

        // return if the other wasn't a wave, if it's ignoreWaveCollisions, or if it's a friendly wave
        if (otherScript == null || otherScript.ignoreWaveCollisions || !otherScript.IsSpawning
            || (otherScript.parentObject != null && otherScript.parentObject == parentObject)
            || otherScript.waveAtkInfo == null || otherScript.waveIsUltimate)
            return;

        incomingTargetList = otherScript.waveAtkInfo.targetNames;

        // A wave is never negated by a negator of the same skill category.
        if (skillCategory == otherScript.waveSkillCategory)
            return;

        // A negator whose category contains "Player" only cancels waves whose target list includes
        // an ally name; waves aimed only at others pass through.
        if (skillCategory.Contains("Player")
            && !incomingTargetList.Contains(Globals.allyHBStr)
            && !incomingTargetList.Contains(Globals.allyFCStr))
            return;

        otherScript.OnNegate();
        CameraController.ShakeCamera(0.25f);
        PoolManager.GetPoolItem<HitSparkEmitter>().EmitSingle(HitSparkType.Large, otherTrans.position, otherTrans.position);
        SoundManager.PlayAudioWithDistance("ImpactNegate", otherTrans.position);
    }
}
