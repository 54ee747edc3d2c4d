/*
 * Plays a one-shot burst of particles tinted by element, stops emission when a stopwatch for
 * duration ends, and destroys the object a further destroyDelay later so the last particles can
 * finish. The object can track a transform each frame through LateUpdate.
 */
using UnityEngine;
using System.Collections.Generic;

public class ElementalStatusEffect : MonoBehaviour {

    #region Variables

    public ElementType element = ElementType.Neutral;
    [HideInInspector]
    public int burstCount = 200;
    [HideInInspector]
    public float duration = 0.5f;
    float destroyDelay = 1;

    public Transform followTrans;
    ParticleSystem particleSys;
    int durationStopwatchID;

    static GameObject prefab;


    /// <summary>
    /// Start indexes this table by element, so an element type not listed here throws
    /// KeyNotFoundException.
    /// </summary>
    static Dictionary<ElementType, Color> elementColorDictionary = new Dictionary<ElementType, Color>() { 
        {ElementType.Neutral, Color.black },
        {ElementType.Chaos, Color.black },
        {ElementType.Fire, new Color(1f, 0.5f, 0)},
        {ElementType.Air, Color.white},
        {ElementType.Earth, new Color(0.45f, 0.75f, 0.5f)},
        {ElementType.Lightning, Color.yellow},
        {ElementType.Water, new Color(0.4f, 0.6f, 1f)},
    }; 

    #endregion
    #region Properties

    public static GameObject Prefab {
        get {
            return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Effects/ElementalStatusEffect.prefab"));
        }
    }

    #endregion
    #region Initialization / Update

    void Awake() {
        particleSys = GetComponent<ParticleSystem>();
    }

    void Start() {
        particleSys.startColor = elementColorDictionary[element];
        particleSys.Emit(burstCount);
        particleSys.Play();

        durationStopwatchID = ChaosStopwatch.Begin(duration);
        // With the default duration 0.5 and delay 1, the object is destroyed 1.5 seconds after
        // Start, while emission stops at the first Update after 0.5.
        Destroy(gameObject, duration + destroyDelay);
    }

	// Update is called once per frame
	void Update () {
        if (ChaosStopwatch.Check(durationStopwatchID)) {
            particleSys.Stop();
        }
	}

    // For followTrans
    void LateUpdate() {
        // Following happens in LateUpdate so it uses the target's position after that target has
        // moved in its own Update.
        if (followTrans != null && transform != null) {
            transform.position = followTrans.position;
        }
    }
    #endregion
}
