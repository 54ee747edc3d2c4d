/*
 * Builds the damage field for a warrior barrage skill: a box-shaped hit area that grows upward
 * from the object while repeatedly flashing its collider on. Start begins a repeating attack
 * stopwatch, caches the particle shape modules and applies the first size; each FixedUpdate grows
 * the box from lerpStopwatch and then switches the collider by stopwatch state. When the stopwatch
 * is done, the particles stop and the object is destroyed half a second later.
 */
using Chaos;
using UnityEngine;

/// <summary>
/// Warrior - Barrage Skill
/// </summary>
public class SlicingBarrageField : MonoBehaviour
{
    public static GameObject Prefab { get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/SlicingBarrageField.prefab")); } }
    private static GameObject prefab;

    private static Vector2 minSize = new Vector2(3.5f, 2f);
    private static Vector2 maxSize = new Vector2(3.5f, 10f);
    /// <summary>
    /// Drives the growth; its TimePercentage is the lerp amount, and Vector2.Lerp clamps it to 0–1.
    /// </summary>
    public ChaosQuickStopwatch lerpStopwatch;

    public Attack attack;
    public BoxCollider2D atkCollider;

    private int atkHitCount = 12;
    private float atkInterval = 0.125f;
    private int atkStopwatchID;

    public ParticleSystem frontPartSys;
    public ParticleSystem backPartSys;

    ParticleSystem.ShapeModule frontShape;

    ParticleSystem.ShapeModule backShape;

    private float lerpValue;

    private Vector2 calcSize;
    private Vector2 calcOffset;

    private bool lerpCompleted;
    private bool atkCompleted;

    // Start is called before the first frame update
    void Start()
    {
        // Set up for 12 hits spaced 0.125 seconds apart, about a 1.5 second barrage.
        atkStopwatchID = ChaosStopwatch.Begin(0.0f, true, atkInterval, atkHitCount);
        frontShape = frontPartSys.shape;
        backShape = backPartSys.shape;
        // The first size is applied before the particles start, so they never appear at the
        // prefab's default box.
        HandleSizeLerp();

        frontPartSys.Play();
        backPartSys.Play();
    }

    void FixedUpdate()
    {
        if (atkCompleted)
            return;

        HandleSizeLerp();

        switch (ChaosStopwatch.CheckInterval(atkStopwatchID, true))
        {
            case StopwatchState.Running:
                // The collider is off between hits and on only on ready ticks, so each interval
                // deals a single hit.
                atkCollider.enabled = false;
                break;
            case StopwatchState.Ready:
                atkCollider.enabled = true;
                break;
            case StopwatchState.Done:
                atkCompleted = true;
                atkCollider.enabled = false;
                frontPartSys.Stop();
                backPartSys.Stop();
                // The half-second delay leaves time for stopped particles to fade before the
                // object is removed.
                Destroy(gameObject, 0.5f);
                break;
        }
    }

    private void HandleSizeLerp()
    {
        if (lerpCompleted)
            return;

        lerpValue = lerpStopwatch.TimePercentage;
        lerpCompleted = lerpValue >= 1;

        // Width stays 3.5 while height goes from 2 to 10; at lerp 0.5 the box is 3.5 by 6.
        calcSize = Vector2.Lerp(minSize, maxSize, lerpValue);
        atkCollider.size = calcSize;
        // Offsetting by half the height anchors the box's bottom edge at the object, so it grows
        // in one direction only; at height 6 the offset is 3.
        calcOffset = new Vector2(0, calcSize.y * 0.5f);
        atkCollider.offset = calcOffset;

        // Particle boxes are kept one unit smaller on each axis than the hit box, for example 2.5
        // by 5.
        calcSize -= Vector2.one;
        frontShape.box = calcSize;
        backShape.box = calcSize;
        frontPartSys.transform.localPosition = calcOffset;
        backPartSys.transform.localPosition = calcOffset;
    }

    /// <summary>
    /// Freezes the field at its current size; attacks continue until the stopwatch finishes.
    /// </summary>
    public void StopLerp()
    {
        lerpCompleted = true;
    }
}
