/*
 * Provides the base for placed wards that have health and pulse an area attack. Start reads the
 * element from the attack info and starts a repeating pulse stopwatch and an overall duration
 * stopwatch. It also spawns a health bar and a duration bar. Each FixedUpdate ends the ward at
 * zero health and fades the area sprite. On each ready pulse it enables the attack collider and
 * calls OnPulseActivate. OnTargetHit adds elemental weakness effects to hit entities, and a second
 * one when empowered.
 */
using System.Collections.Generic;
using Chaos;
using UnityEngine;

public class Ward : MonoBehaviour
{
    protected Animator anim;

    [HideInInspector] public Attack attack;
    protected CircleCollider2D attackCollider;
    protected AttackInfo attackInfo;

    protected Health health;

    // ward
    public bool isEmpowered;
    protected int pulseCount;

    protected bool destroyQueued = false;
    protected HealthBar healthBar;
    protected CastBar durationBar;

    protected GameObject hurtBoxObj;
    protected GameObject floorContactObj;
    protected SpriteRenderer aoeSprite;
    protected static Color aoeMinColor = new Color(1f, 1f, 1f, 0.05f);
    protected static Color aoeMaxColor = new Color(1f, 1f, 1f, 0.2f);

    public float duration = 10f;
    public float pulseInterval = 1f;

    protected int pulseStopwatchID = -1;

    protected ElementType element = ElementType.Neutral;

    /// <summary>
    /// Maps each element to the extra weakness an empowered ward adds. Neutral has no entry, so an
    /// empowered ward needs one of these five elements or the lookup in OnTargetHit throws
    /// KeyNotFoundException.
    /// </summary>
    private static Dictionary<ElementType, ElementType> addedWeaknessDict = new Dictionary<ElementType, ElementType>()
    {
        { ElementType.Fire, ElementType.Water },
        { ElementType.Air, ElementType.Fire },
        { ElementType.Earth, ElementType.Air },
        { ElementType.Lightning, ElementType.Earth },
        { ElementType.Water, ElementType.Lightning }
    };

    #region Debuff
    /// <summary>
    /// The damage boost passed to every weakness effect this ward creates.
    /// </summary>
    protected float eleDmgBoost = 0.2f;
    #endregion

    protected int durationStopwatchID = -1;

    public virtual void Awake()
    {
        attack = transform.Find("Attack").GetComponent<Attack>();
        attackCollider = attack.transform.GetComponent<CircleCollider2D>();
        // Removing first ensures a single subscription.
        attack.entityCollisionEventHandlers -= new Attack.EntityCollisionEventHandler(OnTargetHit);
        attack.entityCollisionEventHandlers += new Attack.EntityCollisionEventHandler(OnTargetHit);

        anim = GetComponent<Animator>();

        health = GetComponent<Health>();

        hurtBoxObj = transform.Find("AllyHurtBox").gameObject;
        floorContactObj = transform.Find("AllyFloorContact").gameObject;

        aoeSprite = transform.Find("AoESprite").GetComponent<SpriteRenderer>();
    }

    public virtual void Start()
    {
        attackInfo = attack.atkInfo;
        element = attackInfo.elementType;

        // Example: duration 10 and interval 1 give CeilToInt(10) + 1 = 11 pulses and an 11-second
        // duration stopwatch, while the duration bar counts down 10 seconds.
        pulseCount = Mathf.CeilToInt(duration / pulseInterval) + 1;

        pulseStopwatchID = ChaosStopwatch.Begin(0f, true, pulseInterval, pulseCount);
        durationStopwatchID = ChaosStopwatch.Begin(pulseInterval * pulseCount);

        healthBar = Globals.ChaosInst<HealthBar>(HealthBar.Prefab);
        healthBar.parentTrans = transform;
        healthBar.parentHealth = health;
        healthBar.SetBarDimensions(0.46f, 0.54f, 0.45f, 0.46f);

        durationBar = Globals.ChaosInst<CastBar>(CastBar.Prefab);
        durationBar.parentTrans = transform;
        durationBar.SetBarDimensions(0.46f, 0.54f, 0.44f, 0.45f);
        durationBar.StartCountDown(duration);

        if (isEmpowered)
        {
            // Empowered wards get a full-scale area sprite and an attack radius of 4.
            aoeSprite.transform.localScale = Vector3.one;
            attackCollider.radius = 4f;
        }
    }

    public virtual void FixedUpdate()
    {
        if (destroyQueued)
            return;

        if (health.healthStat.CurrentValue <= 0f)
        {
            DestroyWard();
            return;
        }

        // PingPong with length 1 makes the alpha swing between 0.05 and 0.2 once every 2 seconds
        // of remaining time.
        aoeSprite.color = Color.Lerp(aoeMinColor, aoeMaxColor, Mathf.PingPong(ChaosStopwatch.GetRemainingTime(durationStopwatchID), 1f));

        switch (ChaosStopwatch.CheckInterval(pulseStopwatchID, true))
        {
            case StopwatchState.Running:
                // The collider is off between pulses. It is turned on only on a Ready pulse with
                // intervals left, so each pulse gives a brief hit window.
                attackCollider.enabled = false;
                break;
            case StopwatchState.Ready:
                if (ChaosStopwatch.GetRemainingIntervals(pulseStopwatchID) > 0)
                {
                    OnPulseActivate();
                    attackCollider.enabled = true;
                }
                break;
            case StopwatchState.Done:
                DestroyWard();
                break;
        }
    }

    public virtual void DestroyWard()
    {
        // Guarded so teardown runs once: the ward disables its hurt box and floor contact, plays
        // Dead, hides the health bar and destroys itself a second later.
        if (destroyQueued)
            return;

        destroyQueued = true;
        if (hurtBoxObj != null)
            hurtBoxObj.SetActive(false);

        if (floorContactObj != null)
            floorContactObj.SetActive(false);

        if (anim != null)
            anim.Play("Dead");

        healthBar.SetBarVisible(false);
        Destroy(gameObject, 1f);
    }

    public virtual void OnPulseActivate()
    {
        CameraController.ShakeCamera(0.125f);
    }

    /// <summary>
    /// Updates the entity's dot manager with an extra dot.
    /// </summary>
    public virtual void OnTargetHit(Entity givenEntity)
    {
        // Null entities, Destructible entities and entities without a dot manager are ignored.
        if (givenEntity == null || givenEntity is Destructible || givenEntity.dotManager == null)
            return;

        // initialize
        ElementalWeaknessDotEffect weakdot;

        // base dot
        weakdot = new ElementalWeaknessDotEffect(givenEntity, element, eleDmgBoost, pulseInterval);
        // A new effect is created and added on every hit.
        givenEntity.dotManager.Add(weakdot);

        // if empowered
        if (isEmpowered)
        {
            // Example: an empowered Fire ward also adds a Water weakness.
            weakdot = new ElementalWeaknessDotEffect(givenEntity, addedWeaknessDict[element], eleDmgBoost, pulseInterval);
            givenEntity.dotManager.Add(weakdot);
        }
    }
}
