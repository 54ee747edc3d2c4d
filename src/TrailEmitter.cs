/*
 * Fires one base ParticleEffect burst spread along the segment between two points. It reuses a
 * single override object for the midpoint position, the half-length radius and the angle.
 */
using UnityEngine;

public class TrailEmitter : ParticleEffect
{
    private float trailDist;
    private float halfTrailDist;
    private int calculatedParticleCount;
    private Vector3 angleStartPos;
    private float angleOffset;
    private ParticleSystemOverride pSysOverride;

    public override void Awake()
    {
        base.Awake();

        pSysOverride = new ParticleSystemOverride();
    }

    public void Emit(Vector2 startPos, Vector2 endPos, int particleCountOverride = -1)
    {
        trailDist = Vector2.Distance(startPos, endPos);
        halfTrailDist = trailDist * .5f;
        // Uses three particles per unit of distance, clamped to 5..50; for example, a distance of
        // 10 gives 30. Any override count other than -1 replaces this value, with no clamp.
        calculatedParticleCount = Mathf.Clamp((int)(trailDist * 3f), 5, 50);

        if (particleCountOverride != -1)
            calculatedParticleCount = particleCountOverride;

        angleStartPos = new Vector3(startPos.x + halfTrailDist, startPos.y);
        pSysOverride.position = (startPos + endPos) * .5f;
        // The position is the midpoint and the radius is half the length, so the radius reaches
        // from the center to each end.
        pSysOverride.radius = halfTrailDist;
        pSysOverride.localEulerAngles = new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y, 360f - Globals.Vector3AngleWithPivot(angleStartPos, startPos, endPos) + angleOffset);
        // Start rotation comes from this transform's current z angle, not from the angle placed in
        // the override just above.
        pSysOverride.startRotation = -(Mathf.Deg2Rad * transform.localEulerAngles.z);
        
        Emit(calculatedParticleCount, null, pSysOverride);
    }
}
