/*
 * Lays a straight line of separately emitted particles from the end point back toward the start
 * point, one particle every half unitLength. Emit either hands off to the EmitDelayed coroutine,
 * which waits and then calls Emit again with no delay, or runs a loop of up to maxEmits passes.
 * Each pass places one particle and applies the per-call color, lifetime, box size and sorting
 * layer. The loop stops once the next point would reach the start. On the first pass the particle
 * can come from a separate pooled end emitter instead. Fields such as curPos and trailDist are
 * scratch state that each call rewrites.
 */
using UnityEngine;
using System.Collections;
using Chaos.ParticleSystemExtensions;

public class SectionedTrailEmitter : ParticleEffect
{
    public string endEmitterName = string.Empty;
    private ParticleSystem.EmitParams emitParams;
    public float unitLength = 1f;
    /// <summary>
    /// This is the real step between emits and the minimum gap to the start point. It is set once
    /// in Start, so later changes to unitLength are not picked up.
    /// </summary>
    private float halfUnitLength;
    public float rotationOffset;
    /// <summary>
    /// Caps the loop at 50 passes. Passes skipped by emitEveryOther still count toward this cap.
    /// </summary>
    private int maxEmits = 50;
    private float trailDist;
    private float halfTrailDist;
    private Vector2 curPos;
    private Vector2 trailVector;
    private int emitCount;
    private float curRotation;
    private bool snapped;

    void Start()
    {
        emitParams = new ParticleSystem.EmitParams();
        halfUnitLength = unitLength * .5f;
    }

    public IEnumerator EmitDelayed(Vector2 startPos, Vector2 endPos, int particleCountOverride = -1, bool emitEveryOther = false,
        float roundUpValue = -1f, bool snapToFit = true, float startLifetime = -1f, float delayTime = 0f, Color32? startColor = null, bool useEndEmitter = true,
        Vector3? boxThickness = null, string sortingLayer = null)
    {
        // The delay is passed on as zero so that Emit runs straight away instead of scheduling
        // another coroutine.
        yield return new WaitForSeconds(delayTime);
        Emit(startPos, endPos, particleCountOverride, emitEveryOther, roundUpValue, snapToFit, startLifetime, 0f, startColor, useEndEmitter, boxThickness, sortingLayer);
    }

    public void Emit(Vector2 startPos, Vector2 endPos, int particleCountOverride = -1, bool emitEveryOther = false,
        float roundUpValue = -1f, bool snapToFit = true, float startLifetime = -1f, float delayTime = 0f, Color32? startColor = null, bool useEndEmitter = true,
        Vector3? boxThickness = null, string sortingLayer = null)
    {
        // With a positive delay, Emit only schedules the coroutine and returns. The emit itself
        // happens later from EmitDelayed.
        if (delayTime > 0f)
        {
            StartCoroutine(EmitDelayed(startPos, endPos, particleCountOverride, emitEveryOther, roundUpValue, snapToFit, startLifetime, delayTime, startColor, useEndEmitter, boxThickness, sortingLayer));
            return;
        }
        trailDist = Vector2.Distance(startPos, endPos);
        halfTrailDist = trailDist * .5f;

        trailVector = (endPos - startPos).normalized;
        // Every particle in this call shares one rotation: the negated z from
        // Globals.GetRotationVector for the end-to-start direction, plus rotationOffset.
        curRotation = -Globals.GetRotationVector((startPos - endPos).normalized).z + rotationOffset;
        // This is reset on every call because the loop ends as soon as a snapped point has been
        // emitted.
        snapped = false;

        // Keeps the full start-to-end length, since trailDist is overwritten with the remaining
        // distance on each pass.
        float maxTrailDist = Vector2.Distance(startPos, endPos);

        //emit circles along each length of unitLength until max distance to selected body part is
        //reached, and stuff
        for (emitCount = 0; emitCount < maxEmits; emitCount++)
        {
            // Odd passes are skipped without shifting positions, so the particles that remain are
            // a full unitLength apart.
            if (emitEveryOther && (emitCount % 2) != 0)
                continue;

            // Steps back from endPos by halfUnitLength per pass. With unitLength 1, start (0,0)
            // and end (1.8,0), the points are 1.3, then 0.8, then 0.3. The 0.3 point is under 0.5
            // from the start, so it snaps to 0.5 and becomes the last one.
            curPos = endPos - (trailVector * halfUnitLength * (1 + emitCount));
            trailDist = Vector2.Distance(curPos, startPos);

            //the last emit went too far, bail
            if (Vector2.Distance(endPos, curPos) > maxTrailDist)
                break;

            // A positive roundUpValue ends the trail once the point is closer than that to the
            // start, before any snapping happens.
            if (roundUpValue > 0f)
            {
                if (trailDist < roundUpValue)
                    break;
            }

            // When the point lands within half a unit of the start, snapToFit moves it to exactly
            // half a unit from the start and emits it as the final particle. Without snapToFit,
            // the loop stops instead.
            if (trailDist < halfUnitLength)
            {
                if (snapToFit)
                {
                    snapped = true;
                    curPos = startPos + (trailVector * halfUnitLength);
                }
                else
                {
                    break;
                }
            }

            //assign stuff
            emitParams.position = curPos;
            emitParams.rotation = curRotation;

            //assign params before you emit, you doof
            if (startColor != null)
                emitParams.startColor = (Color32)startColor;
            else
                emitParams.ResetStartColor();

            // A negative lifetime means the emitter's own default lifetime is used.
            if (startLifetime >= 0f)
                emitParams.startLifetime = startLifetime;
            else
                emitParams.ResetStartLifetime();

            // Box size and sorting layer stay set on the emitter, so they are put back to
            // initialSettings when not given. This keeps one call's values from carrying into the
            // next.
            if (boxThickness != null)
                shapeMod.box = (Vector3)boxThickness;
            else
                shapeMod.box = initialSettings.boxThickness;

            if (sortingLayer != null)
                effectEmitter.SetSortingLayer(sortingLayer);
            else
                effectEmitter.SetSortingLayer(initialSettings.sortingLayer);

            // Only the first pass can use the end emitter, and only when it is named. The override
            // is null unless a color or lifetime was given, and the z rotation is -(curRotation +
            // rotationOffset).
            if (emitCount == 0 && useEndEmitter && endEmitterName != null && endEmitterName != string.Empty)
            {
                PoolManager.GetPoolItem<ParticleEffect>(endEmitterName).Emit(1, curPos,
                    (startColor == null && startLifetime < 0f) ? null : new ParticleSystemOverride() { startColor = startColor, startLifetime = startLifetime },
                    new Vector3(0f, 0f, -((curRotation) + rotationOffset)));
            }
            else
            {
                // An override count of -1 means one particle per point.
                effectEmitter.Emit(emitParams, particleCountOverride == -1 ? 1 : particleCountOverride);
            }

            // A snapped point is always the final emit.
            if (snapped)
                break;
        }
    }
}
