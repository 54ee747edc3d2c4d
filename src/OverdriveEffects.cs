/*
 * Manages an overdrive aura, burst particles and sounds around a followed transform, and pulses an
 * outline color on a supplied sprite material. ToggleAura(true) starts a stopwatch-driven pulse.
 * Update lerps _OutlineColor between two alphas, reversing direction each time the stopwatch
 * completes. LateUpdate moves the object onto the followed transform each frame. Pulsing needs the
 * material from Initialize; without it the aura still shows but the outline never changes.
 */
using UnityEngine;

public class OverdriveEffects : MonoBehaviour
{
    private static GameObject prefab;
    public Animator anim;

    [HideInInspector]
    private GameObject overdriveAuraObj;

    [HideInInspector]
    private ParticleSystem[] overdriveAuraEmitters;

    [HideInInspector]
    private ParticleSystem overdriveBurstEmitter;

    [HideInInspector]
    private Material parentSpriteMaterial;
    private Transform parentTrans;
    private Color startColor;

    // Pulse
    private bool effectActive;
    private int pulseStopwatchID = -1;
    /// <summary>
    /// Both ends share the same RGB, so the pulse changes only outline alpha, from 0.15 to 0.65.
    /// </summary>
    private static Color pulseMinColor = new Color(0.71f, 0.89f, 0.89f, 0.15f);
    private static Color pulseMaxColor = new Color(0.71f, 0.89f, 0.89f, 0.65f);
    /// <summary>
    /// One stopwatch run per direction, so a full fade down and back up takes two runs.
    /// </summary>
    private float pulseDuration = 0.8f;
    private bool pulsingUp;
    private float pulseLerpTime;

    // Prefabs
    public static GameObject Prefab
    {
        get
        {
            return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Effects/OverdriveEffects.prefab"));
        }
    }

    // Unity Functions
    private void Awake()
    {
        anim = gameObject.GetComponent<Animator>();
        overdriveAuraObj = transform.Find("OverdriveAura").gameObject;
        // Inactive children are included, so SetStartColor reaches the emitters while the aura
        // object is off.
        overdriveAuraEmitters = overdriveAuraObj.transform.GetComponentsInChildren<ParticleSystem>(true);
        overdriveBurstEmitter = transform.Find("OverdriveBurst").GetComponent<ParticleSystem>();
    }

    public void SetStartColor(Color newColor)
    {
        for (int i = 0; i < overdriveAuraEmitters.Length; i++)
        {
            overdriveAuraEmitters[i].startColor = newColor;
        }
    }

    public void SetFollowTransform(Transform newTrans)
    {
        parentTrans = newTrans;
    }

    public void Initialize(Color newColor, Transform newTrans = null, Material spriteMaterial = null)
    {
        SetFollowTransform(newTrans);
        parentSpriteMaterial = spriteMaterial;
    }

    public void ToggleAura(bool enable = true)
    {
        if (enable)
        {
            overdriveAuraObj.SetActive(true);
            effectActive = true;
            // Starting with pulsingUp false means the first run fades from max to min, since t = 0
            // gives 1 - 0 and alpha 0.65.
            pulsingUp = false;
            pulseStopwatchID = ChaosStopwatch.Begin(pulseDuration);
        }
        else
        {
            overdriveAuraObj.SetActive(false);
            // Pulsing stops here, and the outline keeps whatever color was last written.
            effectActive = false;
        }
    }

    public void Burst(int particleCount = 40, bool local = false, bool activation = true, bool shakeCamera = true)
    {
        // Local space makes particles move with this object, which LateUpdate carries along with
        // the followed transform.
        overdriveBurstEmitter.simulationSpace = local ? ParticleSystemSimulationSpace.Local : ParticleSystemSimulationSpace.World;

        // Without activation there are no particles or shake, only the other sound.
        if (activation)
        {
            overdriveBurstEmitter.Emit(particleCount);
            if (shakeCamera) CameraController.ShakeCamera();
            // Local bursts use distance-based audio at this object's position; world bursts play
            // without distance.
            if (local)
            {
                SoundManager.PlayAudioWithDistance("PlayerOverdriveActivate", transform.position);
            }
            else
            {
                SoundManager.PlayAudio("PlayerOverdriveActivate");
            }
        }
        else
        {
            SoundManager.PlayAudio("PlayerOverdrive");
        }
    }

    // Unity Functions
    void Update()
    {
        if (effectActive && parentSpriteMaterial != null)
        {
            pulseLerpTime = ChaosStopwatch.GetTimePercentage(pulseStopwatchID);
            // On completion the direction flips and the stopwatch restarts, and no color is
            // written that frame. Midway through a downward run, t = 0.5 gives alpha 0.4.
            if (pulseLerpTime >= 1.0f)
            {
                pulsingUp = !pulsingUp;
                pulseStopwatchID = ChaosStopwatch.Begin(pulseDuration);
            }
            else
            {
                parentSpriteMaterial.SetColor("_OutlineColor", Color.Lerp(pulseMinColor, pulseMaxColor, pulsingUp ? pulseLerpTime : 1.0f - pulseLerpTime));
            }
        }
    }

    void LateUpdate()
    {
        if (parentTrans != null)
        {
            // Running in LateUpdate picks up the followed transform's position after this frame's
            // Update moves.
            transform.position = parentTrans.transform.position;
        }
    }
}
