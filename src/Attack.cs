/*
 * Resolves hits from a 2D trigger collider against objects that carry Health. OnTriggerEnter2D
 * runs CheckCollision, which filters out allies, the skill's own originator, ignored IDs and
 * recent hits. Recent hits come from a static history that every Attack shares. ExecuteAttack then
 * copies atkInfo for the hit, rolls evasion, applies modifier, override, critical and ultimate
 * scaling, computes knockback and calls Health.TakeDamage. Evaded and damaging hits are both
 * written to the history under attackInfoKey, and later collision checks read it to enforce
 * immunity windows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

[AddComponentMenu("Chaos/Components/Attack")]
public class Attack : ComponentBase
{
    /// <summary>
    /// Loaded from ChaosBundle on first access through the properties below, then cached for all
    /// instances.
    /// </summary>
    private static GameObject circlePrefab;
    private static GameObject boxPrefab;

    public AttackInfo atkInfo; // info about the attack
    public StatData statData; // info about the skill the player used that triggered the attack. Used for scaling.
    public Collider2D collider; // the attack collider
    [HideInInspector]
    public string attackerName; // the attacker name, defaults to its gameObject name
    /// <summary>
    /// Zero means unset, and the AttackerObjID getter then fills it with this GameObject's instance
    /// ID.
    /// </summary>
    private int _attackerObjID; // the attacker instance id, for self skill damage check
    [HideInInspector]
    public List<int> ignoreTargetsList = new List<int>(); // the list of targets this attack should immediately ignore
    /// <summary>
    /// Any value of 0 or more replaces the computed damage in ExecuteAttack; 0 also turns off hit
    /// stun, the damage effect and the damage number.
    /// </summary>
    [HideInInspector]
    public int damageOverride = -1; // a value used to set damage to a certain value regardless of internal calculation
    [HideInInspector]
    public float damageModifier = 1.0f; // a multiplier to the damage
    /// <summary>
    /// Used in GetKnockbackVector only when it is 0 or more, where it replaces the multiplier
    /// passed in; 0 yields no knockback at all.
    /// </summary>
    [HideInInspector]
    public float knockbackMultiplierOverride = -1; // a multiplier to knockback
    public delegate void AttackCollisionEventHandler(Collider2D col);
    public delegate void CritEventHandler(Collider2D col, AttackInfo attackInfo, Entity attackEntity = null, Entity hurtEntity = null);
    public delegate void EntityCollisionEventHandler(Entity entity);
    public AttackCollisionEventHandler attackCollisionEventHandlers; // event handlers for attack collision event
    public EntityCollisionEventHandler entityCollisionEventHandlers; // event handlers for entity object collision event
    public static CritEventHandler globalCritEventHandlers; // event handlers that execute on crit attacks

    /// <summary>
    /// Shared by every Attack instance and created by the first Awake. Each key gets a queue built
    /// with capacity attackHistoryQueueSize, and CheckAttackHistory scans it by index.
    /// </summary>
    public static Dictionary<string, FixedSizeQueue<AttackInfo>> attackHistory; // a static member keeping track of the attack history
    private const int attackHistoryQueueSize = 15;

    /// <summary>
    /// Used when the hit's knockbackOverwrite flag is set; only its direction matters, because
    /// GetKnockbackVector normalizes it.
    /// </summary>
    public Vector2 knockbackOverwriteVector; // the value used to overwrite 
    /// <summary>
    /// Added to the attacker position before the knockback direction is computed.
    /// </summary>
    public Vector2 attackerPosOffet; // custom attacker offset
    [HideInInspector]
    public bool disableKnockbackOverwrite;
    private bool damageModifierApplied = false; // if the damage modifier has been applied already
    /// <summary>
    /// Per-hit copy built in ExecuteAttack, so scaling applied to one hit never alters atkInfo
    /// itself.
    /// </summary>
    private AttackInfo onHitAtkInfo;
    /// <summary>
    /// Also written as the sameAttackImmunityTime of an evaded hit, which blocks the same attacker
    /// on that target for this many seconds.
    /// </summary>
    private const float defaultEvadeImmuneTime = 0.5f;
    /// <summary>
    /// Set by ExecuteAttack and read afterwards by EvadeAttack to announce the evade.
    /// </summary>
    private Health targetHealth;
    
    public static GameObject CirclePrefab
    {
        get
        {
            if (circlePrefab == null)
            {
                circlePrefab = ChaosBundle.Get("Assets/Prefabs/AttackCircle.prefab");
            }
            return circlePrefab;
        }
    }

    public static GameObject BoxPrefab
    {
        get
        {
            if (boxPrefab == null)
            {
                boxPrefab = ChaosBundle.Get("Assets/Prefabs/AttackBox.prefab");
            }
            return boxPrefab;
        }
    }

    /// <summary>
    /// The setter lets another object's ID be assigned, so same-attack immunity is checked against
    /// that ID instead of this GameObject's.
    /// </summary>
    public int AttackerObjID
    {
        get
        {
            if (_attackerObjID == 0)
            {
                _attackerObjID = gameObject.GetInstanceID();
            }
            return _attackerObjID;
        }
        set
        {
            _attackerObjID = value;
        }
    }

    void Awake()
    {
        collider = GetComponent<Collider2D>();
        // Name plus instance ID gives a distinct name per object, preferring the parent; e.g. a
        // parent named Slime with ID 512 gives Slime512.
        attackerName = transform.parent == null ?
            gameObject.name + gameObject.GetInstanceID() :
            transform.parent.gameObject.name + transform.parent.gameObject.GetInstanceID();

        if (attackHistory == null)
        {
            attackHistory = new Dictionary<string, FixedSizeQueue<AttackInfo>>();
        }
        knockbackOverwriteVector = Vector2.zero;
        attackerPosOffet = Vector2.zero;
        disableKnockbackOverwrite = false;
    }

    public void AnnounceCollisionEvent(Collider2D col, Entity ent)
    {
        if (attackCollisionEventHandlers != null)
        {
            attackCollisionEventHandlers(col);
        }

        if (entityCollisionEventHandlers != null)
        {
            entityCollisionEventHandlers(ent);
        }
    }

    /// <summary>
    /// True when the collided object's parent is this component's parentObject, or its name
    /// contains the skill category, so the caster is skipped.
    /// </summary>
    bool IsSkillOriginator(GameObject other)
    {
        return
            other != null
            && other.transform.parent != null
            && (other.transform.parent.gameObject == parentObject
                || other.transform.parent.gameObject.name.Contains(atkInfo.skillCategory));
    }

    // checks if the attack is on an ally while PVP is off
    bool IsAllyCheck(string attackName, string targetName)
    {
        // Only skill categories starting with Player are held back, only from targets whose names
        // start with Ally, and only while pvp is off.
        return !GameController.pvpOn && attackName.StartsWith("Player") && targetName.StartsWith("Ally");
    }

    public void ExecuteAttack(Collider2D col)
    {
        // Health is looked up on the collider's object first, then on its parent; if neither has
        // it, the hit is dropped with no history entry.
        targetHealth = col.gameObject.GetComponent<Health>();
        if (targetHealth == null)
        {
            targetHealth = col.transform.parent.gameObject.GetComponent<Health>();
        }
        if (targetHealth == null)
        {
            return;
        }

        // Stamped with time, target ID and attack position so the history entry can later be
        // matched by target and age.
        onHitAtkInfo = new AttackInfo(atkInfo);
        damageModifierApplied = false;
        onHitAtkInfo.time = Time.time;
        onHitAtkInfo.targetObjID = col.gameObject.GetInstanceID();
        onHitAtkInfo.attackVec = transform.position;

        // pass through attack check
        if (targetHealth.passThroughAttack)
        {
            // Pass-through targets receive the info unscaled, and because of the return no history
            // entry is recorded.
            targetHealth.TakeDamage(onHitAtkInfo, onHitAtkInfo.entity);
            return;
        }
        else
        {
            // Random.value lies in [0,1], so an evade stat of 0.25 evades about a quarter of hits;
            // the evasion roll comes before any damage scaling.
            if (UnityEngine.Random.value < targetHealth.evadeStat.CurrentValue)
            {
                // Attack Evaded
                EvadeAttack(onHitAtkInfo, col);
                return;
            }

            // The modifier is applied once to each hit's copy of the info. A result is never below
            // 1, e.g. 3 * 0.2 floors to 0 and becomes 1.
            if (!damageModifierApplied && onHitAtkInfo.damage > 0)
            {
                damageModifierApplied = true;
                onHitAtkInfo.damage = Mathf.Max(1, Mathf.FloorToInt(onHitAtkInfo.damage * damageModifier));
            }

            // The override replaces the already modified damage, e.g. damage 10, modifier 1.5 and
            // override 5 give 5.
            if (damageOverride > -1)
            {
                onHitAtkInfo.damage = damageOverride;
            }
            if (damageOverride == 0)
            {
                onHitAtkInfo.canHitStun = false;
                onHitAtkInfo.showDamageEffect = false;
                onHitAtkInfo.showDamageNumber = false;
            }

            // Direction runs from this attack's position, plus attackerPosOffet, toward the
            // collider's position.
            onHitAtkInfo.knockbackVector = GetKnockbackVector(col.transform.position, transform.position, onHitAtkInfo.knockbackMultiplier, onHitAtkInfo.knockbackOverwrite, attackerPosOffet);

            // Camera Shake
            if (onHitAtkInfo.shakeCamera)
            {
                // Shake strength is 2% of the damage capped at 2, e.g. 50 damage gives 1.0 while
                // 150 gives 2 instead of 3.
                CameraController.ShakeCamera(
                    Mathf.Min(onHitAtkInfo.damage * 0.02f, 2.0f),
                    false
                );
            }

            // Listeners are notified only for hits that were not evaded, before critical and
            // ultimate scaling and before damage is dealt.
            AnnounceCollisionEvent(col, targetHealth.entityScript);

            // Critical Hit
            if (UnityEngine.Random.value < onHitAtkInfo.critHitChance)
            {
                // Attack Evaded
                if (targetHealth.evadeCrit)
                {
                    // A rolled critical on a target with evadeCrit turns the whole hit into an
                    // evade.
                    EvadeAttack(onHitAtkInfo, col);
                    return;
                }

                if (globalCritEventHandlers != null)
                {
                    globalCritEventHandlers(col, onHitAtkInfo, onHitAtkInfo.entity, targetHealth.entityScript);
                }
                onHitAtkInfo.isCritical = true;
                // Critical scaling follows the modifier, e.g. 15 damage with critDmgModifier 1.5
                // gives 22.5, floored to 22; ultimate scaling below multiplies on top of that.
                onHitAtkInfo.damage = Mathf.FloorToInt(onHitAtkInfo.critDmgModifier * onHitAtkInfo.damage);
            }

            // Ultimate hit
            if (onHitAtkInfo.isUltimate)
            {
                onHitAtkInfo.damage = Mathf.FloorToInt(onHitAtkInfo.odDmgModifier * onHitAtkInfo.damage);
            }

            targetHealth.TakeDamage(onHitAtkInfo, onHitAtkInfo.entity);
        }

        // Reached only by hits that went through TakeDamage on the normal path.
        UpdateAttackHistory(onHitAtkInfo.attackInfoKey, onHitAtkInfo);
    }

    public void OnTriggerEnter2D(Collider2D col)
    {
        if (atkInfo == null)
        {
            return;
        }

        // Uses the collider object's instance ID, matching the targetObjID stamped in
        // ExecuteAttack.
        if (!CheckCollision(col, col.gameObject.GetInstanceID()))
        {
            return;
        }

        ExecuteAttack(col);
    }

    // update the attack history
    public void UpdateAttackHistory(string givenKey, AttackInfo givenAtkInfo)
    {
        if (!attackHistory.ContainsKey(givenKey))
        {
            attackHistory[givenKey] = new FixedSizeQueue<AttackInfo>(attackHistoryQueueSize);
        }

        attackHistory[givenKey].Enqueue(givenAtkInfo);
    }

    float sameTargetTimeVal, sameAttackTimeVal, timeDiff;
    FixedSizeQueue<AttackInfo> atkHistQueue;
    AttackInfo atkHistInfo;
    /// <summary>
    /// Returns false when a recent entry under this attack's key hit the same target. That holds
    /// within sameTargetImmunityTime for any attacker, or within sameAttackImmunityTime for this
    /// AttackerObjID. With no history for the key, or both times 0 or less, the hit is allowed.
    /// </summary>
    public bool CheckAttackHistory(int targetObjID)
    {
        if (!attackHistory.ContainsKey(atkInfo.attackInfoKey))
        {
            return true;
        }
        sameTargetTimeVal = atkInfo.sameTargetImmunityTime;
        sameAttackTimeVal = atkInfo.sameAttackImmunityTime;
        atkHistQueue = attackHistory[atkInfo.attackInfoKey];

        if (sameTargetTimeVal > 0)
        {
            if (sameAttackTimeVal > 0)
            {
                // Scans every slot from the last index down, skipping empty ones; e.g. a
                // same-target time of 0.5 and an entry at 10.0 block a hit at 10.3, since 0.3 <
                // 0.5.
                for (int i = attackHistoryQueueSize - 1; i >= 0; i--)
                {
                    atkHistInfo = atkHistQueue.GetAtIndex(i);
                    if (atkHistInfo == null)
                    {
                        continue;
                    }

                    if (atkHistInfo.targetObjID != targetObjID)
                    {
                        continue;
                    }

                    timeDiff = Time.time - atkHistInfo.time;
                    if (sameTargetTimeVal > timeDiff || (sameAttackTimeVal > timeDiff && atkHistInfo.atkObjID == AttackerObjID))
                    {
                        return false;
                    }
                }
            }
            else
            {
                for (int i = attackHistoryQueueSize - 1; i >= 0; i--)
                {
                    atkHistInfo = atkHistQueue.GetAtIndex(i);
                    if (atkHistInfo == null)
                    {
                        continue;
                    }

                    if (atkHistInfo.targetObjID != targetObjID)
                    {
                        continue;
                    }

                    if (sameTargetTimeVal > Time.time - atkHistInfo.time)
                    {
                        return false;
                    }
                }
            }
        }
        else if (sameAttackTimeVal > 0)
        {
            for (int i = attackHistoryQueueSize - 1; i >= 0; i--)
            {
                atkHistInfo = atkHistQueue.GetAtIndex(i);
                if (atkHistInfo == null)
                {
                    continue;
                }

                if (atkHistInfo.targetObjID != targetObjID)
                {
                    continue;
                }

                if (sameAttackTimeVal > Time.time - atkHistInfo.time && atkHistInfo.atkObjID == AttackerObjID)
                {
                    return false;
                }
            }
        }

        return true;
    }

    AttackInfo generatedAtkInfo;
    Entity generatedEntity;
    /// <summary>
    /// Builds fresh info from stat data scaled to the skill level, and returns null when no stat
    /// data is given.
    /// </summary>
    public AttackInfo GenerateAttackInfo(StatData curStatData, int skillLevel, bool isUltimate = false, bool calculateCritical = false)
    {
        if (curStatData == null)
        {
            return null;
        }

        // Player categories pick the player script by a trailing 0 or 1; every other category uses
        // this component's own entity.
        if (curStatData.category.Contains("Player"))
        {
            if (curStatData.category.EndsWith("0"))
            {
                generatedEntity = GameController.playerScripts[0];
            }
            else if (curStatData.category.EndsWith("1"))
            {
                generatedEntity = GameController.playerScripts[1];
            }
        }
        else
        {
            generatedEntity = entityScript;
        }

        // Grab skillInfo from stat data and fill in the attack info with the data with appropriate level scaling
        generatedAtkInfo = AttackInfo.GetInfoFromData(generatedEntity, curStatData, skillLevel, isUltimate, calculateCritical);
        // The info's knockback overwrite flag survives only while disableKnockbackOverwrite is
        // false.
        generatedAtkInfo.knockbackOverwrite = (!disableKnockbackOverwrite) && generatedAtkInfo.knockbackOverwrite;
        generatedAtkInfo.attacker = attackerName;
        generatedAtkInfo.atkObjID = AttackerObjID;

        // The owning GameObject is the entity's if there is one, otherwise the parent's, otherwise
        // this object.
        if (entityScript != null)
        {
            generatedAtkInfo.gameObject = entityScript.gameObject;
        }
        else if (transform.parent != null)
        {
            generatedAtkInfo.gameObject = transform.parent.gameObject;
        }
        else
        {
            generatedAtkInfo.gameObject = gameObject;
        }

        return generatedAtkInfo;
    }

    /// <summary>
    /// Shows evade text over the target, records the hit with a 0.5 s same-attack immunity,
    /// notifies the target's Health and plays the evade sound.
    /// </summary>
    public void EvadeAttack(AttackInfo givenInfo, Collider2D givenCol)
    {
        OverheadNumberPool.DisplayOverheadNumber(
            TextManager.GetUIText("combat-evade"),
            givenCol.transform.position,
            Globals.evadeColor,
            OverheadNumber.defaultBorderColor,
            givenCol.transform.position,
            givenCol.transform,
            defaultEvadeImmuneTime
        );

        // update with immunity time
        givenInfo.sameAttackImmunityTime = defaultEvadeImmuneTime;
        UpdateAttackHistory(givenInfo.attackInfoKey, givenInfo);

        if (targetHealth != null)
        {
            targetHealth.AnnounceEvadeEvent();
        }

        SoundManager.PlayAudioWithDistance("ImpactEvade", transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
    }

    Vector2 calcKnockbackVector;
    // calculate the knockback vector using knockback overwrite or source GameObject position
    public Vector2 GetKnockbackVector(Vector2 targetPos, Vector2 attackerPos, float knockbackMultiplier, bool knockbackOverwrite, Vector2 attackerPosOffet = default(Vector2))
    {
        // The result has length knockbackMultiplier, e.g. target (3,4), attacker (0,0), no offset
        // and multiplier 2 give (1.2,1.6).
        if (knockbackMultiplierOverride >= 0)
        {
            knockbackMultiplier = knockbackMultiplierOverride;
        }

        // if knockback multiplier is 0, then just return a zero-vector, do not calculate further
        if (knockbackMultiplier == 0)
        {
            return Vector2.zero;
        }

        // if knockback overwrite is set on, we use the direction that Attack holds.
        if (knockbackOverwrite)
        {
            return knockbackOverwriteVector.normalized * knockbackMultiplier;
        }
        else
        {
            calcKnockbackVector = (targetPos - (attackerPos + attackerPosOffet));
            return calcKnockbackVector.normalized * knockbackMultiplier;
        }
    }

    string checkColObjNameStr;
    /// <summary>
    /// Rejects a null collider or info, allies, the originator and ignored IDs before the history
    /// check. The target's name must also appear in atkInfo.targetNames, and the component must be
    /// active and enabled.
    /// </summary>
    public bool CheckCollision(Collider2D col, int targetObjID)
    {
        if (atkInfo == null || col == null)
        {
            return false;
        }

        checkColObjNameStr = col.gameObject.name;

        if (IsAllyCheck(atkInfo.skillCategory, checkColObjNameStr))
        {
            return false;
        }

        if (IsSkillOriginator(col.gameObject))
        {
            return false;
        }

        if (ignoreTargetsList.Contains(targetObjID))
        {
            return false;
        }

        return isActiveAndEnabled && CheckAttackHistory(targetObjID) && atkInfo.targetNames.Contains(checkColObjNameStr);
    }

    /// <summary>
    /// Replaces statData and atkInfo with info freshly generated for the given category, ID and
    /// level, and returns it.
    /// </summary>
    public AttackInfo SetAttackInfo(string newSkillCat, string newSkillID, int newSkillLevel = 1, bool newIsUltimate = false)
    {
        statData = StatManager.GetSkillData(newSkillCat, newSkillID);
        atkInfo = GenerateAttackInfo(statData, newSkillLevel, newIsUltimate);
        return atkInfo;
    }

    public void SetAttackInfo(AttackInfo newAtkInfo, int givenLevel = -1)
    {
        // Copying keeps later changes to this component's info from reaching the caller's object.
        atkInfo = new AttackInfo(newAtkInfo);
        if (givenLevel > -1)
        {
            // Regenerating by level rebuilds atkInfo from stat data using only its category, ID
            // and ultimate flag, so every other copied value is replaced.
            ChangeAttackInfoLevel(givenLevel);
        }
    }

    public AttackInfo ChangeAttackInfoLevel(int level)
    {
        if (atkInfo == null)
        {
            return null;
        }

        return SetAttackInfo(atkInfo.skillCategory, atkInfo.skillID, level, atkInfo.isUltimate);
    }

    void OnDestroy()
    {
        if (atkInfo != null)
        {
            // Removes this attack's ID from the static dictionary kept by Health.
            Health.atkObjIDDict.Remove(atkInfo.atkObjID);
        }
    }

    public void EnableForOneFrame(bool destroyOnDisable = false, bool enableComponent = false)
    {
        StartCoroutine(HandleEnableForOneFrame(destroyOnDisable, enableComponent));
    }

    /// <summary>
    /// Enables the collider and waits one fixed step, plus a second one if resumed while
    /// Time.inFixedTimeStep is true. It then disables the collider and, if asked, destroys the
    /// object.
    /// </summary>
    IEnumerator HandleEnableForOneFrame(bool destroyOnDisable = false, bool enableComponent = false)
    {
        if (enableComponent)
        {
            enabled = true;
        }
        collider.enabled = true;
        yield return new WaitForFixedUpdate();
        if (Time.inFixedTimeStep)
        {
            yield return new WaitForFixedUpdate();
        }
        collider.enabled = false;
        if (destroyOnDisable)
        {
            UnityEngine.Object.Destroy(gameObject);
        }
    }
}
