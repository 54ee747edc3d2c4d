/*
 * Draws a lightning streak between two points by stretching the object along the segment and
 * bursting the trail emitter. A short delay later it bursts a second emitter with the same count.
 * EmitTrail starts two stopwatches that Update polls. When the longer one expires, the object is
 * destroyed, or left idle for reuse when destroyAfterEffect is false. CreateTrail takes an
 * instance from the pool and calls EmitTrail.
 */
using UnityEngine;

public class LightningTrail : MonoBehaviour
{
    private ParticleSystem trailEmitter;
    private ParticleSystem postEmitter;

    public bool destroyAfterEffect;
    private bool trailEmitted;
    private bool postEmitted;

    private int destroyStopwatchID;
    private int postEmitStopwatchID;
    private float postEmitDelay;
    private int particleCount;
    private float trailDistance;

    // Unity functions
    private void Awake()
    {
        // Both child objects, named TrailEmitter and PostEmitter, must exist or Awake throws.
        trailEmitter = transform.Find("TrailEmitter").GetComponent<ParticleSystem>();
        postEmitter = transform.Find("PostEmitter").GetComponent<ParticleSystem>();

        postEmitDelay = 0.1f;

        trailEmitter.enableEmission = true;
    }

    private void Start()
    {
        trailEmitter.Play();
        postEmitter.Play();
    }

    private void Update()
    {
        // The stopwatch IDs hold nothing useful until EmitTrail has run.
        if (!trailEmitted) return;

        // postEmitted limits the second burst to once per trail.
        if (!postEmitted && ChaosStopwatch.Check(postEmitStopwatchID))
        {
            postEmitter.Emit(particleCount);
            postEmitted = true;
        }

        if (ChaosStopwatch.Check(destroyStopwatchID))
        {
            if (destroyAfterEffect && gameObject.gameObject != null)
            {
                Destroy(gameObject);
            }
            else
            {
                // Clearing the flag parks Update until the next EmitTrail.
                trailEmitted = false;
            }
        }
    }

    public void EmitTrail(Vector2 startPos, Vector2 endPos, int overrideCount = -1)
    {
        // Three particles per unit of length, clamped to 5–50, unless overrideCount is positive.
        // For example, length 4 gives 12, length 1 gives 3 raised to 5, and length 20 gives 60
        // capped at 50.
        trailDistance = Vector2.Distance(startPos, endPos);
        // Get particle count
        particleCount = overrideCount > 0 ? overrideCount : Mathf.Clamp((int)(trailDistance * 3), 5, 50);
        // Set inital position
        transform.position = (startPos + endPos) * 0.5f;
        // Scaling y by the length makes the unit-long prefab span exactly from start to end,
        // centred on the midpoint set above.
        transform.localScale = new Vector3(1.0f, trailDistance, 1.0f);
        transform.localEulerAngles = Globals.GetRotationVector((endPos - startPos).normalized);

        // Emit
        trailEmitter.Emit(particleCount);
        trailEmitted = true;
        // Resetting postEmitted lets a reused pooled instance fire its second burst again.
        postEmitted = false;

        postEmitStopwatchID = ChaosStopwatch.Begin(postEmitDelay);
        // The destroy timer covers both emitters' full durations and starts with the post delay,
        // so it runs out well after the post burst.
        destroyStopwatchID = ChaosStopwatch.Begin(trailEmitter.duration + postEmitter.duration);
    }

    public static void CreateTrail(Vector2 givenStart, Vector2 givenEnd, int givenCount = -1)
    {
        LightningTrail lightningTrail = PoolManager.GetPoolItem<LightningTrail>();
        lightningTrail.EmitTrail(givenStart, givenEnd, givenCount);
    }
}
