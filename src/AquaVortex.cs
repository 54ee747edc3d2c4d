/*
 * Runs a circular water strike that hits several times and, when empowered, ends with an ice
 * burst. Awake finds the child attack box and sprite. Start plays the sound, emits water drops and
 * starts an interval stopwatch from hitCount and hitInterval. FixedUpdate then switches the attack
 * collider on and off from that stopwatch's state until it reports Done. ChangeSortingLayer is a
 * separate entry point that hides the circle sprite or moves it to another sorting layer.
 */
using UnityEngine;

public class AquaVortex : MonoBehaviour
{
    public int hitCount = 3;
    public float hitInterval = 0.125f;

    /// <summary>
    /// Shared by every instance: it is loaded from the bundle the first time Prefab is read and
    /// reused after that.
    /// </summary>
    private static GameObject prefab;

    [HideInInspector] public Attack attack;
    [HideInInspector] public CircleCollider2D attackCol;
    private SpriteRenderer spriteRenderer;

    private int hitStopwatchID;
    private bool hitComplete;

    public bool isEmpowered;

    public static GameObject Prefab
    {
        get
        {
            return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/CircleStrike.prefab"));
        }
    }

    private void Awake()
    {
        attack = transform.Find("AttackBox").GetComponent<Attack>();
        attackCol = attack.GetComponent<CircleCollider2D>();
        spriteRenderer = transform.Find("CircleSprite").GetComponent<SpriteRenderer>();

        hitComplete = false;
    }

    private void Start()
    {
        SoundManager.PlayAudioWithDistance("AquaVortex", transform.position, null, 24f, -1f, SoundManager.StandardPitchRange, false);

        // With the defaults this requests 3 hits at 0.125 s intervals; FixedUpdate polls the
        // returned ID.
        hitStopwatchID = ChaosStopwatch.Begin(hitInterval, true, hitInterval, hitCount, 0);

        WaterDropEmitter.EmitCircle(transform.position, 1, 18, 3f);
    }

    public void FixedUpdate()
    {
        // After Done has been handled the stopwatch is no longer polled, so the empowered burst
        // fires at most once per object.
        if (hitComplete) { return; }

        StopwatchState hitStopwatchState = ChaosStopwatch.CheckInterval(hitStopwatchID, true);

        switch (hitStopwatchState)
        {
            case StopwatchState.Running:
                attackCol.enabled = true;
                break;
            case StopwatchState.Ready:
                attackCol.enabled = false;
                break;
            // Nothing here destroys the object; the collider simply stays off.
            case StopwatchState.Done:
                hitComplete = true;
                attackCol.enabled = false;

                if (isEmpowered)
                {
                    FrostNova.CreateFrostNova(transform.position, 3f, attack.atkInfo.skillCategory, attack.atkInfo.skillID, 2);
                    CameraController.ShakeCamera(0.3f, false);
                    PoolManager.GetPoolItem<ParticleEffect>("IcicleFloorBreakEffect").Emit(30, transform.position, ParticleEffectOverrides.RadiusTwo);
                    PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(30, transform.position, ParticleEffectOverrides.RadiusTwo);
                    SoundManager.PlayAudioWithDistance("IceSolidify", transform.position, null, 24f, -1f, SoundManager.StandardPitchRange, false);
                }
                break;
        }
    }

    public void ChangeSortingLayer()
    {
        if (isEmpowered)
        {
            spriteRenderer.enabled = false;
            return;
        }
        spriteRenderer.sortingLayerName = "TargetLineGround";
    }
}
