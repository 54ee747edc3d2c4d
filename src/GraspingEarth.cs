/*
 * Pins a target entity to this object and damages it on a timer. The spawner sets targetEntity and
 * isEmpowered before Start. Start registers the grab in a static dictionary keyed by the target's
 * instance ID, so a newer grab on the same target resets the older one. It then builds four attack
 * levels and either plays Grab with the root hit or, for a target that can't be grabbed, readies a
 * slowing final hit. ApplyFirstHit starts the repeating damage stopwatch that Update polls.
 * LateUpdate pins the target, hits on the target are forwarded to this object's own Health, and
 * Reset ends the grab.
 */
using Chaos;
using UnityEngine;
using System.Collections.Generic;

public class GraspingEarth : MonoBehaviour
{
    private static GameObject prefab;
	public static GameObject Prefab
	{
		get
		{
			if (prefab == null)
			{
				prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/GraspingEarth.prefab");
			}
			return prefab;
		}
	}
    
    SpriteRenderer spriteBG;
    
    static Dictionary<int, GraspingEarth> entityHitDict = new Dictionary<int, GraspingEarth>();
    int entityInstID;
    Animator anim;
    Health health;
    float dmgInteral = .5f;
    int intervalCount = 5;

    bool firstHit = true;
    [HideInInspector]
    public Attack attack;

    [HideInInspector]
    public Entity targetEntity;
    Health targetHealth;
    AttackInfo rootAtkInfo;
    AttackInfo baseAtkInfo;
    AttackInfo firstAtkInfo;
    AttackInfo finalAtkInfo;
    Transform targetTrans;
    bool durationComplete;
    int dmgStopwatchID;
    bool finalHitApplied;
    
    string skillModID;
    public bool isEmpowered;
    
    FloorCrackEffect floorCrack;
    
    /// <summary>
    /// Filled on first read of SpawnOffset. The grab spawns at the target's position plus this
    /// offset, and LateUpdate places the target at the grab's position minus it, so a grab at y
    /// 1.75 holds the target at y 2.0.
    /// </summary>
    static Vector3 _spawnOffset;
    public static Vector3 SpawnOffset
    {
        get
        {
            if (_spawnOffset == Vector3.zero)
            {
                _spawnOffset = new Vector3(0, -.25f, 0);
            }

            return _spawnOffset;
        }
    }
    
    void Awake()
    {
        anim = GetComponent<Animator>();
        attack = GetComponent<Attack>();
        health = GetComponent<Health>();
    }

    void Start()
    {
        if (isEmpowered)
        {
            // Empowered grabs hit more often and twice as many times: 0.5 s and 5 become 0.375 s
            // and 10. The increment below then makes the count 6 or 11.
            dmgInteral *= 0.75f;
            intervalCount *= 2;
        }
        
        intervalCount++;
 
        spriteBG = transform.Find("SpriteBG").GetComponent<SpriteRenderer>();
        
        health.entitySprites.Add(spriteBG);

        if (targetEntity == null || targetEntity.health == null)
        {
            // Without a valid target there is nothing to hold, so the grab breaks straight away.
            Reset();
            return;
        }
        
        //assign self to target dictionary
        entityInstID = targetEntity.GetInstanceID();
        // An older live grab on the same target is reset before this one takes its dictionary
        // slot.
        if (entityHitDict.ContainsKey(entityInstID) && entityHitDict[entityInstID] != null)
        {
            entityHitDict[entityInstID].Reset();
        }
        entityHitDict[entityInstID] = this;

        targetTrans = targetEntity.transform;
        targetHealth = targetEntity.health;

        // Appending this object's instance ID keeps the movement mods of two grabs from the same
        // skill apart.
        skillModID = attack.atkInfo.skillID + gameObject.GetInstanceID();

        // The four levels serve as the root hit in Start, the per-interval hit, the hit in
        // ApplyFirstHit and the final hit.
        rootAtkInfo = attack.ChangeAttackInfoLevel(1);
        baseAtkInfo = attack.ChangeAttackInfoLevel(2);
        firstAtkInfo = attack.ChangeAttackInfoLevel(3);
        finalAtkInfo = attack.ChangeAttackInfoLevel(4);

        if (!CheckTargetState())
        {
            // A target that can't be grabbed fails CheckTargetState again in the next Update,
            // which calls Reset. It therefore takes only this final hit, now with a slow chance of
            // 1.
            finalAtkInfo.slowChance = 1f;
            dmgStopwatchID = ChaosStopwatch.Begin(0, true, dmgInteral, 1);
        }
        else
        {
            anim.Play("Grab");
            ApplyAtkInfo(rootAtkInfo);
        }

        PlaySpawnEffects();
        
        targetHealth.takeDamageEventHandlers += TargetTookDamage;
    }

    void PlaySpawnEffects()
    {
        floorCrack = PoolManager.GetPoolItem<FloorCrackEffect>();
        floorCrack.Crack(transform.position - SpawnOffset, 0, 5f, 0.5f, FloorCrackEffectType.Default);
        
        PoolManager.GetPoolItem<RockMedDebrisEmitter>().EmitSingle(10, transform.position);
        PoolManager.GetPoolItem<DustEmitter>().EmitCircle(50, 1f, 6, -1, transform.position);
    }

    void ApplyAtkInfo(AttackInfo givenAtkInfo)
    {
        // Movement mods tagged with skillModID are switched off just for the TakeDamage call and
        // back on after it, so they stay applied between hits.
        targetEntity.ignorePrevHitStunDuration = true;
        RootDotEffect.ToggleMovementMods(targetEntity, false, true, true, skillModID);
        targetHealth.TakeDamage(givenAtkInfo);
        RootDotEffect.ToggleMovementMods(targetEntity, true, true, true, skillModID);
    }

    void Update()
    {
        if (durationComplete)
        {
            return;
        }

        if (CheckTargetState())
        {
            //update from first hit interaction
            if (firstHit)
            {
                return;
            }

            switch (ChaosStopwatch.CheckInterval(dmgStopwatchID))
            {
                case StopwatchState.Ready:
                    // Ready intervals that are still active deal the base hit; the Ready interval
                    // where IntervalIsActive is false deals the final hit.
                    if (ChaosStopwatch.IntervalIsActive(dmgStopwatchID))
                    {
                        anim.Play("Attack");
                        ApplyAtkInfo(baseAtkInfo);
                    }
                    else //final Hit
                    {
                        // Marking it here keeps Reset from applying the final hit a second time.
                        finalHitApplied = true;
                        ApplyAtkInfo(finalAtkInfo);                        
                    }
                    break;
                case StopwatchState.Done:
                    Reset();
                    break;
            }
            
            //destroy on target entity death
            if (health.CurrentHealthValue <= 0)
            {
                Reset();
            }
        }
        else
        {
            Reset();
        }
    }

    void LateUpdate()
    {
        if (targetTrans != null)
        {
            // LateUpdate runs after every Update, so the target is snapped back under the grab
            // each frame.
            targetTrans.position = transform.position - SpawnOffset;
        }
    }

    void TargetTookDamage(AttackInfo givenAtkInfo, Entity givenEntity = null)
    {
        // Hooked to the target's takeDamageEventHandlers in Start. Each hit on the held target
        // cancels its movement and is repeated on this object's own Health.
        if (targetEntity != null && targetEntity.movement != null)
        {
            targetEntity.movement.EndMovement();
        }
        
        health.TakeDamage(givenAtkInfo);
        
        PoolManager.GetPoolItem<RockBurstDirectionalEffect>("RockBurstDirectionalEffect").EmitSingle(RockDebrisType.Default, 3, transform.position + Vector3.up, null, null, 0f, -2f);
        
        if (givenAtkInfo.shakeCamera)
        {
            // Shake grows by 0.02 per damage point and caps at 2: 50 damage gives 1, and 150 gives
            // 2.
            CameraController.ShakeCamera(Mathf.Min(givenAtkInfo.damage * 0.02f, 2f));
        }
    }

    bool CheckTargetState()
    {
        return targetEntity != null && targetHealth.CurrentHealthValue > 0 && !targetHealth.ignoreGrab;
    }

    void Reset()
    {
        firstHit = true;
        durationComplete = true;
        RootDotEffect.ToggleMovementMods(targetEntity, false, true, true, skillModID);
        targetTrans = null;
        
        //remove from dictionary
        entityHitDict.Remove(entityInstID);
        
        // The final hit lands once, whichever of the last interval or this Reset gets there first.
        if (targetEntity != null && !finalHitApplied)
        {
            finalHitApplied = true;
            targetEntity.ignorePrevHitStunDuration = true;
            targetHealth.TakeDamage(finalAtkInfo);
            targetEntity = null;
        }
        
        anim.Play("Break");
        SoundManager.PlayAudioWithDistance("GroundSlam", transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
        Destroy(gameObject, 1);
    }

    void OnDestroy()
    {
        //remove from dictionary
        if (targetEntity != null && 
            entityHitDict.ContainsKey(entityInstID) && entityHitDict[entityInstID] == this)
        {
            // The entry is removed only while it still points to this instance, so a newer grab's
            // registration survives.
            entityHitDict.Remove(entityInstID);
        }

        if (targetHealth != null)
        {
            // Unsubscribing stops a destroyed grab from receiving the target's later hits.
            targetHealth.takeDamageEventHandlers -= TargetTookDamage;
        }
    }

    public void ApplyFirstHit()
    {
        ApplyAtkInfo(firstAtkInfo);
        
        if (GameController.pvpOn && targetEntity is Player)
        {
            // Against a Player with PvP on, the interval count becomes 2, whatever the empowered
            // value was.
            intervalCount = 2;
        }
        
        dmgStopwatchID = ChaosStopwatch.Begin(dmgInteral, true, dmgInteral, intervalCount);
        firstHit = false;
    }

    public void EmitDebris()
    {
        if (floorCrack != null)
        {
            floorCrack.Fade(1);
        }
        
        PoolManager.GetPoolItem<RockMedDebrisEmitter>().EmitSingle(6, transform.position + Vector3.up * 2f);
        PoolManager.GetPoolItem<RockMedDebrisEmitter>().EmitSingle(3, transform.position + Vector3.up * 2f, RockMedDebrisEmitter.SmallCircleExplosionOverride);
    }
}
