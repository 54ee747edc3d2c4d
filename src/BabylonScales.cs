/*
 * Drives an expanding shock ring that slows enemies. On its first real hit it also buffs nearby
 * players and lowers their cooldowns. FixedUpdate grows the collider and eases the knockback over
 * the quick stopwatch's 0.25 s. Hits arrive through OnTargetHit, which the Attack raises through
 * its entity collision event.
 */
using UnityEngine;

public class BabylonScales : MonoBehaviour
{
    private static GameObject prefab;

    private float attackRadius = 5f;
    private ChaosQuickStopwatch attackStopwatch = new ChaosQuickStopwatch(0.25f);

    public float cdrValue = 2f;
    public float buffDuration = 2.25f;
    public float buffSpeed = 0.75f;

    private Animator anim;
    [HideInInspector] public Attack attack;
    private CircleCollider2D attackCollider;
    private bool attackCompleted;
    private float lerpValue;
    private bool targetHit;

    public static GameObject Prefab
    {
        get
        {
            return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/BabylonScales.prefab"));
        }
    }

    private void Awake()
    {
        anim = GetComponent<Animator>();
        attack = transform.Find("Attack").GetComponent<Attack>();
        // Removing the handler first keeps it from being subscribed twice to the same Attack.
        attack.entityCollisionEventHandlers -= OnTargetHit;
        attack.entityCollisionEventHandlers += OnTargetHit;
        attackCollider = attack.transform.GetComponent<CircleCollider2D>();
    }

    private void Start()
    {
        PoolManager.GetPoolItem<DustEmitter>().EmitCircle(200, 2f, 25f, 1f, transform.position);
        attackStopwatch.IsRunning = true;
        attackCollider.enabled = true;
        attackCompleted = false;
    }

    private void FixedUpdate()
    {
        if (attackCompleted) { return; }

        lerpValue = attackStopwatch.TimePercentage;

        // The radius grows from 0.5 to 5 while knockback falls from 50 to 15; at the halfway point
        // that gives a radius of 2.75 and knockback of 32.5.
        attackCollider.radius = Mathf.Lerp(0.5f, attackRadius, lerpValue);
        attack.knockbackMultiplierOverride = Mathf.Lerp(50f, 15f, lerpValue);

        if (lerpValue >= 1f)
        {
            attackCollider.enabled = false;
            attackCompleted = true;

            // The collider is off from here on, so no hits land during the one-second delay before
            // destruction.
            Destroy(gameObject, 1f);
        }
    }

    private void OnTargetHit(Entity givenEnt)
    {
        if (givenEnt == null || givenEnt is Destructible) { return; }

        //Slow this entity
        if (givenEnt.health != null && !givenEnt.health.ignoreSlow)
        { ApplyDoT(givenEnt, false); }

        // Every qualifying hit gets the slow above, but the player reward below runs only for the
        // first non-destructible entity, once per object.
        if (targetHit) { return; }
        targetHit = true;

        foreach (Player player in GameController.activePlayers)
        {
            if (player == null)
            { continue; }

            // Distance is measured from the ring's centre against the full 5-unit radius, not the
            // collider's current size.
            if (Vector2.Distance(player.transform.position, transform.position) <= attackRadius)
            {
                ApplyDoT(player, true);
                //Apply CDR to this player
                player.cooldownManager.LowerAllCoolDownTimers(cdrValue, player, true);
            }
        }
    }

    private void ApplyDoT(Entity givenEntity, bool givenStatus)
    {
        if (givenEntity.dotManager != null)
        { givenEntity.dotManager.Add(new BabylonScalesDotEffect(givenEntity, buffDuration, buffSpeed, givenStatus)); }
    }
}
