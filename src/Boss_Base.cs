/*
 * Shared boss behaviour for setup, target picking and stepping through attack patterns, split
 * across partial class files. InitComponents finds child transforms, builds a holder for spawned
 * objects, adds a difficulty-scaled health bonus, binds a hidden health bar and turns hurt
 * reactions off. Start registers the boss and fixes how many attacks each pattern runs.
 * TransitionToNextState then walks attackIndex through attackPatternList[attackPatternIndex]. On
 * the last slot of pattern 0 it swaps in the ultimate when that is ready, and it falls back to the
 * default state when the pattern ends or no target is in range.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class Boss : Enemy
{
    [HideInInspector]
    public Transform bossObjects;

    [HideInInspector]
    public Transform attackOriginTrans;

    [HideInInspector]
    public List<GameObject> bossTargetList;

    [HideInInspector]
    public EnemyHealthBar healthBar;

    [HideInInspector]
    public OverdriveEffects overdriveEffects;

    [HideInInspector]
    public Vector2 stageCenter;

    [HideInInspector]
    public List<List<BossSkillState>> attackPatternList;
    
    /// <summary>
    /// attackPatternIndex selects the inner list of attackPatternList and attackIndex is the slot
    /// within it. attackIndex sits at -1 before the first TransitionToNextState, and
    /// attackIndexCurrentMax is how many slots one pattern runs.
    /// </summary>
    [HideInInspector]
    public int attackPatternCount, attackPatternIndex, attackIndex, attackIndexCurrentMax;
    /// <summary>
    /// attackIndexMin and attackIndexAbsMax are the clamp bounds for attackIndexCurrentMax in
    /// Start.
    /// </summary>
    [HideInInspector]
    public int attackIndexMin = 3;
    
    [HideInInspector]
    public int attackIndexAbsMax = 5;
    
    protected string bossDisplayName = string.Empty;
    public string BossDisplayName { get { return bossDisplayName; } }
    
    public bool transitionToIntro = true;
    public BossHurtState bossHurtState;
    protected BossReadyState bossReadyState;

    protected bool useUltimate, ultUsed;
    protected BossUltimateState bossUltimateState;
    protected int bossUltimateAttackPatternIndex;
    protected bool powerUpEffectActive;

    float captureMomentTime = 10f;
    int captureMomentStopwatchID = -1;
    /// <summary>
    /// When health falls below this fraction and the ultimate has not been used yet, the ready
    /// state forces the ultimate pattern.
    /// </summary>
    protected float forceUltHealthPercentage = 0.6f;

    protected bool applyHealthModifier = true;

    
    #region Base Functions
    public override void InitComponents()
    {
        base.InitComponents();  

        attackOriginTrans = transform.Find("AttackOrigin");
        CreateBossObjects();

        // Adds a flat health bonus scaled by difficulty, for example 125 extra when
        // DifficultyValue is 0.5.
        if(applyHealthModifier) 
            health.healthStat.AddMod(new NumVarStatMod("BossHP", (250 * DifficultyValue), 10, VarStatModType.Additive, false, true));

        // The bar stays hidden until the intro state fades it in, and its name is read now, so
        // bossDisplayName must be assigned before this runs.
        healthBar = Globals.ChaosInst<EnemyHealthBar>(EnemyHealthBar.Prefab);
        healthBar.Claim(this);
        healthBar.gameObject.SetActive(false);
        healthBar.SetName(bossDisplayName);
  
        // Hurt and knockback stay ignored until the idle state opens a window for them.
        AllowHurtState(false);

        rightArmTrans = transform.Find("RightArm");
        leftArmTrans = transform.Find("LeftArm");
    }

    public Transform leftArmTrans, rightArmTrans;

    /// <summary>
    /// Every spawned effect, fire trail and skill instance is parented under this holder, so the
    /// dead state removes all of them at once by destroying it.
    /// </summary>
    public virtual void CreateBossObjects()
    {
        bossObjects = new GameObject().transform;
        bossObjects.gameObject.name = "SpawnedBossObjects";

        overdriveEffects = Globals.ChaosInst<OverdriveEffects>(OverdriveEffects.Prefab, bossObjects);
        overdriveEffects.SetFollowTransform(transform);
    }

    public override void Start()
    {
        base.Start();
        
        GameController.bosses.Add(gameObject);

        targetGroup = GameController.players;
        onlyTargetPlayers = true;

		chestLootTableID = "TreasureChestBoss";

        // UpdateTargetInfo passes this mask only when line of sight is required.
        lineOfSightLayerMask = 0;
        
        // For example, CurrentDifficulty 1 with min 3 gives 4 attacks per pattern, while 4 gives
        // 7, which is clamped to 5.
        attackIndexCurrentMax = Mathf.Clamp(CurrentDifficulty + attackIndexMin, attackIndexMin, attackIndexAbsMax);
        health.knockbackModifierStat.AddMod(new NumVarStatMod("BossKnockback", .25f, 10, VarStatModType.Override, false, false));
    }

    /// <summary>
    /// Picks a random target in range rather than the nearest one, stores it in closestTargetInfo
    /// and returns it. When nothing is in range it returns null and leaves closestTargetInfo
    /// unchanged.
    /// </summary>
    public override TargetInfo UpdateTargetInfo(float rangeOverride = -1f, bool reqLOS = false)
    {
        bossTargetList = GetAllTargetsInRange(targetGroup, transform.position, rangeOverride > 0 ? rangeOverride : CurrentAlertRadius, onlyTargetPlayers, null, gameObject, reqLOS, reqLOS ? lineOfSightLayerMask : 0);
        
        if(bossTargetList.Count > 0)
        {
            int randIndex = Random.Range(0, bossTargetList.Count);
            return closestTargetInfo = GetTargetInfoFromObject(bossTargetList[randIndex], Vector2.Distance(transform.position, bossTargetList[randIndex].transform.position));
        }

        return null;
    }

    public virtual void TransitionToNextState()
    {
        attackIndex ++;

        // With attackIndexCurrentMax 4, slots 0 to 3 run and the step to 4 returns to the default
        // state. The same happens early if no target is in range.
        if(attackIndex < 0 || attackIndex >= attackIndexCurrentMax || UpdateTargetInfo() == null)
            fsm.ChangeState(fsm.defaultStateName);
        else
        {
            // queueUltimate tells the ultimate state that this entry is the real ultimate. This
            // path requires bossUltimateState to be set whenever pattern 0 reaches its last slot.
            if(attackPatternIndex == 0 && attackIndex == (attackIndexCurrentMax - 1) && bossUltimateState.UltIsReady)
            {
                bossUltimateState.queueUltimate = true;
                fsm.ChangeState(bossUltimateState.name);
            }
            else
                fsm.ChangeState(attackPatternList[attackPatternIndex][attackIndex].name);
        }
    }
    #endregion

    #region Util Functions
    /// <summary>
    /// Toggles the shared bossIgnoreMod on both the hurt-ignore and knockback-ignore stats. Hit
    /// flashing and facing the attacker follow the same flag.
    /// </summary>
    public virtual void AllowHurtState(bool status)
    {
        if(health == null)
            return;

        health.ignoreHurtVarStat.Modify(bossIgnoreMod, !status);
        health.ignoreKnockbackVarStat.Modify(bossIgnoreMod, !status);

        health.flashRedOnHit = status;
        health.faceHurtDirection = status;
    }

    public virtual void AllowKnockback(bool status)
    {
        health.ignoreKnockbackVarStat.Modify(bossIgnoreMod, !status);
    }

    /// <summary>
    /// Hit flashing and hurt facing are set opposite to invulnerability, so an invulnerable boss
    /// shows no hit reaction.
    /// </summary>
    public virtual void SetInvulnerable(bool status)
    {
        if(health == null)
            return;

        health.invulnerable = status;
        health.flashRedOnHit = !status;
        health.faceHurtDirection = !status;
    }
    
    /// <summary>
    /// One mod instance is toggled on both stats so that enabling and disabling them always stay
    /// paired.
    /// </summary>
    protected BoolVarStatMod bossIgnoreMod = new BoolVarStatMod("BossIgnoreMod", true, 0);

    public virtual void OverdriveBurst(int count = 80)
    {
        overdriveEffects.Burst(count, false, true, true);
    }

    /// <summary>
    /// The trail is spawned under bossObjects and follows the boss through spawnTransform.
    /// givenCount sets both the pool size and the wave cap, and givenRate sets the spawn rate.
    /// </summary>
    public FireWall CreateFireTrail(int givenCount, float givenRate)
    {
        FireWall fireTrail = Globals.ChaosInst<FireWall>(FireWall.Prefab, bossObjects, transform.position);
        fireTrail.SetSkillData(skillCategory, "FireBossFireTrail", -1, false, false);
        fireTrail.wavePoolSize = givenCount;
        fireTrail.maxWaveCount = givenCount;
        fireTrail.spawnRate = givenRate;
        fireTrail.destroyDelay = .125f;
        fireTrail.spawnTransform = transform;
        return fireTrail;
    }

    public void PlayFireEffect(Vector2 givenPosition)
    {
        FireExplosion.SpawnExplosion(givenPosition, 1f, 1f, 40, 50);
        PoolManager.GetPoolItem<BurnMark>().Activate(givenPosition, BurnMark.BurnMarkType.Med, 1f);
        CameraController.ShakeCamera(.5f);
    }

    public void TakeScreenshot()
    {
        MomentsManager.ScreenShot(transform.position + Vector3.up, MomentType.Enemy);
    }
    #endregion
}
