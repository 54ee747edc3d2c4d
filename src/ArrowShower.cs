/*
 * Shows a falling arrow volley. Start can spawn a casting circle sized to the hit area and starts
 * a one-shot stopwatch. Update plays the Fall animation once that stopwatch completes, and Impact
 * applies the landing effects and schedules removal. Awake finds the attack box and its collider,
 * so they exist before Start reads the collider radius.
 */
using UnityEngine;

public class ArrowShower : MonoBehaviour
{
    [HideInInspector] public float fallTime = 0.85f;

    private Animator anim;

    private int fallStopwatchID;
    private bool fallAnimPlayed;

    [HideInInspector] public Attack attackBox;
    private CircleCollider2D attackCollider;

    [HideInInspector] public bool useCastCircle;
    [HideInInspector] public Color? castColor;
    private CastingCircle castingCircle;

    internal static GameObject _prefab;

    public static GameObject Prefab
    {
        get
        {
            if (_prefab == null)
            {
                _prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/ArrowShower.prefab");
            }
            return _prefab;
        }
    }

    private void Awake()
    {
        anim = GetComponent<Animator>();
        attackBox = GetComponentInChildren<Attack>();
        attackCollider = attackBox.gameObject.GetComponent<CircleCollider2D>();

        // Awake runs during instantiation and Start runs later, so a spawner can clear
        // useCastCircle or change fallTime between the two and the change still takes effect.
        fallAnimPlayed = false;
        useCastCircle = true;
    }

    private void Start()
    {
        // The circle radius matches the real hit area: the collider radius times the object's x
        // scale. Without the cast circle the fall still starts after fallTime.
        if (useCastCircle)
        {
            castingCircle = CastingCirclePool.Spawn(
                "Draw", transform.position, true, gameObject,
                true, false, 0f, transform.localScale.x * attackCollider.radius, 0f,
                CastingCircle.enemyColor, 0f);
        }

        fallStopwatchID = ChaosStopwatch.Begin(fallTime, false, 0f, 0, 0);
    }

    public void Update()
    {
        // The flag keeps Fall from being restarted every frame after the delay has passed.
        if (fallAnimPlayed) { return; }

        if (ChaosStopwatch.Check(fallStopwatchID))
        {
            fallAnimPlayed = true;
            anim.Play("Fall");
        }
    }

    public void Impact()
    {
        CameraController.ShakeCamera(1f, false);
        PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(50, transform.position);
        SoundManager.PlayAudioWithDistance("IceExplode", transform.position, null, 24f, -1f, SoundManager.StandardPitchRange, false);
        // The circle is reset only if one was spawned; the object itself stays for 0.25 s before
        // removal.
        if (castingCircle != null) { castingCircle.Reset(true); }
        Destroy(gameObject, 0.25f);
    }
}
