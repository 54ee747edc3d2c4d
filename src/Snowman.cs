/*
 * Runs a summoned snowman ally that plays a spawn animation, then a wind-up, and then spins after
 * enemies for a set lifetime. Update steps through these phases, starting the hit, snow and
 * lifetime stopwatches once the wind-up ends, and then scales animation speed, move speed, hit
 * interval and sound rate by how far the lifetime has run. FixedUpdate re-enables the attack
 * collider after each hit tick turns it off, and LateUpdate tilts the head and body toward the
 * move direction. Hits are counted per enemy through the attack's collision event, so after two
 * hits an enemy is set aside and the snowman chases another.
 */
using Chaos;
using Chaos.AnimatorExtensions;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Glacialist - Summon Snowman
/// </summary>
public class Snowman : Entity
{
    public static GameObject Prefab
    {
        get
        {
            if (_prefab == null)
                _prefab = ChaosBundle.Get("Assets/Prefabs/Allies/Snowman.prefab");

            return _prefab;
        }
    }

    private static GameObject _prefab;

    /// <summary>
    /// The phase flags are cleared in order, spawning then windingUp, and FixedUpdate and
    /// LateUpdate stay idle until both are false.
    /// </summary>
    private bool spawning = true;
    private bool windingUp = true;
    private bool finishedAttacking = false;

    public float lifeTime;
    public float attackRange;

    private int lifeTimeStopwatchID = -1;
    private float lifeTimePercentage;

    /// <summary>
    /// A large count so the hit stopwatch effectively outlasts the lifetime.
    /// </summary>
    private int maxHitCount = 999;
    private float defaultHitCooldownTime = 0.15f;
    private float hitCooldownTime = 0.15f;
    private int hitCDStopwatchID = -1;

    private int maxSnowEffectCount = 999;
    private int snowEffectStopwatchID = -1;
    private float snowEffectTime = 0.25f;

    private int audioStopwatchID = -1;

    private TargetInfo targetInfo;
    private Collider2D attackCol;
    private AnimationClip atkAnimClip;
    private float defaultAnimClipLen;

    private float defaultMoveSpeed;
    private NumVarStatMod moveSpeedUpMod;

    private Vector3 moveVector;
    private List<GameObject> excludeTargets;
    [HideInInspector] public GameObject parentObject;

    private Transform headTrans;
    private Transform bodyTrans;
    private Transform slashTrans;
    private Transform atkTrans;

    private Vector3 ogSlashPos;
    private Vector3 ogAtkPos;
    private Vector3 ogHeadPos;
    private Vector3 ogBodyPos;
    private Vector3 atkPos;

    /// <summary>
    /// Counts hits on each enemy since it last became a valid target; reset to 0 when the enemy is
    /// excluded.
    /// </summary>
    private Dictionary<GameObject, int> hitCounters;
    private ParticleEffect snowEmitter;
    private float animSpeedMultiplier;

    public override void Awake()
    {
        base.Awake();

        attack = GetComponentInChildren<Attack>();
        attackCol = attack.GetComponent<Collider2D>();
        excludeTargets = new List<GameObject>();
        hitCounters = new Dictionary<GameObject, int>();

        atkAnimClip = anim.GetAnimClip("Attack");
        defaultAnimClipLen = atkAnimClip.length;
        defaultMoveSpeed = movement.moveSpeedStat.CurrentValue;

        headTrans = transform.Find("Head");
        ogHeadPos = headTrans.localPosition;

        bodyTrans = transform.Find("Body");
        ogBodyPos = bodyTrans.localPosition;

        slashTrans = transform.Find("SlashSprite");
        ogSlashPos = slashTrans.localPosition;

        atkTrans = transform.Find("AttackBox");
        ogAtkPos = atkTrans.localPosition;

        // The modifier is created once and its value is overwritten every Update from the
        // lifetime-based multiplier.
        moveSpeedUpMod = new NumVarStatMod("SnowmanMoveSpeedUpMod", movement.moveSpeedStat.CurrentValue, 10);
    }

    // Use this for initialization
    public override void Start()
    {
        base.Start();
        // Routes every entity the attack collides with into hit counting and target rotation.
        attack.entityCollisionEventHandlers += ExcludeTarget;

        snowEmitter = PoolManager.GetPoolItem<ParticleEffect>("SnowEmitter");
        snowEmitter.followTransform = bodyTrans;
        snowEmitter.followOffset = Vector3.up * 1;
        snowEmitter.Play();

        SoundManager.PlayAudioWithDistance("SummonSnowman", transform.position);
    }

    // Update is called once per frame
    public override void Update()
    {
        base.Update();

        if (spawning)
        {
            if (anim.AnimPlayed())
            {
                spawning = false;
                anim.Play("WindUp");
            }

            // Nothing else runs while the spawn animation plays, so no stopwatch is read before it
            // has been begun.
            return;
        }
        else if (windingUp)
        {
            if (!anim.AnimPlayed())
                return;

            windingUp = false;
            // The hit, snow and lifetime timers begin only once the wind-up finishes, so the
            // lifetime counts from the first spin.
            hitCDStopwatchID = ChaosStopwatch.Begin(hitCooldownTime, true, hitCooldownTime, maxHitCount - 1);
            snowEffectStopwatchID = ChaosStopwatch.Begin(snowEffectTime, true, snowEffectTime, maxSnowEffectCount - 1);
            lifeTimeStopwatchID = ChaosStopwatch.Begin(lifeTime);
        }

        lifeTimePercentage = ChaosStopwatch.GetTimePercentage(lifeTimeStopwatchID);

        if (lifeTimePercentage >= 1f)
        {
            // Destroy takes effect at the end of the frame, so transform.position still holds for
            // the debris bursts that follow.
            Destroy(gameObject);
            PoolManager.GetPoolItem<ParticleEffect>("SnowDebrisEmitter").Emit(10, transform.position + Vector3.up);
            PoolManager.GetPoolItem<ParticleEffect>("SnowDebrisEmitter").Emit(6, transform.position + Vector3.up * 1);
            PoolManager.GetPoolItem<ParticleEffect>("SnowDebrisEmitter").Emit(6, transform.position + Vector3.up * 2);
            return;
        }

        animSpeedMultiplier = 1;

        // The multiplier comes from a different mapping in each half of the lifetime.
        if (lifeTimePercentage > 0.5f)
        {
            animSpeedMultiplier = Globals.LerpWithRange(0.5f, 1f, lifeTimePercentage, 0.66f, 2f);
        }
        else
        {
            animSpeedMultiplier = Globals.LerpWithRange(1f, 0.5f, lifeTimePercentage, 2f, 0.66f);
        }

        // Move speed goes the other way from the multiplier: with a default speed of 4, a
        // multiplier of 2 gives 1.5 and 0.66 gives about 4.5.
        moveSpeedUpMod.modValue = defaultMoveSpeed / animSpeedMultiplier * 0.75f;
        movement.moveSpeedStat.AddMod(moveSpeedUpMod);

        if (ChaosStopwatch.Check(audioStopwatchID))
        {
            // Mathf.Lerp clamps its amount, so a multiplier of 2 gives a 0.25 second gap between
            // spin sounds and 0.66 gives about 0.08.
            audioStopwatchID = ChaosStopwatch.Begin(Mathf.Lerp(0, 0.25f, animSpeedMultiplier * 0.5f));
            SoundManager.PlayAudioWithDistance("StandardSpinSingle", transform.position);
        }

        // With a multiplier of 2 hits come every 0.525 seconds, and with 0.66 about every 0.17
        // seconds; the attack clip is stretched by the same multiplier.
        hitCooldownTime = defaultHitCooldownTime * animSpeedMultiplier * 1.75f;
        ChaosStopwatch.SetIntervalTime(hitCDStopwatchID, hitCooldownTime);
        anim.AdjustAnimSpeed(atkAnimClip, defaultAnimClipLen * animSpeedMultiplier);

        if (ChaosStopwatch.CheckInterval(snowEffectStopwatchID, true) == StopwatchState.Ready)
            PoolManager.GetPoolItem<ParticleEffect>("SnowDebrisEmitter").Emit(2, transform.position + Vector3.up);

        switch (ChaosStopwatch.CheckInterval(hitCDStopwatchID, true))
        {
            case StopwatchState.Ready:
                // Switched off on each hit tick and back on in the next FixedUpdate, so the
                // collider opens one hit window per interval.
                attackCol.enabled = false;
                break;
            case StopwatchState.Done:
                finishedAttacking = true;
                attackCol.enabled = false;
                // Disabling the component stops Update, FixedUpdate and LateUpdate, so the snowman
                // stops moving and attacking.
                enabled = false;
                break;
        }

        if (targetInfo == null || targetInfo.transform == null)
        {
            // Excluded enemies are skipped first; if only excluded ones are in range, the list is
            // cleared and the search repeated, so targets cycle instead of running out.
            targetInfo = Entity.GetClosestTarget(GameController.enemies, transform.position, attackRange, false, excludeTargets, parentObject);
            if (targetInfo == null)
            {
                excludeTargets.Clear();
                targetInfo = Entity.GetClosestTarget(GameController.enemies, transform.position, attackRange, false, null, parentObject);
            }

            if (targetInfo == null)
                return;
        }

        movement.MoveToTarget(targetInfo.transform.position);
    }

    void OnDestroy()
    {
        ChaosStopwatch.Stop(hitCDStopwatchID);

        if (snowEmitter != null)
            snowEmitter.Stop();

        SoundManager.PlayAudioWithDistance("SummonSnowman", transform.position);
    }

    void FixedUpdate()
    {
        if (!spawning && !windingUp && !finishedAttacking)
            attackCol.enabled = true;
    }

    void LateUpdate()
    {
        if (spawning || windingUp)
            return;

        // A 0.125 unit nudge in the move direction; the head gets twice that so the body appears
        // to lean.
        atkPos = movement.moveVector.normalized * 0.125f;

        headTrans.transform.localPosition = atkPos * 2 + ogHeadPos;
        bodyTrans.transform.localPosition = atkPos + ogBodyPos;
        atkTrans.transform.localPosition = new Vector3(0, 0.25f, 0);
        // The slash sprite is placed from the body's original position rather than its own.
        slashTrans.transform.localPosition = atkPos + ogBodyPos;
    }

    private void ExcludeTarget(Entity otherEntity)
    {
        if (otherEntity != null && !excludeTargets.Contains(otherEntity.gameObject))
        {
            if (hitCounters.ContainsKey(otherEntity.gameObject))
                hitCounters[otherEntity.gameObject]++;
            else
                hitCounters[otherEntity.gameObject] = 1;

            // On an enemy's second counted hit it is excluded and the target is dropped, so the
            // next Update picks a different enemy.
            if (hitCounters[otherEntity.gameObject] >= 2)
            {
                excludeTargets.Add(otherEntity.gameObject);
                hitCounters[otherEntity.gameObject] = 0;
                targetInfo = null;
            }
        }
    }

    public void SpawnArmsAndFaceEffect()
    {
        PoolManager.GetPoolItem<ParticleEffect>("SnowDebrisEmitter").Emit(5, bodyTrans.position + Globals.Vector3UpRight);
        PoolManager.GetPoolItem<ParticleEffect>("SnowDebrisEmitter").Emit(5, bodyTrans.position + Globals.Vector3UpLeft);
        PoolManager.GetPoolItem<ParticleEffect>("SnowDebrisEmitter").Emit(5, headTrans.position + Vector3.up * 2);
    }
}
