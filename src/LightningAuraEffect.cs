/*
 * Holds shared particle override presets for lightning auras. Each preset is built on first access
 * and cached in a static field. Every later call returns that same instance. A caller that changes
 * a field on a returned preset changes it for every other user, including code that fills in
 * missing fields, such as LeafEmitter.ApplyLeafColor setting startColor.
 */
using UnityEngine;

public class LightningAuraEffect
{
    /// <summary>
    /// Tiny radius and 0.1 lifetime give a tight, brief flicker.
    /// </summary>
    private static ParticleSystemOverride _smallAuraOverride;
    public static ParticleSystemOverride SmallAuraOverride
    {
        get
        {
            if (_smallAuraOverride == null)
            {
                _smallAuraOverride = new ParticleSystemOverride { radius = 0.01f, startLifetime = 0.1f };
            }
            return _smallAuraOverride;
        }
    }

    /// <summary>
    /// Same shape as SmallAuraOverride, but drawn on the Effect layer at order 1.
    /// </summary>
    private static ParticleSystemOverride _smallFGAuraOverride;
    public static ParticleSystemOverride SmallFGAuraOverride
    {
        get
        {
            if (_smallFGAuraOverride == null)
            {
                _smallFGAuraOverride = new ParticleSystemOverride { radius = 0.01f, startLifetime = 0.1f, sortingLayer = "Effect", sortingOrder = 1 };
            }
            return _smallFGAuraOverride;
        }
    }

    /// <summary>
    /// Lifetime doubled to 0.2 so particles linger longer than the small preset.
    /// </summary>
    private static ParticleSystemOverride _smallMedAuraOverride;
    public static ParticleSystemOverride SmallMedAuraOverride
    {
        get
        {
            if (_smallMedAuraOverride == null)
            {
                _smallMedAuraOverride = new ParticleSystemOverride { radius = 0.01f, startLifetime = 0.2f };
            }
            return _smallMedAuraOverride;
        }
    }

    /// <summary>
    /// Zero start speed keeps particles at their spawn point for the whole 0.3 lifetime.
    /// </summary>
    private static ParticleSystemOverride _smallLongAuraOverride;
    public static ParticleSystemOverride SmallLongAuraOverride
    {
        get
        {
            if (_smallLongAuraOverride == null)
            {
                _smallLongAuraOverride = new ParticleSystemOverride { radius = 0.01f, startLifetime = 0.3f, startSpeed = 0f };
            }
            return _smallLongAuraOverride;
        }
    }

    /// <summary>
    /// Sets nothing but the sorting layer.
    /// </summary>
    private static ParticleSystemOverride _trailLayerOverride;
    public static ParticleSystemOverride TrailLayerOverride
    {
        get
        {
            if (_trailLayerOverride == null)
            {
                _trailLayerOverride = new ParticleSystemOverride { sortingLayer = "Trail" };
            }
            return _trailLayerOverride;
        }
    }

    /// <summary>
    /// Order -1 on the Effect layer draws behind EffectFGOverride's order 1 on the same layer.
    /// </summary>
    private static ParticleSystemOverride _effectBGOverride;
    public static ParticleSystemOverride EffectBGOverride
    {
        get
        {
            if (_effectBGOverride == null)
            {
                _effectBGOverride = new ParticleSystemOverride { sortingLayer = "Effect", sortingOrder = -1 };
            }
            return _effectBGOverride;
        }
    }

    private static ParticleSystemOverride _effectFGOverride;
    public static ParticleSystemOverride EffectFGOverride
    {
        get
        {
            if (_effectFGOverride == null)
            {
                _effectFGOverride = new ParticleSystemOverride { sortingLayer = "Effect", sortingOrder = 1 };
            }
            return _effectFGOverride;
        }
    }
}
