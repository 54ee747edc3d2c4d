/*
 * Marker that follows a target entity's hurt box and stacks up to three levels. Each TargetHit
 * raises the level, deals damage at an attack level tied to it, spawns an explosion and shows one
 * orbiting object per level. When the duration stopwatch stops running the level drops by one and
 * an orbital is hidden; reaching zero clears the target, and the next Update destroys the marker.
 * FixedUpdate moves the marker and drives the active orbitals around it.
 */
using UnityEngine;
using Chaos;

public class MobiusIgnitionMarker : MonoBehaviour
{
    private static GameObject prefab;
    private int markerLevel;
    private const int markerLevelMax = 3;
    [HideInInspector]
    public Entity targetEntity;
    [HideInInspector]
    public Attack attack;
    private GameObject orbital;
    [HideInInspector]
    public Vector2 attackVector = Vector2.zero;
    private ChaosQuickStopwatch durationStopwatch = new ChaosQuickStopwatch(3.5f);
    private Movement[] orbitalMoveArray = new Movement[markerLevelMax];

    public static GameObject Prefab
    {
        get
        {
            if (prefab == null) prefab = ChaosBundle.Get("Assets/Prefabs/PlayerSkills/MobiusIgnitionMarker.prefab");
            return prefab;
        }
    }

    public int MarkerLevel
    {
        get
        {
            return markerLevel;
        }
        // Clamped to 0..3, so decrementing at 0 stays 0 and hits beyond the third keep the level
        // at three.
        set { markerLevel = Mathf.Clamp(value, 0, markerLevelMax); }
    }

    private void Awake()
    {
        attack = GetComponent<Attack>();
        orbital = transform.Find("Orbital").gameObject;
        // Slot 0 is the prefab's own Orbital child; slots 1 and 2 are instantiated lazily in
        // TargetHit.
        orbitalMoveArray[0] = orbital.GetComponent<Movement>();
    }

    private void Start()
    {
        durationStopwatch.IsRunning = true;
    }

    private void Update()
    {
        if (targetEntity == null)
        {
            Destroy(gameObject);
            return;
        }
        if (!durationStopwatch.IsRunning)
        {
            // A marker never hit is at level 0, so its first expiry clears the target. Example:
            // level 3 expires to 2, the orbital at index 2 is hidden and the remaining two are
            // respaced.
            MarkerLevel--;
            if (MarkerLevel == 0)
            {
                targetEntity = null;
            }
            else
            {
                durationStopwatch.IsRunning = true;
                orbitalMoveArray[MarkerLevel].gameObject.SetActive(false);
                for (int i = 0; i < MarkerLevel; i++)
                {
                    orbitalMoveArray[i].InitOrbitAngle(Globals.GetCirclePositionVector(MarkerLevel, i));
                }
            }
            return;
        }
    }

    private void FixedUpdate()
    {
        if (targetEntity == null) return;
        transform.position = targetEntity.hurtBoxTransform.position;
        for (int i = 0; i < MarkerLevel; i++)
        {
            orbitalMoveArray[i].OrbitTarget(transform.position);
        }
    }

    public void TargetHit()
    {
        if (targetEntity == null || targetEntity.health == null) return;
        MarkerLevel++;
        durationStopwatch.IsRunning = true;
        // The attack info level is one above the marker level, so marker levels 1 to 3 use attack
        // levels 2 to 4.
        attack.ChangeAttackInfoLevel(MarkerLevel + 1);
        attack.atkInfo.knockbackVector = attackVector * attack.atkInfo.knockbackMultiplier;
        targetEntity.health.TakeDamage(attack.atkInfo);
        FireExplosion.SpawnExplosion(transform.position, 0.5f, 1f);

        for (int i = 0; i < MarkerLevel; i++)
        {
            if (orbitalMoveArray[i] == null)
            {
                orbitalMoveArray[i] = Instantiate(orbital, transform.position, Quaternion.identity, transform).GetComponent<Movement>();
            }
            orbitalMoveArray[i].gameObject.SetActive(true);
            // Orbit speed grows with level, for example 4 at level 2.
            orbitalMoveArray[i].orbitSpeed = 2f + MarkerLevel;
            orbitalMoveArray[i].InitOrbitAngle(Globals.GetCirclePositionVector(MarkerLevel, i));
        }
    }
}
