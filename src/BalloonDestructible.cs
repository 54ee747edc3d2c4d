/*
 * A destructible that bursts confetti from several offsets when broken. Archway variants also
 * throw wood debris to both sides. The break can also fire when the object is destroyed.
 */
using UnityEngine;

public class BalloonDestructible : Destructible
{
    /// <summary>
    /// Parallel to particleCounts: entry i gives the offset from this object for the burst of size
    /// particleCounts[i], so particleCounts needs at least as many entries.
    /// </summary>
    public Vector3[] emitPositions;
    public int[] particleCounts;
    public bool breakOnDestroy;
    public bool isArchway;
    static ParticleSystemOverride _balloonPopOverride;
    public static ParticleSystemOverride BalloonPopOverride
    {
        // Built on first access and shared by every balloon, so all bursts use speed 10 and radius
        // 0.15.
        get
        {
            if (_balloonPopOverride == null)
            {
                _balloonPopOverride = new ParticleSystemOverride
                {
                    startSpeed = 10,
                    radius = 0.15f,
                };
            }
            return _balloonPopOverride;
        }
    }

    public override void Break()
    {
        for (int i = 0; i < emitPositions.Length; i++)
        {
            ConfettiEffect ce = PoolManager.GetPoolItem<ConfettiEffect>("ConfettiEffect");
            ce.EmitSingle(particleCounts[i], transform.position + emitPositions[i], null, BalloonPopOverride);
        }
        // Debris is thrown 2.5 units left and right of centre, 15 particles each, before
        // base.Break runs.
        if (isArchway)
        {
            PoolManager.GetPoolItem<WoodBreakEffect>("WoodBreakEffect").EmitSingle(15, transform.position - Vector3.right * 2.5f);
            PoolManager.GetPoolItem<WoodBreakEffect>("WoodBreakEffect").EmitSingle(15, transform.position + Vector3.right * 2.5f);
        }
        base.Break();
    }

    public void OnDestroy()
    {
        // Lets removing the object with Destroy still play the pop effects, by running the same
        // Break path.
        if (breakOnDestroy)
        {
            Break();
        }
    }
}
