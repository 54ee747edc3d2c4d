/*
 * A timed ice area whose attack collider switches on while each interval runs and off when it
 * reaches Ready, on a repeating stopwatch. The object destroys itself once that stopwatch reports
 * Done.
 */
using UnityEngine;
using Chaos;
using Chaos.AnimatorExtensions;

public class IceField : MonoBehaviour
{
    private static GameObject prefab;
    public static GameObject Prefab
    {
        get
        {
            if (prefab == null) { prefab = ChaosBundle.Get("Assets/Prefabs/EnemySkills/IceField.prefab"); }
            return prefab;
        }
    }

    //Components
    [HideInInspector]
    public Attack attack;

    //Properties
    [HideInInspector]
    public float duration = 1f;
    private float hitInterval = 0.5f;

    //Attributes
    private int durationStopwatchID = -1;

    private void Awake()
    {
        attack = transform.Find("AttackBox").GetComponent<Attack>();
        // This overrides the field default of 1 and any value set before Awake; a value set after
        // Awake but before Start still counts.
        duration = 10f;
    }

    private void Start()
    {
        // The number of intervals is duration / hitInterval, rounded: 10 / 0.5 gives 20 intervals
        // of half a second each.
        durationStopwatchID = ChaosStopwatch.Begin(0f, true, hitInterval, Mathf.RoundToInt(duration / hitInterval));
        SoundManager.PlayAudioWithDistance("IceField", transform.position);
    }

    private void Update()
    {
        switch (ChaosStopwatch.CheckInterval(durationStopwatchID, true))
        {
            case StopwatchState.Running:
                attack.collider.enabled = true;
                break;
            case StopwatchState.Ready:
                attack.collider.enabled = false;
                break;
            case StopwatchState.Done:
                Destroy(gameObject);
                break;
        }
    }
}
