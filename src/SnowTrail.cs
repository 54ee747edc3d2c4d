/*
 * Stretches and turns one snow emitter so it lies between two points, emits a burst along it, and
 * can remove itself afterward. Awake finds the SnowEmitter child, and EmitTrail places it, fires
 * it and starts a stopwatch for the emitter's duration. Update does nothing until a trail has been
 * emitted. After that, it destroys the object when destroyAfterEffect is set and the stopwatch
 * check passes.
 */
using UnityEngine;

public class SnowTrail : MonoBehaviour
{
    static GameObject prefab;
    public static GameObject Prefab
    {
        get
        {
            return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Effects/SnowTrail.prefab"));
        }
    }

    ParticleSystem trailEmitter;
    public bool destroyAfterEffect;
    private bool trailEmitted;
    private int destroyStopwatchID;
    private int particleCount;

    void Awake()
    {
        Transform trailTrans = transform.Find("SnowEmitter");
        trailEmitter = trailTrans.GetComponent<ParticleSystem>();
    }

    public void EmitTrail(Vector2 startPos, Vector2 endPos, int givenParticleCount = 0)
    {
        float trailDist = Vector2.Distance(startPos, endPos);
        float halfTrailDist = trailDist * .5f;

        // Without a positive given count, this uses two particles per unit of distance, clamped to
        // 3..50. For example, a distance of 4.3 gives (int)8.6 = 8.
        particleCount = givenParticleCount > 0 ? givenParticleCount : Mathf.Clamp((int)(trailDist * 2f), 3, 50);

        Vector3 trailPos = new Vector3((startPos.x + endPos.x) * .5f, (startPos.y + endPos.y) * .5f, 0f);
        // The pivot point sits half the distance to the right of the start on the same y, and it
        // is used to measure the trail's angle.
        Vector3 pivotPos = new Vector3(startPos.x + halfTrailDist, startPos.y);
        float angle = 360f - Globals.Vector3AngleWithPivot(pivotPos, startPos, endPos);

        transform.position = trailPos;
        transform.localScale = new Vector3(halfTrailDist, transform.localScale.y, transform.localScale.z);
        transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y, angle);
        // Particle start rotation uses radians and the opposite sign of the z angle just set.
        trailEmitter.startRotation = -(Mathf.Deg2Rad * transform.localEulerAngles.z);
        trailEmitter.Emit(particleCount);
        trailEmitted = true;
        destroyStopwatchID = ChaosStopwatch.Begin(trailEmitter.duration);
    }

    void Update()
    {
        if (!trailEmitted)
        {
            return;
        }

        if (destroyAfterEffect && ChaosStopwatch.Check(destroyStopwatchID))
        {
            Destroy(gameObject);
        }
    }
}
