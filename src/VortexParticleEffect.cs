/*
 * Plays all child particle systems together as a ring whose shape radius shrinks over time. Start
 * caches each system's shape, main and emission modules and turns emission off. Play records a
 * parent and either starts at once or first runs a delay stopwatch. In Update, whenever
 * ChaosStopwatch.Check passes for the current stopwatch, PlayImmediate starts a fresh one of
 * rotationTime length. While playing, Update lerps every radius from startRadius to endRadius
 * along that stopwatch's progress. A destroyed parent stops the effect.
 */
using UnityEngine;

public class VortexParticleEffect : MonoBehaviour
{
    private int pSysCount;
    private ParticleSystem[] pSysArray;
    private ParticleSystem.ShapeModule[] pSysShapeArray;
    private ParticleSystem.MainModule[] pSysMainArray;
    private ParticleSystem.EmissionModule[] pSysEmissionArray;

    public float startRadius = 3f;
    public float endRadius = .5f;
    public float rotationTime = 1f;
    private float calcRadius;

    int vortexStopwatchID = -1;
    public Vector2 startAngleRange;

    private Transform parentTrans;
    private bool isPlaying;
    private bool isActive;

    void Start()
    {
        pSysArray = GetComponentsInChildren<ParticleSystem>();
        pSysCount = pSysArray.Length;
        pSysShapeArray = new ParticleSystem.ShapeModule[pSysCount];
        pSysMainArray = new ParticleSystem.MainModule[pSysCount];
        pSysEmissionArray = new ParticleSystem.EmissionModule[pSysCount];
        for (int i = 0; i < pSysCount; i++)
        {
            // Unity module structs write through to their particle system, so setting values on
            // these cached copies changes the live system.
            pSysShapeArray[i] = pSysArray[i].shape;
            pSysShapeArray[i].radius = startRadius;
            pSysMainArray[i] = pSysArray[i].main;
            pSysEmissionArray[i] = pSysArray[i].emission;
            pSysEmissionArray[i].enabled = false;
        }
    }

    void Update()
    {
        if (!isActive)
            return;

        if (parentTrans == null)
        {
            Stop();
            return;
        }

        if (ChaosStopwatch.Check(vortexStopwatchID))
            PlayImmediate();

        if (isPlaying)
        {
            // The radius tracks the stopwatch's progress from 0 to 1. With the defaults, it falls
            // from 3 to 0.5 over each rotationTime.
            calcRadius = Mathf.Lerp(startRadius, endRadius, ChaosStopwatch.GetTimePercentage(vortexStopwatchID));
            for (int i = 0; i < pSysCount; i++)
            {
                pSysShapeArray[i].radius = calcRadius;
            }
        }
    }

    public void Play(Transform givenTrans, float delayTime = 0f)
    {
        if (givenTrans == null)
            return;

        parentTrans = givenTrans;
        transform.position = parentTrans.position;

        if (delayTime <= 0f)
            PlayImmediate();
        else
            SetPlayVars(delayTime);
    }

    void PlayImmediate()
    {
        isPlaying = true;

        SetPlayVars(rotationTime);

        for (int i = 0; i < pSysCount; i++)
        {
            pSysShapeArray[i].radius = startRadius;
            pSysEmissionArray[i].enabled = true;
            // Scales simulation speed to the rotation time. For example, a rotationTime of 0.5
            // runs the systems at double speed.
            pSysMainArray[i].simulationSpeed = 1f / rotationTime;
            pSysArray[i].Play(false);
        }
    }

    void SetPlayVars(float givenTime)
    {
        isActive = true;
        vortexStopwatchID = ChaosStopwatch.Begin(givenTime);

        // Equal bounds give a fixed start angle. Otherwise a random angle is chosen each time,
        // both for the delay and for the actual start.
        if (startAngleRange.x == startAngleRange.y)
            transform.localEulerAngles = new Vector3(0f, 0f, startAngleRange.x);
        else
            transform.localEulerAngles = new Vector3(0f, 0f, Random.Range(startAngleRange.x, startAngleRange.y));
    }

    public void Stop()
    {
        for (int i = 0; i < pSysCount; i++)
        {
            pSysEmissionArray[i].enabled = false;
            pSysArray[i].Stop(false);
        }

        isActive = false;
        isPlaying = false;
        ChaosStopwatch.Stop(vortexStopwatchID);
    }
}
