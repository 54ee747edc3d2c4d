/*
 * Runs a timed ground explosion: it builds up over explodeTime, then opens a short damage window
 * through a circular attack collider. Start starts a stopwatch and spawns an earth-shield
 * animator, and Update turns that stopwatch's completion fraction into staged effects. These are
 * repeated forming particles early on, a casting circle at 40 %, the "Armed" animation at 80 % and
 * a sprite alpha ramp. When the stopwatch completes, Explode hides the sprite, enables the
 * collider, emits debris and sound, shakes the camera and schedules destruction. After that,
 * Update keeps the collider on only while attackStopwatch is running.
 */
using UnityEngine;
using Chaos;
using Chaos.AnimatorExtensions;

public class ExplosionShield : MonoBehaviour
{
    private static GameObject prefab;
    public static GameObject Prefab
    {
        get
        {
            if (prefab == null) { prefab = ChaosBundle.Get("Assets/Prefabs/EnemySkills/ExplosionShield.prefab"); }
            return prefab;
        }
    }

    private static GameObject shieldPrefab;
    public static GameObject ShieldPrefab
    {
        get
        {
            if (shieldPrefab == null) { shieldPrefab = ChaosBundle.Get("Assets/Prefabs/Effects/EarthShield.prefab"); }
            return shieldPrefab;
        }
    }

    private static ParticleSystemOverride overrideSettings;
    /// <summary>
    /// Particle overrides for the forming effect, created on first use and shared by every
    /// instance; the negative start speed sends particles opposite to their emission direction.
    /// </summary>
    private static ParticleSystemOverride OverrideSettings
    {
        get
        {
            if (overrideSettings == null)
            {
                overrideSettings = new ParticleSystemOverride()
                {
                    startSpeed = -10f,
                    radius = 4f,
                    startLifetime = 0.3f
                };
            }
            return overrideSettings;
        }
    }

    //Components
    private Rigidbody2D rigidbody2D;
    private SpriteRenderer spriteRenderer;
    [HideInInspector]
    public Attack attack;
    private CircleCollider2D attackCollider;
    public Transform followTrans;

    //Properties
    private float attackRadius = 2.75f;
    private float destroyTime = 1f;
    /// <summary>
    /// Start and CastCircle read this value, so a change must be made before Start to affect the
    /// build-up.
    /// </summary>
    [HideInInspector]
    public float explodeTime = 1.25f;
    private float attackActiveTime = 0.05f;
    private float formFXTime = 0.2f;

    //Attributes
    [HideInInspector]
    public bool exploded;
    private int explodeStopwatchID;
    /// <summary>
    /// Both quick stopwatches take their durations in Awake: 0.05 s for the damage window and 0.2 s
    /// between forming bursts.
    /// </summary>
    private ChaosQuickStopwatch attackStopwatch;
    private ChaosQuickStopwatch formFXStopwatch;
    /// <summary>
    /// Once this is set, Update stops repeating the forming effect for the rest of the build-up.
    /// </summary>
    private bool stopFX;
    private bool armed;
    private bool circleCast;

    //Instance
    private Animator earthShieldAnim;
    private Color alphaColor = Color.white;
    private Vector2 currentPosition;
    private RockMedDebrisEmitter explodeEmitter;

    private void Awake()
    {
        //Components
        rigidbody2D = GetComponent<Rigidbody2D>();
        spriteRenderer = transform.Find("Sprite").GetComponent<SpriteRenderer>();
        attack = transform.Find("Attack").GetComponent<Attack>();
        attackCollider = attack.GetComponent<CircleCollider2D>();

        //Attributes
        attackStopwatch = new ChaosQuickStopwatch(attackActiveTime);
        formFXStopwatch = new ChaosQuickStopwatch(formFXTime);
        exploded = false;
        stopFX = false;
    }

    private void Start()
    {
        PlayFormEffect();
        explodeStopwatchID = ChaosStopwatch.Begin(explodeTime);
        earthShieldAnim = Globals.ChaosInst<Animator>(ShieldPrefab, transform.parent, transform.position);
        // The Fortify animation's speed is adjusted against a quarter of explodeTime (0.3125 s
        // with the default 1.25 s); "Armed" and Explode later reset the speed to 1.
        earthShieldAnim.AdjustAnimSpeed("Fortify", explodeTime * 0.25f);
        earthShieldAnim.Play("Fortify", -1, 0f);

        SoundManager.PlayAudioWithDistance("RockForm", transform.position, overridePitch: SoundManager.StandardPitchRange);
    }

    private void Update()
    {
        if (!exploded)
        {
            // The fraction is read before the completion check, so the effect stages below still
            // run in the frame that explodes.
            float percent = ChaosStopwatch.GetTimePercentage(explodeStopwatchID);

            if (ChaosStopwatch.Check(explodeStopwatchID))
            {
                // exploded is set before Explode, so the else branch takes over from the next
                // frame and the build-up stages never run again.
                exploded = true;
                Explode();
                // The damage window starts only after Explode has enabled the collider; the else
                // branch then follows IsRunning.
                attackStopwatch.IsRunning = true;
            }

            if (!stopFX && !formFXStopwatch.IsRunning)
            {
                // stopFX is computed before this pass's effect plays, so the first pass that sees
                // more than 8 % still emits one last burst; 8 % of the default 1.25 s is 0.1 s.
                stopFX = (percent > 0.08f);
                formFXStopwatch.IsRunning = true;
                PlayFormEffect();
            }

            // The circle is cast once, and it receives the current fraction so it lasts only for
            // the time left before the explosion.
            if (!circleCast && percent >= 0.4f)
            {
                CastCircle(percent);
                circleCast = true;
            }

            if (!armed && percent >= 0.8f)
            {
                armed = true;
                // The speed goes back to 1 because Start changed it for Fortify.
                earthShieldAnim.speed = 1f;
                earthShieldAnim.Play("Armed", -1, 0f);
            }

            // Mathf.Lerp clamps t to 0..1, so alpha starts at 0.8 and reaches full opacity at the
            // halfway point; for example, percent 0.25 gives t 0.75 and alpha 0.9.
            alphaColor.a = Mathf.Lerp(0.6f, 1f, percent + 0.5f);
            spriteRenderer.color = alphaColor;
        }
        else
        {
            // After the explosion, the collider stays on only while the 0.05 s attack window is
            // running.
            attackCollider.enabled = attackStopwatch.IsRunning;
        }
    }

    private void CastCircle(float explodePercentage)
    {
        // The circle lasts for the time left until the explosion; for example, at percent 0.4 with
        // explodeTime 1.25 s it lasts 0.75 s. Both radii equal attackRadius, so it matches the
        // damage area.
        CastingCircle circle = CastingCirclePool.Spawn("Draw", transform.position,
            false, null, true, true, explodeTime * (1f - explodePercentage),
            attackRadius, attackRadius, CastingCircle.enemyColor, 0f);
        // Resets the spawned circle's rotation so it lies flat whatever state the pooled object
        // was in.
        circle.transform.localEulerAngles = Vector3.zero;
    }

    public void Explode()
    {
        earthShieldAnim.speed = 1f;
        earthShieldAnim.Play("Unfortify", -1, 0f);
        spriteRenderer.enabled = false;
        // The collider radius is set to match the casting circle's radius of 2.75.
        attackCollider.radius = attackRadius;
        attackCollider.enabled = true;

        // The position is cached as a Vector2 so the debris offsets below can use Vector2
        // arithmetic.
        currentPosition = transform.position;

        //makes a variety of dirt debris in a circle.
        explodeEmitter = PoolManager.GetPoolItem<RockMedDebrisEmitter>();

        //extra debris over the shield
        explodeEmitter.EmitSingle(6, currentPosition + Vector2.up * 3, overrides: RockMedDebrisEmitter.CircleExplosionOverride);

        //mid debris
        explodeEmitter.EmitSingle(10, currentPosition + Vector2.up * 1.5f, overrides: RockMedDebrisEmitter.CircleExplosionOverride);

        //bottom half debris
        explodeEmitter.EmitSingle(6, currentPosition, overrides: RockMedDebrisEmitter.CircleExplosionOverride);

        //debris to the sides
        explodeEmitter.EmitSingle(3, currentPosition + Vector2.left * 0.25f, overrides: RockMedDebrisEmitter.CircleExplosionOverride);
        explodeEmitter.EmitSingle(3, currentPosition + Vector2.right * 0.25f, overrides: RockMedDebrisEmitter.CircleExplosionOverride);

        //makes a floor crater to cover the outer area of the circle explosion that doesn't get covered by the dust and fire.
        PoolManager.GetPoolItem<ParticleEffect>("FloorCrater").Emit(1, currentPosition);

        //make noise
        SoundManager.PlayAudioWithDistance("GroundSlam", currentPosition, overridePitch: SoundManager.StandardPitchRange);
        SoundManager.PlayAudioWithDistance("RockExplode", transform.position, overridePitch: SoundManager.StandardPitchRange);
        CameraController.ShakeCamera(1f);

        //go away
        Destroy(gameObject, destroyTime);
    }

    private void LateUpdate()
    {
        if (followTrans != null)
        {
            // Uses MovePosition instead of setting transform.position, so the physics body moves
            // through the rigidbody.
            rigidbody2D.MovePosition(followTrans.position);
        }
    }

    private void PlayFormEffect()
    {
        ParticleEffect effect = PoolManager.GetPoolItem<ParticleEffect>("RockFormEffect");

        // Three bursts: 4 particles at the sprite, then two bursts of 3 particles, 0.15 units
        // higher, after 0.025 s and 0.05 s.
        effect.Emit(4, spriteRenderer.transform.position, overrides: OverrideSettings);
        effect.Emit(3, spriteRenderer.transform.position + Vector3.up * 0.15f, overrides: OverrideSettings, delayTime: 0.025f);
        effect.Emit(3, spriteRenderer.transform.position + Vector3.up * 0.15f, overrides: OverrideSettings, delayTime: 0.05f);
    }
}
