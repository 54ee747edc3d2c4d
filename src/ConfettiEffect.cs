/*
 * Emits confetti through the base particle effect and chooses the particles' start color on each
 * call. Awake stores the emitter's own start color before Start replaces it with a shared
 * random-color gradient. EmitSingle then sets either the caller's gradient or that stored original
 * before it delegates to Emit. The shared gradient, its MinMaxGradient wrapper and a small-circle
 * override are each built lazily on first access and reused by every instance.
 */
using UnityEngine;

public class ConfettiEffect : ParticleEffect
{
    private ParticleSystem.MinMaxGradient defaultMinMaxGradient;

    /// <summary>
    /// MinMaxGradient is a struct and cannot be null-checked, so this flag records whether the
    /// cached value has been built.
    /// </summary>
    private static bool minMaxGradientInitialized = false;
    private static ParticleSystem.MinMaxGradient _pinataMinMaxGradient;
    public static ParticleSystem.MinMaxGradient PinataMinMaxGradient
    {
        get
        {
            if (!minMaxGradientInitialized)
            {
                _pinataMinMaxGradient = new ParticleSystem.MinMaxGradient
                {
                    mode = ParticleSystemGradientMode.RandomColor,
                    gradient = PinataGradient
                };

                minMaxGradientInitialized = true;
            }

            return _pinataMinMaxGradient;
        }
    }

    private static Gradient _pinataGradient;
    public static Gradient PinataGradient
    {
        get
        {
            if (_pinataGradient == null)
            {
                _pinataGradient = new Gradient();

                GradientColorKey[] colorKeys = new GradientColorKey[4];
                colorKeys[0].color = new Color(0.7300f, 0.3600f, 0.7600f, 1.0000f);
                colorKeys[0].time = 0.25f;
                colorKeys[1].color = new Color(0.2400f, 0.7800f, 0.7600f, 1.0000f);
                colorKeys[1].time = 0.5f;
                colorKeys[2].color = new Color(0.4800f, 0.7800f, 0.2500f, 1.0000f);
                colorKeys[2].time = 0.75f;
                colorKeys[3].color = new Color(0.7300f, 0.5900f, 0.1900f, 1.0000f);
                colorKeys[3].time = 1f;

                GradientAlphaKey[] alphaKeys = new GradientAlphaKey[4];
                alphaKeys[0].alpha = 1f;
                alphaKeys[0].time = 0.25f;
                alphaKeys[1].alpha = 1f;
                alphaKeys[1].time = 0.50f;
                alphaKeys[2].alpha = 1f;
                alphaKeys[2].time = 0.75f;
                alphaKeys[3].alpha = 1f;
                alphaKeys[3].time = 1f;

                // In Fixed mode each key's color holds up to that key's time. The keys at 0.25,
                // 0.5, 0.75 and 1 therefore split the range into four equal bands, and a random
                // sample picks one of the four colors with equal chance.
                _pinataGradient.mode = GradientMode.Fixed;
                _pinataGradient.SetKeys(colorKeys, alphaKeys);
            }

            return _pinataGradient;
        }
    }

    private static ParticleSystemOverride _SmallCircleOverride;
    public static ParticleSystemOverride SmallCircleOverride
    {
        get
        {
            if (_SmallCircleOverride == null)
            {
                _SmallCircleOverride = new ParticleSystemOverride
                {
                    startSpeed = 2,
                    radius = 0.25f
                };
            }

            return _SmallCircleOverride;
        }
    }

    private ParticleSystem.MainModule pSysMain;

    public override void Awake()
    {
        base.Awake();
        defaultMinMaxGradient = effectEmitter.main.startColor;
        // The main module is a handle onto the emitter, so assignments made through pSysMain
        // change the live particle system.
        pSysMain = effectEmitter.main;
    }

    public void Start()
    {
        pSysMain.startColor = PinataMinMaxGradient;
    }

    public void EmitSingle(int? particleCount = null, Vector3? position = null, ParticleSystem.MinMaxGradient? minMaxGradient = null, ParticleSystemOverride overrides = null, Vector3? localEulerAngles = null, float delayTime = 0f, float? sortYOffset = null)
    {
        // Without an emitter the color step is skipped, but Emit is still called.
        if (effectEmitter != null)
        {
            if (minMaxGradient != null)
            {
                pSysMain.startColor = minMaxGradient.Value;
            }
            else
            {
                pSysMain.startColor = defaultMinMaxGradient;
            }
        }

        Emit(particleCount, position, overrides, localEulerAngles, delayTime, sortYOffset);
    }
}
