/*
 * Provides four shared smoke override presets that differ only in radius and start size; all of
 * them use a start speed of 2. Each getter builds its object on first access and returns that same
 * instance afterward. A caller that edits a preset therefore changes it for every later user.
 */
using UnityEngine;

public class SmokeEmitter
{
    /// <summary>
    /// Radius goes 0.5 for small, 1 for medium, 2 for secondary and 3 for the default preset. Start
    /// size is 1.5 for small and 2 for the rest.
    /// </summary>
    static ParticleSystemOverride _smokeSmallOverride;
    public static ParticleSystemOverride SmokeSmallOverride
    {
        get
        {
            if (_smokeSmallOverride == null)
            {
                _smokeSmallOverride = new ParticleSystemOverride()
                {
                    radius = .5f,
                    startSpeed = 2f,
                    startSize = 1.5f
                };
            }

            return _smokeSmallOverride;
        }
    }

    static ParticleSystemOverride _smokeMedOverride;
    public static ParticleSystemOverride SmokeMedOverride
    {
        get
        {
            if (_smokeMedOverride == null)
            {
                _smokeMedOverride = new ParticleSystemOverride()
                {
                    radius = 1f,
                    startSpeed = 2f,
                    startSize = 2f
                };
            }

            return _smokeMedOverride;
        }
    }

    static ParticleSystemOverride _smokeOverride;
    public static ParticleSystemOverride SmokeOverride
    {
        get
        {
            if (_smokeOverride == null)
            {
                _smokeOverride = new ParticleSystemOverride()
                {
                    radius = 3.0f,
                    startSpeed = 2f,
                    startSize = 2f
                };
            }

            return _smokeOverride;
        }
    }

    static ParticleSystemOverride _smokeSecondaryOverride;
    public static ParticleSystemOverride SmokeSecondaryOverride
    {
        get
        {
            if (_smokeSecondaryOverride == null)
            {
                _smokeSecondaryOverride = new ParticleSystemOverride()
                {
                    radius = 2f,
                    startSpeed = 2f,
                    startSize = 2f
                };
            }

            return _smokeSecondaryOverride;
        }
    }
}
