/*
 * A water droplet effect with three shared override presets and a helper that scatters bursts
 * around a circle. Each preset getter builds its object once and hands out that same instance
 * afterward. EmitCircle takes a separate pooled WaterDropEmitter for every circle point. Each one
 * emits at the point scaled by radius, either immediately or through the base delayed emit.
 */
using UnityEngine;

public class WaterDropEmitter : ParticleEffect
{
    static ParticleSystemOverride _medWaterExplosionOverride;
    public static ParticleSystemOverride MedWaterExplosionOverride
    {
        get
        {
            if (_medWaterExplosionOverride == null)
            {
                _medWaterExplosionOverride = new ParticleSystemOverride() { startSpeed = 40f };
            }
            return _medWaterExplosionOverride;
        }
    }

    static ParticleSystemOverride _medWaterExplosionLightOverride;
    public static ParticleSystemOverride MedWaterExplosionLightOverride
    {
        get
        {
            if (_medWaterExplosionLightOverride == null)
            {
                _medWaterExplosionLightOverride = new ParticleSystemOverride()
                {
                    startSpeed = 40f,
                    startColor = (Color32)new Color(1f, 1f, 1f, .75f)
                };
            }
            return _medWaterExplosionLightOverride;
        }
    }

    static ParticleSystemOverride _largeWaterExplosionOverride;
    public static ParticleSystemOverride LargeWaterExplosionOverride
    {
        get
        {
            if (_largeWaterExplosionOverride == null)
            {
                _largeWaterExplosionOverride = new ParticleSystemOverride() { startSpeed = 80f, startLifetime = .5f };
            }
            return _largeWaterExplosionOverride;
        }
    }

    /// <summary>
    /// With the defaults, 18 pooled emitters each emit 2 particles, 36 in total. Each point sits 2
    /// units from the position, in the direction Globals.GetCirclePositionVector gives.
    /// </summary>
    public static void EmitCircle(Vector3 position, int particleCount = 2, int circlePointCount = 18, float radius = 2f, ParticleSystemOverride overrides = null, float delayTime = 0f)
    {
        for (int i = 0; i < circlePointCount; i++)
        {
            if (delayTime == 0f)
                PoolManager.GetPoolItem<WaterDropEmitter>().Emit(particleCount, position + ((Vector3)Globals.GetCirclePositionVector(circlePointCount, i) * radius), overrides);
            else
                PoolManager.GetPoolItem<WaterDropEmitter>().EmitDelayed(delayTime, particleCount, position + ((Vector3)Globals.GetCirclePositionVector(circlePointCount, i) * radius), overrides);
        }
    }
}
