/*
 * Implements damage-over-time and timed slow effects on an entity, each driven by a ChaosStopwatch
 * whose ID the effect keeps. DoTEffect.InitDotVars reads the interval and duration from skill
 * data, derives the hit count and starts the stopwatch. Update is called every frame, deals one
 * hit whenever the stopwatch reports Ready, and returns true once the effect is finished so its
 * owner drops it. Subclasses spawn their visual object in Init and remove it in CleanUp. The
 * Babylon Scales effect reuses the slow behaviour with a single timer of the given duration.
 */
using UnityEngine;
using Chaos.VectorExtensions;

public class BabylonScalesDotEffect : SlowDotEffect
{
    public BabylonScalesDotEffect(Entity targetEntity, float givenDuration, float givenValue, bool givenStatus)
        : base(string.Empty, string.Empty, 0, targetEntity, null)
    {
        useInterval = false;
        damageInterval = givenDuration;
        damageStopwatchID = ChaosStopwatch.Begin(damageInterval, false);
        slowPrefab = BabylonScalesEffect.Prefab;
        isBuff = givenStatus;
        modIDString = Player.UseBabylonScales.staticID;
        // The sign flips for a buff, and the mod uses the negated value. So a value of 0.2 gives a
        // +0.2 move speed mod as a buff and a -0.2 mod as a debuff.
        slowValue = isBuff ? -givenValue : givenValue;
        slowMod = new NumVarStatMod(modIDString, -slowValue, (int) VarStatType.MoveSpeed, VarStatModType.LateMultiplicative);
    }

    public override void SetSlowValues(int givenLevel = 0)
    {
        slowMod = new NumVarStatMod(modIDString, -slowValue, (int) VarStatType.MoveSpeed, VarStatModType.LateMultiplicative);
    }

    public override void CreateEffectObject()
    {
        effectObject = Globals.ChaosInst<BaseEffect>(slowPrefab, parentEntity.transform.parent, parentEntity.hurtBoxTransform.position);
        effectObject.entity = parentEntity;
        (effectObject as BabylonScalesEffect).isBuff = isBuff;
        PlayAudio();
    }

    public override void ToggleMovementMods(bool status)
    {
        if (parentEntity == null || parentEntity.movement == null) return;

        parentEntity.movement.moveSpeedStat.Modify(slowMod, status);
        // Only a debuff also changes dash speed; a buff leaves dash speed alone.
        if (!isBuff)
            parentEntity.movement.dashSpeedStat.Modify(slowMod, status);
    }

    public override void PlayAudio()
    {
        if (isBuff)
            SoundManager.PlayAudioWithDistance("WindArrowEnd", parentEntity.transform.position);
        else
            base.PlayAudio();
    }
}

public class BurnDoTEffect : DoTEffect
{
    public BurnEffect burnEffect;

    private static GameObject _burnPrefab;
    public static GameObject BurnPrefab
    {
        get
        {
            if (_burnPrefab == null)
            {
                _burnPrefab = ChaosBundle.Get("Assets/Prefabs/Effects/BurnEffect.prefab");
            }
            return _burnPrefab;
        }
    }

    public BurnDoTEffect(string skillCat, string skillID, int newSkillLevel, Entity parentEntity, Entity attackEntity, bool instant = true)
        : base(skillCat, skillID, newSkillLevel, parentEntity, attackEntity, instant)
    { }

    public override void Init()
    {
        base.Init();

        // The burn visual is instantiated at the entity's position without a parent.
        burnEffect = (GameObject.Instantiate(BurnPrefab, parentEntity.transform.position, Quaternion.identity) as GameObject).GetComponent<BurnEffect>();
        burnEffect.entity = parentEntity;

        SoundManager.PlayAudioWithDistance("FlameLight", parentEntity.transform.position);
    }

    public override void CleanUp()
    {
        if (burnEffect != null)
            burnEffect.Disable();
    }
}

public class CreepingTendrilDotEffect : DoTEffect
{
    public BaseEffect effect;

    private WaterDropEmitter currentWDEmitter;
    private Vector2 emitPosition;

    private static GameObject prefab;
    public static GameObject Prefab
    {
        get => prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Effects/CreepingTendrilEffect.prefab"));
    }

    public CreepingTendrilDotEffect(string skillCat, string skillID, int newSkillLevel, Entity parentEntity, Entity attackEntity)
        : base(skillCat, skillID, newSkillLevel, parentEntity, attackEntity, false)
    { }

    public override void Init()
    {
        base.Init();

        effect = Globals.ChaosInst<BaseEffect>(Prefab, parentEntity.transform.parent, parentEntity.hurtBoxTransform.position);
        effect.entity = parentEntity;

        // In PvP, when the parent entity is a player, the stopwatch is restarted with half the
        // hits rounded up, e.g. 5 hits become 3. This replaces the stopwatch ID set by base.Init.
        if (GameController.pvpOn && parentEntity is Player) damageStopwatchID = ChaosStopwatch.Begin(damageInterval, useInterval, damageInterval, Mathf.CeilToInt(hitCount * .5f), 0);
        
        if (Globals.RandBool)
            effect.transform.localScale = new Vector3(-1, 1, 1);
    }

    public override void CleanUp()
    {
        effect.Disable();

        emitPosition = effect.transform.position;
        currentWDEmitter = PoolManager.GetPoolItem<WaterDropEmitter>();
        // Splashes eleven drops: five at the effect's last position and three each one unit above
        // and below it.
        currentWDEmitter.Emit(5, emitPosition);
        currentWDEmitter.Emit(3, emitPosition + Vector2.up);
        currentWDEmitter.Emit(3, emitPosition + Vector2.down);
    }
}

public class DoTEffect
{
    public int skillLevel;
    public StatData statData;
    public int damageStopwatchID;
    public float damageInterval;
    public int hitCount;
    public string ID;
    public string category;
    public AttackInfo atkInfo;

    public bool applyInstantly;

    public Entity parentEntity;
    public Entity attackEntity;

    public bool isBuff;

    private bool firstHit;

    private bool baseShowDamageEffect;

    public bool useInterval = true;
    public string sfxName = string.Empty;

    public bool randomFacingDir;

    public DoTEffect(string skillCat, string skillID, int newSkillLevel, Entity hurtEntity, Entity attackerEntity = null, bool instant = true)
    {
        ID = skillID;
        category = skillCat;
        statData = StatManager.GetSkillData(category, ID);
        skillLevel = newSkillLevel;
        parentEntity = hurtEntity;
        attackEntity = attackerEntity;
        applyInstantly = instant;
    }

    /// <summary>
    /// Returns true when the damage-over-time effect is fully completed
    /// </summary>
    public virtual bool Update()
    {
        // A missing entity, a missing health component or zero health ends the effect at once and
        // runs CleanUp.
        if (!parentEntity || !parentEntity.health || parentEntity.health.healthStat.CurrentValue <= 0)
        {
            CleanUp();
            return true;
        }

        switch (ChaosStopwatch.CheckInterval(damageStopwatchID))
        {
            case StopwatchState.Running:
                return false;
            case StopwatchState.Ready:
                // The damage effect is hidden only on the first hit of an instant DoT. For
                // example, an instant DoT with the effect enabled shows nothing on hit one and
                // shows it on every later hit.
                atkInfo.showDamageEffect = baseShowDamageEffect && (!firstHit || !applyInstantly);
                firstHit = false;
                atkInfo.attackVec = parentEntity.hurtBoxTransform.position + (randomFacingDir ? Vector3.zero.Randomize(1f,1f,1f) : Vector3.zero);
                parentEntity.health.TakeDamage(atkInfo, attackEntity);
                if (sfxName != string.Empty)
                    SoundManager.PlayAudioWithDistance(sfxName, parentEntity.transform.position);
                return false;
            case StopwatchState.Done:
                CleanUp();
                return true;
            default:
                return true;
        }
    }

    public virtual void Init()
    {
        InitDotVars();
    }

    public virtual void InitDotVars()
    {
        if (statData == null)
            return;

        firstHit = true;
        // The level is clamped to 1 through 5 before skill data is read.
        skillLevel = Mathf.Clamp(skillLevel, 1, 5);
        atkInfo = AttackInfo.GetInfoFromData(attackEntity, statData, skillLevel, false, false);
        baseShowDamageEffect = atkInfo.showDamageEffect;
        damageInterval = statData.GetValue<float>("damageInterval", skillLevel);
        // The hit count truncates duration divided by interval, e.g. 3 s at 0.5 s gives 6 hits and
        // 2.5 s at 1 s gives 2.
        hitCount = (int)(statData.GetValue<float>("duration", skillLevel) / damageInterval);
        // An instant DoT starts with a first delay of zero, so its first hit is ready at once.
        // Otherwise the first hit waits one full interval.
        damageStopwatchID = ChaosStopwatch.Begin(applyInstantly ? 0 : damageInterval, useInterval, damageInterval, hitCount, 0);
    }

    public virtual void CleanUp() { }

    public virtual void Refresh(int hits = 0, float time = 0)
    {
        if (useInterval)
        {
            // Interval mode only tops up: the remaining hits are raised to the requested count,
            // never lowered. A requested count of zero means the effect's own hitCount.
            int hitCount = hits == 0 ? this.hitCount : hits;

            if (ChaosStopwatch.GetRemainingIntervals(damageStopwatchID) < hitCount)
            {
                ChaosStopwatch.RefreshIntervals(damageStopwatchID, hitCount);
            }
        }
        else
        {
            // Timed mode restarts the timer with the given time, or with damageInterval when time
            // is zero.
            ChaosStopwatch.Refresh(damageStopwatchID, time == 0 ? damageInterval : time);
        }
    }
}
