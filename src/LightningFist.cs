/*
 * Drives a lightning fist that follows a transform, strikes on a repeating timer once activated,
 * and then tears itself down. FixedUpdate does nothing after Disable; before that, it disables the
 * fist once lifeStopwatch stops running and keeps it at followTrans plus a growing share of
 * followOffset. After Activate, it fires one LightningBurst and then steps the hit stopwatch.
 * Disable hides the fist, fires a final burst and destroys the object after destroyDelay.
 */
using UnityEngine;

public class LightningFist : MonoBehaviour
{
    private static GameObject prefab;

    public new Light light;
    public Animator anim;
    public bool isEmpowered;
    private new Rigidbody2D rigidbody2D;

    public Attack attack;
    public Collider2D atkCollider;
    public SpriteRenderer spriteRenderer;

    public ParticleSystem lightPartSys;
    private ParticleSystem.ShapeModule shapeMod;

    /// <summary>
    /// Started in Start; once it is no longer running, FixedUpdate calls Disable.
    /// </summary>
    private ChaosQuickStopwatch lifeStopwatch = new ChaosQuickStopwatch(5);
    /// <summary>
    /// Its time percentage sets how much of followOffset applies; it runs only after StartMovement.
    /// </summary>
    private ChaosQuickStopwatch moveStopwatch = new ChaosQuickStopwatch(1f / 16f);

    [HideInInspector] public Transform followTrans;
    [HideInInspector] public Vector3 followOffset;

    [HideInInspector] public int maxHitCount = 10;
    [HideInInspector] public float hitInterval = .08f;

    private bool moveStarted;
    private bool burstPlayed;
    private float destroyDelay = 2;
    private int hitStopwatchID;

    private bool isActivated;
    private bool destroyQueued;

    public static GameObject Prefab
    {
        get
        {
            if (prefab == null)
            {
                prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/LightningFist.prefab");
            }

            return prefab;
        }
    }

    private void Awake()
    {
        this.rigidbody2D = GetComponent<Rigidbody2D>();
    }

    private void Start()
    {
        this.lifeStopwatch.IsRunning = true;
        this.PlayEffects();
        
        SoundManager.PlayAudioWithDistance("BallLightningEnd", this.transform.position, null, 24, -1, .8f);
    }

    private void FixedUpdate()
    {
        if (this.destroyQueued)
        {
            return;
        }

        if (!this.lifeStopwatch.IsRunning)
        {
            this.Disable();
            return;
        }

        if (this.followTrans != null)
        {
            // Lerp moves from followTrans toward followTrans + followOffset as moveStopwatch
            // progresses.
            this.transform.position = this.followTrans.position + Vector3.Lerp(Vector3.zero, this.followOffset, this.moveStopwatch.TimePercentage);
        }
        
        if (!this.isActivated)
        {
            return;
        }

        // Exactly one burst, on the first physics step after Activate.
        if (!this.burstPlayed)
        {
            this.burstPlayed = true;

            Vector3 burstPos = this.transform.position;
            float burstScale = this.isEmpowered ? 1.75f : 1.25f;

            LightningBurst.CreateBurst(burstPos, givenScale: burstScale);
        }

        // Running hit interval
        switch (ChaosStopwatch.CheckInterval(this.hitStopwatchID, true))
        {
            // Between ticks the collider stays on; each tick turns it off for that step and
            // replays the effects, and after maxHitCount ticks the fist is disabled.
            case StopwatchState.Running:
            {
                this.attack.collider.enabled = true;
                break;
            }
            case StopwatchState.Ready:
            {
                this.attack.collider.enabled = false;
                this.PlayEffects();
                break;
            }
            case StopwatchState.Done:
            {
                this.Disable();
                break;
            }
        }
    }

    public void StartMovement()
    {
        if (this.moveStarted)
        {
            return;
        }

        this.moveStarted = true;
        this.moveStopwatch.IsRunning = true;
        // Flips and stretches the offset: (1, 0) becomes (-2, 0) when empowered or (-1.5, 0)
        // otherwise; moveStarted stops repeat calls from scaling it again.
        this.followOffset *= this.isEmpowered ? -2 : -1.5f;
    }

    public void Activate()
    {
        this.isActivated = true;

        if (this.isEmpowered)
        {
            this.anim.Play("AttackLarge", -1, 0f);
        }
        else
        {
            this.anim.Play("Attack", -1, 0f);
        }

        // Ticks every hitInterval for maxHitCount ticks, which default to 0.08 and 10.
        this.hitStopwatchID = ChaosStopwatch.Begin(this.hitInterval, true, this.hitInterval, this.maxHitCount);
        this.attack.collider.enabled = true;

        if (this.lightPartSys != null)
        {
            // The empowered fist gets the wider emission radius.
            this.shapeMod = this.lightPartSys.shape;

            this.shapeMod.radius = this.isEmpowered ? 2.25f : 1.4f;
            this.lightPartSys.Play();
        }

        CameraController.ShakeCamera(.5f, false);
        this.PlayEffects();
    }

    public void Disable()
    {
        // destroyQueued makes the teardown run once, though both the lifetime check and the hit
        // stopwatch can call Disable.
        if (this.destroyQueued)
        {
            return;
        }

        this.destroyQueued = true;
        this.attack.collider.enabled = false;
        this.spriteRenderer.enabled = false;
        this.followTrans = null;
        if (this.lightPartSys != null)
        {
            this.lightPartSys.Stop();
        }

        PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect")
            .Emit(10, this.transform.position, ParticleEffectOverrides.RadiusOne);

        Vector3 burstPos = this.transform.position;
        float burstScale = this.isEmpowered ? 1.75f : 1.25f;

        LightningBurst.CreateBurst(burstPos, givenScale: burstScale);

        this.light.enabled = false;
        // For destroyDelay (2) the object stays hidden and FixedUpdate returns early before it is
        // removed.
        Destroy(this.gameObject, this.destroyDelay);
    }

    /// <summary>
    /// Plays the burst sound and four hit particles at the current position; used on start, on
    /// activation and on every hit tick.
    /// </summary>
    private void PlayEffects()
    {
        const string skillID = "LightningBurst";
        SoundManager.PlayAudioWithDistance(skillID, transform.position, null, 24, -1, Random.Range(.85f, 1.15f));
        
        PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect")
            .Emit(4, this.transform.position, ParticleEffectOverrides.Radius0p75);
    }
}
