/*
 * Shared enemy behaviour that enemy subclasses build on: spawning from named prefabs, palette
 * choice by element and difficulty, target and group bookkeeping, alerting neighbours, movement by
 * line of sight or pathfinding, and choice of the next FSM state. Awake creates the per-enemy
 * skill dictionary and cooldown manager before the virtual InitFSM builds states. Start then joins
 * the enemy to a GameController list, links it with nearby enemies and raises the spawn event.
 * States call back into HandleExitTransitions, MoveToTargetOrFollowPath and HandleExtraSkills,
 * which read and write closestTargetInfo and alerted. The prefab table, surround-point pool,
 * global health mods and per-type skill blocks are static and shared by all enemies.
 */
using System;
using System.Collections.Generic;
using Chaos.AnimatorExtensions;
using UnityEngine;
using System.Linq;
[AddComponentMenu("Chaos/Enemies/Enemy")]
public partial class Enemy : Entity {
	public delegate void AddEnemyEventHandler(GameObject newEnemyObj);
	public delegate void EnemySpawnEventHandler(Enemy newEnemy);
	/// <summary>
	/// addEnemyEventHandlers run from AddEnemy after the object joins GameController.enemies;
	/// enemySpawnEventHandlers run at the end of Start and receive the component.
	/// </summary>
	public static AddEnemyEventHandler addEnemyEventHandlers;
	public static EnemySpawnEventHandler enemySpawnEventHandlers;
	/// <summary>
	/// Palette row chosen per element by SetPaletteIndex; rows above the element rows are reached
	/// only by neutral enemies at higher difficulty.
	/// </summary>
	public Dictionary<ElementType,int> elementToPalette = new Dictionary<ElementType, int>()
	{
        { ElementType.Neutral, 0 },
        { ElementType.Water, 1 },
        { ElementType.Fire, 2 },
        { ElementType.Earth, 3 }
    };
	/// <summary>
	/// -1 marks the count as not yet read; the first EnemyElementCount access caches the
	/// dictionary's size (4 with the default entries), so entries added later do not change it.
	/// </summary>
	private int _enemyElementCount = -1;
	public int EnemyElementCount
	{
		get
		{
			if (_enemyElementCount == -1)
		    {
		    	_enemyElementCount = elementToPalette.Values.Count;
		    }
			return _enemyElementCount;
		}
	}
	/// <summary>
	/// Last palette row written by SetPaletteIndex; left untouched when that method returns early.
	/// </summary>
	protected int paletteIndex;
    /// <summary>
    /// Keyed by spawn name; each EName member's name appears here as a key, which is what lets the
    /// enum overload of Spawn forward ToString().
    /// </summary>
    public static Dictionary<string, string> enemyPrefabPaths = new Dictionary<string, string>
	{
		{ "Blob", "Assets/Prefabs/Enemies/Blob.prefab" },
		{ "BlobMini", "Assets/Prefabs/Enemies/BlobMini.prefab" },
		{ "Ghoul", "Assets/Prefabs/Enemies/Ghoul.prefab" },
		{ "Coffin", "Assets/Prefabs/Enemies/Coffin.prefab" },
		{ "MovingStatue", "Assets/Prefabs/Enemies/MovingStatue.prefab" },
		{ "EnemyTurret", "Assets/Prefabs/Enemies/EnemyTurret.prefab" },
		{ "PoisonPlant", "Assets/Prefabs/Enemies/PoisonPlant.prefab" },
		{ "LaserOrb", "Assets/Prefabs/Enemies/LaserOrb.prefab" },
		{ "Cyclops", "Assets/Prefabs/Enemies/Cyclops.prefab" },
		{ "Spider", "Assets/Prefabs/Enemies/Spider.prefab" },
		{ "SpikeSpider", "Assets/Prefabs/Enemies/SpikeSpider.prefab" },
		{ "Archer", "Assets/Prefabs/Enemies/Archer.prefab" },
		{ "Knight", "Assets/Prefabs/Enemies/Knight.prefab" },
		{ "SkeletonMage", "Assets/Prefabs/Enemies/SkeletonMage.prefab" },
		{ "Rogue", "Assets/Prefabs/Enemies/Rogue.prefab" },
		{ "Lancer", "Assets/Prefabs/Enemies/Lancer.prefab" },
		{ "Summoner", "Assets/Prefabs/Enemies/Summoner.prefab" },
		{ "OrbChargeFamiliar", "Assets/Prefabs/Enemies/OrbChargeFamiliar.prefab" },
		{ "OrbRevolveFamiliar", "Assets/Prefabs/Enemies/OrbRevolveFamiliar.prefab" },
		{ "OrbShootFamiliar", "Assets/Prefabs/Enemies/OrbShootFamiliar.prefab" },
		{ "FrostArcher", "Assets/Prefabs/Enemies/FrostArcher.prefab" },
		{ "FrostKnight", "Assets/Prefabs/Enemies/FrostKnight.prefab" },
		{ "FrostMage", "Assets/Prefabs/Enemies/FrostMage.prefab" },
		{ "FrostRogue", "Assets/Prefabs/Enemies/FrostRogue.prefab" },
		{ "EarthArcher", "Assets/Prefabs/Enemies/EarthArcher.prefab" },
		{ "EarthKnight", "Assets/Prefabs/Enemies/EarthKnight.prefab" },
		{ "EarthMage", "Assets/Prefabs/Enemies/EarthMage.prefab" },
		{ "EarthRogue", "Assets/Prefabs/Enemies/EarthRogue.prefab" },
		{ "FlameArcher", "Assets/Prefabs/Enemies/FlameArcher.prefab" },
		{ "FlameKnight", "Assets/Prefabs/Enemies/FlameKnight.prefab" },
		{ "FlameMage", "Assets/Prefabs/Enemies/FlameMage.prefab" },
		{ "FlameRogue", "Assets/Prefabs/Enemies/FlameRogue.prefab" },
		{ "SuperKnight", "Assets/Prefabs/Enemies/SuperKnight.prefab" },
		{ "SuperMage", "Assets/Prefabs/Enemies/SuperMage.prefab" },
		{ "SuperRogue", "Assets/Prefabs/Enemies/SuperRogue.prefab" },
		{ "SuperArcher", "Assets/Prefabs/Enemies/SuperArcher.prefab" },
		{ "SuperLancer", "Assets/Prefabs/Enemies/SuperLancer.prefab" },
		{ "SuperSummoner", "Assets/Prefabs/Enemies/SuperSummoner.prefab" },
		{ "SuperBlob", "Assets/Prefabs/Enemies/SuperBlob.prefab" },
		{ "SuperMovingStatue", "Assets/Prefabs/Enemies/SuperMovingStatue.prefab" },
		{ "Contestant", "Assets/Prefabs/Enemies/Contestant.prefab" },
		{ "Dove", "Assets/Prefabs/Enemies/Dove.prefab" },
		{ "Rat", "Assets/Prefabs/Enemies/Rat.prefab" },
		{ "Eagle", "Assets/Prefabs/Enemies/Eagle.prefab" }
    };
    public static Dictionary<string, GameObject> _enemyPrefabObjects;
    public static Dictionary<string, GameObject> EnemyPrefabObjects
	{
		get
		{
		    // Filled on first access: each path is fetched once through ChaosBundle.Get and kept
		    // for later spawns. A name missing from enemyPrefabPaths makes the indexer in Spawn
		    // throw KeyNotFoundException.
		    if (_enemyPrefabObjects == null)
		    {
		    	_enemyPrefabObjects = new Dictionary<string, GameObject>();
			    foreach (KeyValuePair<string, string> pair in enemyPrefabPaths)
			    {
			    	_enemyPrefabObjects[pair.Key] = ChaosBundle.Get<GameObject>(pair.Value);
			    }
		    }
			return _enemyPrefabObjects;
		}
	}
    /// <summary>
    /// Keyed by the exact runtime type, because CanUseSkills looks up enemyType, which Awake takes
    /// from GetType(); a block stored for a base class does not reach its subclasses.
    /// </summary>
    protected static Dictionary<Type, BoolVarStat> preventSkillDict = new Dictionary<Type, BoolVarStat>();
	/// <summary>
	/// Creates the per-type stat on first call, starting false, then passes the mod and status to
	/// its Modify; CanUseSkills reads that stat's CurrentValue.
	/// </summary>
	public static void PreventSkills(Type givenType, BoolVarStatMod givenMod, bool givenStatus)
	{
		if (!preventSkillDict.ContainsKey(givenType))
		{
			preventSkillDict[givenType] = new BoolVarStat(false);
		}
		preventSkillDict[givenType].Modify(givenMod, givenStatus);
	}
	public enum EName
	{
	    Blob, BlobMini, Ghoul, Coffin, MovingStatue, EnemyTurret, PoisonPlant, Summoner, OrbChargeFamiliar, OrbRevolveFamiliar, 
		OrbShootFamiliar, Archer, Knight, SkeletonMage, Rogue, Lancer, FrostArcher, FrostKnight, FrostMage, FrostRogue,
		EarthArcher, EarthKnight, EarthMage, EarthRogue, FlameArcher, FlameKnight, FlameMage, FlameRogue, 
		Cyclops, LaserOrb, Spider, SpikeSpider, Dove, Rat, Eagle, 
		SuperKnight, SuperMage, SuperRogue, SuperArcher, SuperLancer, SuperSummoner, SuperBlob, SuperMovingStatue,
		Contestant
	}
    private static NumVarStatMod globalHealthAddMod;
    public static NumVarStatMod GlobalHealthAddMod
    {
    	get
    	{
    		// Created once and shared: Start adds this same instance, and the multiplicative one
    		// below, to the healthStat of each enemy it runs for, so one mod object is attached to
    		// many enemies.
    		return globalHealthAddMod ?? (globalHealthAddMod = new NumVarStatMod("EnemyGlobalHealthAddMod", 0, 0, VarStatModType.Additive, false, true));
    	}
    }
    private static NumVarStatMod globalHealthMultiMod;
    public static NumVarStatMod GlobalHealthMultiMod
    {
    	get
    	{
    		return globalHealthMultiMod ?? (globalHealthMultiMod = new NumVarStatMod("EnemyGlobalHealthMultiMod", 0, 0, VarStatModType.LateMultiplicative, false, true));
    	}
    }
    public bool CanUseSkills
    {
    	get
    	{
    		// Skills are allowed when no block exists for this type or the block's current value
    		// is false.
    		return !preventSkillDict.ContainsKey(enemyType) || !preventSkillDict[enemyType].CurrentValue;
    	}
    }
    /// <summary>
    /// HandleExtraSkills refills priorityEnemySkillsList from availableEnemySkillsDict on each call
    /// and stores its pick in currentPrioritySkill; SkillState constructors register themselves in
    /// the dictionary under their skillID.
    /// </summary>
    private SkillState currentPrioritySkill;
    public Dictionary<string, SkillState> availableEnemySkillsDict = new Dictionary<string, SkillState>();
	List<SkillState> priorityEnemySkillsList = new List<SkillState>();
	/// <summary>
	/// Set by SkillState.OnEnter and cleared by its OnExit or by RushState's coroutine; while true,
	/// HandleExtraSkills starts nothing.
	/// </summary>
	[HideInInspector] public bool enemySkillUseInProgress;
	public CooldownManager cooldownManager;
	public static Color defaultCastColor = new Color(0f, 1f, 1f, 0.9f);
	public static Color armorCastColor = new Color(1f, 0.92f, 0.016f, 0.75f);
	public static Color armorCastColor2 = new Color32(255, 242, 92, 58);
	/// <summary>
	/// Lists this enemy hunts and belongs to; Start defaults them to GameController.allies and
	/// GameController.enemies unless SetAffiliation has already set them.
	/// </summary>
	public List<GameObject> targetGroup {get; set;}
	public List<GameObject> currentGroup {get; set;}
	/// <summary>
	/// 2 means the animations have only left and right variants; GoBack, Chase and Surround then
	/// play "RunRight" instead of appending the facing direction.
	/// </summary>
	public int animFacingDirections = 2;
	/// <summary>
	/// Set in Awake from GetType(), so it names the concrete subclass; enemyTypeString keys defeat
	/// stats and LootManager drops.
	/// </summary>
	public Type enemyType;
	public string enemyTypeString;
	public bool onlyTargetPlayers;
	public bool canMove = true;
	public bool surroundTarget;
	public bool canAlertOthers = true;
	public bool destroyOnDeath = true;
	public bool countDeathInStats = true;
	public bool dropLoot = true;
	public bool dropLootChest;
	public string chestLootTableID = string.Empty;
	/// <summary>
	/// CurrentAlertRadius uses alertRadius until alerted and maxAlertDistance afterwards;
	/// alertNearbyEnemiesRadius only decides which enemies InitNearbyEnemyList links.
	/// </summary>
	public float alertRadius = 10f;
	public float alertNearbyEnemiesRadius = 8f;
	public float maxAlertDistance = 30f;
	public bool alerted;
	/// <summary>
	/// Copied from Spawn; IdleState.OnEnter forces alerted back on while this is set.
	/// </summary>
	public bool spawnAlerted;
	/// <summary>
	/// The node map object Pathfinder exposes, taken in Awake and passed to path and reachability
	/// queries.
	/// </summary>
	protected Dictionary<Vector2, Node> traversableNodeMap;
	protected float minNodeDist = 0.25f;
	/// <summary>
	/// Filled both ways by InitNearbyEnemyList at Start and one way by SummonState for its minions;
	/// AlertNearbyEnemies walks it.
	/// </summary>
	protected List<Enemy> nearbyEnemyList = new List<Enemy>();
	[HideInInspector] public List<Enemy> parentFactoryList;
	public int CurrentDifficulty
	{
		get
		{
			return GameController.CurrentDifficulty;
		}
	}
	public virtual float DifficultyValue
	{
		get
		{
			// Turns the difficulty tier into a 0–1 blend: tier 0 gives 0, tier 1 gives 0.5, tier 2
			// or more gives 1. Skills lerp timing and strength with it.
			return Mathf.Clamp01(CurrentDifficulty * 0.5f);
		}
	}
	public virtual bool IsLegendary
	{
		get
		{
			// Tier 5 and above counts as legendary; SkillState copies this on each entry.
			return CurrentDifficulty >= 5;
		}
	}
	public bool CanMove
	{
		get
		{
			// Needs both the inspector flag and the inherited MovementEnabled.
			return canMove && MovementEnabled;
		}
	}
	public float CurrentAlertRadius
	{
		get
		{
			// Alerted enemies search out to maxAlertDistance (30 by default) instead of
			// alertRadius (10).
			return alerted ? maxAlertDistance : alertRadius;
		}
	}
	/// <summary>
	/// ChaseState uses escapeRadius as its give-up range when it starts unalerted; SurroundState
	/// searches within it.
	/// </summary>
	public float escapeRadius = 10f;
	public float attackRadius = 2f;
	/// <summary>
	/// Category set in Awake and by SetAffiliation(true); the free-for-all side uses "EnemyOnly"
	/// instead.
	/// </summary>
	public static string globalEnemySkillCategory = "EnemyScaled";
	public string attackSkillID = string.Empty;
	public float surroundRadius = 2f;
	public Vector2 currentSurroundPoint;
	/// <summary>
	/// Pool of directions around a target shared by all enemies: GetSurroundPoint removes the one
	/// an enemy claims and ReleaseSurroundPoint returns it, so two enemies do not hold the same
	/// slot at once. Vector2.zero in currentSurroundPoint means no slot is held.
	/// </summary>
	public static List<Vector2> surroundPoints;
	/// <summary>
	/// requestPathTime is this enemy's re-path interval, timed by requestPathStopwatchID;
	/// followingPath records that a found path is being walked between requests.
	/// </summary>
	protected float requestPathTime;
	protected int requestPathStopwatchID = -1;
	protected bool followingPath;
	public TargetInfo closestTargetInfo;
	protected bool hasLOS;
	/// <summary>
	/// attackAnimAudioPlayTime is the animation time at which AttackState plays attackAudioID; the
	/// hurt and dead ID arrays are filled by InitAudio.
	/// </summary>
	protected float attackAnimAudioPlayTime;
	protected string attackAudioID = string.Empty;
	protected string[] hurtAudioIDs;
	protected string[] deadAudioIDs;
	/// <summary>
	/// Pitch range for random variation of attack, hurt and death sounds.
	/// </summary>
	protected float minPitch = 0.95f;
	protected float maxPitch = 1.05f;
	[HideInInspector] public GameObject powerupEffectPrefab;
	[HideInInspector] public bool useExitTransitions = true;
	[HideInInspector] public Transform leftHandTrans;
	[HideInInspector] public Transform rightHandTrans;
	/// <summary>
	/// Floor-contact layer captured in Awake so ToggleFloorContact(true) can restore it.
	/// </summary>
	private int originalFloorContactLayermask;
	public GameObject parentSummoner;
	public bool summoned;
	public Coroutine armorFlashInCoroutine;
    public override void Awake()
    {
    	skillCategory = globalEnemySkillCategory;
        base.Awake();
        multiAnimHurt = false;
        // The eight directions, 45° apart with diagonals about 0.71 per component, are built by
        // the first enemy to wake and shared through the static list afterwards.
        if (surroundPoints == null)
        {
        	surroundPoints = new List<Vector2>
	        {
	            new Vector2(0f, 1f),
	            new Vector2(0.71f, 0.71f),
	            new Vector2(1f, 0f),
	            new Vector2(0.71f, -0.71f),
	            new Vector2(0f, -1f),
	            new Vector2(-0.71f, -0.71f),
	            new Vector2(-1f, 0f),
	            new Vector2(-0.71f, 0.71f)
	        };
        }
        // Skill containers and the cooldown manager are created before InitFSM at the end of
        // Awake, because SkillState constructors register into availableEnemySkillsDict and
        // cooldownManager.
        availableEnemySkillsDict = new Dictionary<string, SkillState>();
        priorityEnemySkillsList = new List<SkillState>();
        enemySkillUseInProgress = false;
        cooldownManager = new CooldownManager();
        traversableNodeMap = Pathfinder.nodeMap;
        // Each enemy draws its own re-path interval between 0.75 and 1.25 seconds, so enemies
        // created together do not re-path in lockstep.
        requestPathTime = UnityEngine.Random.Range(0.75f, 1.25f);
        enemyType = this.GetType();
        enemyTypeString = enemyType.Name;
        powerupEffectPrefab = ChaosBundle.Get("Assets/Prefabs/Effects/PowerupEffect.prefab");
        // Optional child sprite; palette and outline calls skip a null renderer.
        var enemyTrans = transform.Find("EnemySprite");
        if (enemyTrans != null)
        {
        	spriteRenderer = enemyTrans.GetComponent<SpriteRenderer>();
        }
        leftHandTrans = transform.Find("EnemyLeftHand");
        rightHandTrans = transform.Find("EnemyRightHand");
        if (floorContact != null)
        {
        	originalFloorContactLayermask = floorContact.layer;
        }
        // InitAudio runs before InitFSM because EnemyHurtState and EnemyDeadState read the audio
        // arrays' lengths in their constructors; a null array leaves their counts at -1 and no
        // voice plays.
        InitAudio();
        InitFSM();
    }
    /// <summary>
    /// Subclasses build their states here; it runs last in Awake, after the skill containers exist.
    /// </summary>
    public virtual void InitFSM()
    {
    	
    }
    /// <summary>
    /// Fills "EnemyHurt0"–"EnemyHurt4" and "EnemyDead0"–"EnemyDead6"; overrides may change the
    /// sets, and the hurt and dead states use whatever lengths exist when they are constructed.
    /// </summary>
    public virtual void InitAudio()
    {
        int count = 5;
        hurtAudioIDs = new string[count];
        for (int j = 0; j < count; j++)
        {
            hurtAudioIDs[j] = "EnemyHurt" + j;
        }
        count = 7;
        deadAudioIDs = new string[count];
        for (int j = 0; j < count; j++)
        {
            deadAudioIDs[j] = "EnemyDead" + j;
        }
    }
    /// <summary>
    /// Chooses a palette row and writes it to the material's "_PaletteIndex". Returns 0 without
    /// touching the material when the renderer, its material or the "_PaletteCount" property is
    /// missing, or when the element has no palette entry.
    /// </summary>
    public int SetPaletteIndex(SpriteRenderer sRenderer)
    {
    	int pInd = 0;
    	if (sRenderer == null || !elementToPalette.ContainsKey(element)|| sRenderer.material == null || !sRenderer.material.HasProperty("_PaletteCount"))
        {
        	return pInd;
        }
        int paletteCount = (int)sRenderer.material.GetFloat("_PaletteCount");
        // Neutral enemies use the difficulty rows only above difficulty 0 and when the material
        // has more rows than the element count plus one. With four element rows, difficulty 1
        // gives 4 - 1 + 1 = 4 and difficulty 2 gives 5; the tier is clamped to maxTierCount - 1.
        if (element == ElementType.Neutral && paletteCount > EnemyElementCount + 1 && GameController.CurrentDifficulty > 0)
        {
        	pInd = EnemyElementCount  - 1 + Mathf.Clamp(GameController.CurrentDifficulty, 0, GameController.maxTierCount - 1);
        }
        else
        {
        	pInd = elementToPalette[element];
        }
        sRenderer.material.SetFloat("_PaletteIndex", pInd);
        paletteIndex = pInd;
        return pInd;
    }
    /// <summary>
    /// Colours the main sprite; Spawn calls this directly because it deactivates the object before
    /// Start would run.
    /// </summary>
    public virtual void InitElement()
    {
    	SetPaletteIndex(spriteRenderer);
    }
    /// <summary>
    /// Multi-sprite overload; returns early on a null list or unmapped element, and paletteIndex
    /// ends up holding the last renderer's row.
    /// </summary>
    public virtual void InitElement(List<SpriteRenderer> spriteRenderers)
    {
        if (spriteRenderers == null || !elementToPalette.ContainsKey(element))
        {
        	return;
        }
        for (int i = 0; i < spriteRenderers.Count; i++)
        {
        	SetPaletteIndex(spriteRenderers[i]);
        }
    }
    /// <summary>
    /// Global health mods are added first; then the enemy joins its group, records myOrigin (the
    /// point GoBack and ResetEnemy return to), colours itself and links neighbours, and only after
    /// that is enemySpawnEventHandlers raised.
    /// </summary>
    public override void Start()
    {
        base.Start();
        health.healthStat.AddMod(Enemy.GlobalHealthAddMod);
        health.healthStat.AddMod(Enemy.GlobalHealthMultiMod);
        // Null groups mean SetAffiliation has not run; default to hunting allies from the enemies
        // list.
        if (targetGroup == null)
        {
        	targetGroup = GameController.allies;
        }
        if (currentGroup == null)
        {
        	currentGroup = GameController.enemies;
        }
        currentGroup.Add(gameObject);
        myOrigin = transform.position;
        InitElement();
        InitNearbyEnemyList();
        if (enemySpawnEventHandlers != null)
        {
        	enemySpawnEventHandlers(this);
        }
    }
    public override void FixedUpdate()
    {
        base.FixedUpdate();
        // Forwards the physics step to the current state, which is where dashes and lunges
        // advance.
        fsm.currentState.FixedUpdate();
    }
    /// <summary>
    /// Returns the held direction to the shared pool; zero means none is held, so repeated calls
    /// add nothing.
    /// </summary>
    public void ReleaseSurroundPoint()
    {
        if (currentSurroundPoint != Vector2.zero)
        {
            surroundPoints.Add(currentSurroundPoint);
            currentSurroundPoint = Vector2.zero;
        }
    }
    /// <summary>
    /// true restores the layer saved in Awake; false moves floor contact to
    /// "IgnoreAllyEnemyFloorContact", as dashes, lunges, teleports and hurt do.
    /// </summary>
    public void ToggleFloorContact(bool allyCollisionOn = true)
    {
    	floorContact.layer = allyCollisionOn ? originalFloorContactLayermask : LayerMask.NameToLayer("IgnoreAllyEnemyFloorContact");
    }
    /// <summary>
    /// Restores the spawn transform, sets health to full (CurrentValue to ModifiedValue), enters
    /// the default state, and re-registers through AddEnemy if the object is missing from
    /// GameController.enemies, which also fires addEnemyEventHandlers.
    /// </summary>
    public virtual void ResetEnemy()
    {
        transform.position = myOrigin;
        transform.localScale = originalScale;
        transform.eulerAngles = originalRotation;
        health.healthStat.CurrentValue = health.healthStat.ModifiedValue;
        fsm.ChangeState(fsm.defaultStateName, false);
        if (!GameController.enemies.Contains(gameObject))
        {
            Enemy.AddEnemy(gameObject);
        }
    }
    /// <summary>
    /// true hunts allies from inside the enemies list with the "EnemyScaled" category; false hunts
    /// enemies from inside the allies list with "EnemyOnly" and free-for-all hurtbox and
    /// floor-contact names. myOrigin moves to the current position.
    /// </summary>
    public virtual void SetAffiliation(bool isEnemy = true)
    {
            myOrigin = transform.position;
            if (currentGroup != null)
            {
                currentGroup.Remove(gameObject);
            }
            if (isEnemy)
            {
            	skillCategory = "EnemyScaled";
                targetGroup = GameController.allies;
                currentGroup = GameController.enemies;
                hurtBoxTransform.name = Globals.enemyHBStr;
                floorContact.name = Globals.enemyFCStr;
            }
            else
            {
            	skillCategory = "EnemyOnly";
                targetGroup = GameController.enemies;
                currentGroup = GameController.allies;
                hurtBoxTransform.name = Globals.ffaHBStr;
                floorContact.name = Globals.ffaFCStr;
            }
            // One entry is removed from each new list before adding, so a repeat call for the same
            // side leaves one entry rather than two.
            targetGroup.Remove(gameObject);
            currentGroup.Remove(gameObject);
            currentGroup.Add(gameObject);
    }
    /// <summary>
    /// Picks the pooled direction whose point (target + direction) is nearest this enemy and swaps
    /// to it only when that point is closer than the one held; with nothing held the comparison is
    /// with the target centre. Example: target (0,0), enemy (3,0): direction (1,0) is 2 away, the
    /// empty hold measures 3, so (1,0) is claimed and removed from the pool.
    /// </summary>
    public Vector2 GetSurroundPoint()
    {
        Vector2 closestSurroundPoint = Vector2.zero;
        Vector2 targetPosition = closestTargetInfo.position;
        float closestSurroundDist = 9999f;
        float currentSurroundDist;
        foreach (Vector2 dirVector in surroundPoints)
        {
            currentSurroundDist = Vector2.Distance(targetPosition + dirVector, transform.position);
            if (currentSurroundDist < closestSurroundDist)
            {
                closestSurroundDist = currentSurroundDist;
                closestSurroundPoint = dirVector;
            }
        }
        // 9999 is the not-found mark; an empty pool leaves it set and the held point is kept.
        if (closestSurroundDist != 9999f && closestSurroundPoint != Vector2.zero && Vector2.Distance(targetPosition + currentSurroundPoint, transform.position) > closestSurroundDist)
        {
            if (currentSurroundPoint != Vector2.zero)
            {
                ReleaseSurroundPoint();
            }
            surroundPoints.Remove(closestSurroundPoint);
            return closestSurroundPoint;
        }
        return currentSurroundPoint;
    }
    /// <summary>
    /// Line of sight within maxDist is enough; otherwise a non-null path from Pathfinder counts as
    /// reachable.
    /// </summary>
    public bool CanApproachTarget(Vector3 startPos, Vector3 targetPos, float maxDist, LayerMask losLM, Dictionary<Vector2, Node> nodemap)
    {
        return HasLineOfSight(startPos, targetPos, maxDist, losLM) || Pathfinder.GetPath(nodemap, targetPos, startPos, losLM) != null;
    }
    /// <summary>
    /// Links this enemy with enemies nearer than alertNearbyEnemiesRadius in both directions,
    /// skipping nulls, itself and objects without an Enemy component; Contains checks stop
    /// duplicates. It runs once at Start, so enemies that come near each other later are not linked
    /// by it.
    /// </summary>
    private void InitNearbyEnemyList()
    {
        GameObject tempEnemy;
        Enemy tempEnemyScript;
        Vector2 currentPosition = transform.position;
        for (int i = GameController.enemies.Count - 1; i >= 0; i--)
        {
            tempEnemy = GameController.enemies[i];
            if (tempEnemy == null || tempEnemy == gameObject)
            {
                continue;
            }
            if (Vector2.Distance(currentPosition, tempEnemy.transform.position) < alertNearbyEnemiesRadius)
            {
                tempEnemyScript = tempEnemy.GetComponent<Enemy>();
                if (tempEnemyScript != null)
                {
                    if (!nearbyEnemyList.Contains(tempEnemyScript))
                    {
                        nearbyEnemyList.Add(tempEnemyScript);
                    }
                    if (!tempEnemyScript.nearbyEnemyList.Contains(this))
                    {
                        tempEnemyScript.nearbyEnemyList.Add(this);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Searches out to maxAlertDistance; only when a target exists are neighbours alerted, and only
    /// those in a state whose name contains "Idle" or "GoBack" take the shared target and get
    /// staggered skill cooldowns. Neighbours already alerted or with canAlertOthers off are passed
    /// over.
    /// </summary>
    public void AlertNearbyEnemies(bool setAlert = true, bool callExitTransitions = false)
    {
        UpdateTargetInfo(maxAlertDistance);
        if (closestTargetInfo != null && closestTargetInfo.transform != null)
        {
            Enemy tempEnemyScript;
            for (int i = nearbyEnemyList.Count - 1; i >= 0; i--)
            {
                tempEnemyScript = nearbyEnemyList[i];
                if (tempEnemyScript == null || tempEnemyScript.alerted || !tempEnemyScript.canAlertOthers)
                {
                    continue;
                }
                if (tempEnemyScript.fsm.currentStateName.Contains("Idle") || tempEnemyScript.fsm.currentStateName.Contains("GoBack"))
                {
                    tempEnemyScript.closestTargetInfo = closestTargetInfo;
                    if (!tempEnemyScript.alerted)
                    {
                        tempEnemyScript.RandomizeExtraSkillCDs();
                    }
                    tempEnemyScript.alerted = true;
                }
            }
        }
        if (setAlert)
        {
            // Cooldowns are staggered only on the change to alerted, not on repeat alerts.
            if (!alerted)
            {
                RandomizeExtraSkillCDs();
            }
            alerted = true;
        }
        // Exact state-name match here, unlike the substring test used for neighbours.
        if (callExitTransitions && useExitTransitions)
        {
            if (fsm.currentStateName == "Idle" || fsm.currentStateName == "GoBack")
            {
                HandleExitTransitions();
            }
        }
    }
    /// <summary>
    /// Returns true when the caller should stop its own update because a state change or skill has
    /// already happened, false while movement continues. With sight, the enemy walks straight,
    /// trying skills first when chasing, and arrival picks Surround, Attack or the default state.
    /// Without sight, it requests a path whenever the re-path stopwatch passes and follows it
    /// between requests.
    /// </summary>
    public bool MoveToTargetOrFollowPath(bool chasingTarget, Vector3 startPos, Vector3 targetPos, float losRange, float moveToRadius = 0f, string moveAnimName = "Run", bool faceTarget = true)
    {
        if (HasLineOfSight(startPos, targetPos, losRange, lineOfSightLayerMask))
        {
            ChaosStopwatch.Stop(requestPathStopwatchID);
            PlayAnimOnFaceDirChange(moveAnimName, targetPos, animFacingDirections, faceTarget);
            if (chasingTarget)
            {
                if (HandleExtraSkills(true))
                {
                    return true;
                }
            }
            if (movement.MoveToTarget(targetPos, moveToRadius))
            {
                if (faceTarget)
                {
                    FaceTarget(targetPos, animFacingDirections);
                }
                if (chasingTarget)
                {
                    if (surroundTarget && fsm.HasState("Surround"))
                    {
                        fsm.ChangeState("Surround");
                    }
                    else if (fsm.HasState("Attack"))
                    {
                        fsm.ChangeState("Attack");
                    }
                    else
                    {
                        fsm.ChangeState(fsm.defaultStateName);
                    }
                }
                else
                {
                    fsm.ChangeState(fsm.defaultStateName);
                }
                return true;
            }
            return false;
        }
        else
        {
            if (chasingTarget)
            {
                if (HandleExtraSkills(false))
                {
                    return true;
                }
            }
            if (ChaosStopwatch.Check(requestPathStopwatchID))
            {
                requestPathStopwatchID = ChaosStopwatch.Begin(requestPathTime);
                followingPath = false;
                // -1 from FindAndTraversePath means no path: a chasing enemy goes back when it has
                // a GoBack state, otherwise it takes the default state. Any other result marks the
                // path as being followed.
                if (FindAndTraversePath(traversableNodeMap, startPos, targetPos, minNodeDist, moveAnimName, faceTarget, animFacingDirections, true) == -1)
                {
                    fsm.ChangeState(chasingTarget && fsm.HasState("GoBack") ? "GoBack" : fsm.defaultStateName);
                    return true;
                }
                followingPath = true;
                return false;
            }
            else if (followingPath)
            {
                int pathVal = FindAndTraversePath(traversableNodeMap, startPos, targetPos, minNodeDist, moveAnimName, faceTarget, animFacingDirections);
                // A non-zero result ends path following; chasing enemies reassess through
                // HandleExitTransitions(true), others return to their default state.
                if (pathVal != 0)
                {
                    followingPath = false;
                    if (chasingTarget)
                    {
                        HandleExitTransitions(true);
                    }
                    else
                    {
                        fsm.ChangeState(fsm.defaultStateName);
                    }
                    return true;
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Stores and returns the closest target in targetGroup. A positive rangeOverride replaces
    /// CurrentAlertRadius; with reqLOS false the mask passed is 0.
    /// </summary>
    public virtual TargetInfo UpdateTargetInfo(float rangeOverride = -1f, bool reqLOS = false)
    {
        return closestTargetInfo = GetClosestTarget(targetGroup, transform.position, rangeOverride > 0f ? rangeOverride : CurrentAlertRadius, onlyTargetPlayers, null, gameObject, reqLOS, reqLOS ? lineOfSightLayerMask : 0);
    }
    /// <summary>
    /// False without a target; otherwise sight within CurrentAlertRadius on lineOfSightLayerMask.
    /// </summary>
    public virtual bool HasTargetInfoLOS()
    {
        if (closestTargetInfo == null)
        {
        	return false;
        }
        return HasLineOfSight(transform.position, closestTargetInfo.position, CurrentAlertRadius, lineOfSightLayerMask);
    }
    /// <summary>
    /// Chooses the next state. With a target: Chase while movement is possible and ChaseState is
    /// not at the target; otherwise a skill, then Surround within surroundRadius, then Attack with
    /// sight within attackRadius, else the default state. Without a target: GoBack if movement is
    /// possible, else default. With useExitTransitions off the current state is kept.
    /// </summary>
    public virtual void HandleExitTransitions(bool setAlert = false)
    {
        if (!useExitTransitions)
        {
        	return;
        }
        // Neighbours are told first without setting this enemy's flag; setAlert then decides
        // whether this enemy becomes alerted.
        if (!alerted && canAlertOthers)
        {
            AlertNearbyEnemies(false);
        }
        alerted = setAlert || alerted;
        UpdateTargetInfo();
        if (closestTargetInfo != null)
        {
            // A "Chase" state that is not a ChaseState fails the type test, so the else branch is
            // taken.
            if (CanMove && fsm.HasState("Chase") && fsm.GetState("Chase") is ChaseState && !((ChaseState)fsm.GetState("Chase")).IsAtTarget())
            {
                fsm.ChangeState("Chase");
            }
            else
            {
                hasLOS = HasTargetInfoLOS();
                if (!HandleExtraSkills(hasLOS))
                {
                    if (surroundTarget && fsm.HasState("Surround") && !fsm.currentStateName.Contains("Surround") && closestTargetInfo.distance <= surroundRadius)
                    {
                        fsm.ChangeState("Surround");
                    }
                    else if (hasLOS && closestTargetInfo.distance <= attackRadius && fsm.HasState("Attack"))
                    {
                        fsm.ChangeState("Attack", true);
                    }
                    else
                    {
                        fsm.ChangeState(fsm.defaultStateName);
                    }
                }
            }
        }
        else
        {
            if (CanMove && fsm.HasState("GoBack"))
            {
                fsm.ChangeState("GoBack");
            }
            else
            {
                fsm.ChangeState(fsm.defaultStateName);
            }
        }
    }
    /// <summary>
    /// Starts the highest-priority skill passing the filters: difficulty at or above
    /// requiredDifficultyLevel, target distance within the activation radii, sight if required, and
    /// IsReady. Ties keep the first found in dictionary order because the comparison is strict.
    /// Returns false while a skill runs, when this type is blocked, or without a target.
    /// </summary>
    public bool HandleExtraSkills(bool hasLOS = true, bool updateTarget = false, bool updateLOS = false)
    {
        if (enemySkillUseInProgress || !CanUseSkills)
        {
        	return false;
        }
        if (updateTarget)
        {
            UpdateTargetInfo();
        }
        if (updateLOS)
        {
            hasLOS = HasTargetInfoLOS();
        }
        if (closestTargetInfo == null)
		{
			return false;
		}
        priorityEnemySkillsList.Clear();
        currentPrioritySkill = null;
        int currentDifficulty = CurrentDifficulty;
        foreach (SkillState skillState in availableEnemySkillsDict.Values)
        {
            if (currentDifficulty < skillState.requiredDifficultyLevel || closestTargetInfo.distance < skillState.minActivationRadius || closestTargetInfo.distance > skillState.maxActivationRadius)
            {
                continue;
            }
            if (skillState.requireLineOfSight && !hasLOS)
            {
                continue;
            }
            // IsReady runs once per candidate; some overrides cache aiming data or start short
            // cooldowns as a side effect.
            if (!skillState.IsReady())
            {
                continue;
            }
            priorityEnemySkillsList.Add(skillState);
        }
        foreach (SkillState skillState in priorityEnemySkillsList)
        {
            if (currentPrioritySkill == null || currentPrioritySkill.priorityLevel < skillState.priorityLevel)
            {
                currentPrioritySkill = skillState;
            }
        }
        // Transition(false) skips a second IsReady, so the data cached by the call above is what
        // the skill uses on entry.
        return currentPrioritySkill != null && currentPrioritySkill.Transition(false);
    }
    /// <summary>
    /// One random delay, 0 to 1.5 seconds by default, is applied to each ready skill; skills
    /// already cooling down keep their timers.
    /// </summary>
    public void RandomizeExtraSkillCDs(float min = 0f, float max = 1.5f)
    {
        float cooldownValue = UnityEngine.Random.Range(min, max);
        foreach (SkillState extraSkillState in availableEnemySkillsDict.Values)
        {
            if (extraSkillState.IsReady())
            {
                extraSkillState.StartCooldown(cooldownValue);
            }
        }
    }
    /// <summary>
    /// Only before any state has been left (previousStateName empty) is facing decided by a coin
    /// flip; later returns to idle keep the current facing.
    /// </summary>
    public void RandomizeFacingDir()
    {
        if (fsm.previousStateName == string.Empty)
        {
            facingDirection = UnityEngine.Random.value < 0.5 ? FacingDirection.Left : FacingDirection.Right;
        }
    }
    /// <summary>
    /// Forwards the enum name, which matches a key in enemyPrefabPaths.
    /// </summary>
    public static Enemy Spawn(EName enumName, Vector3 enemyPosition, Transform parentTrans = null, bool dropLoot = true, bool alerted = false, bool spawnCard = true, bool survivalMode = false, bool overrideCountDeath = false)
	{
		return Enemy.Spawn(enumName.ToString(), enemyPosition, parentTrans, dropLoot, alerted, spawnCard, survivalMode, overrideCountDeath);
	}
    /// <summary>
    /// Creates the enemy from the cached prefab and applies spawn options. With spawnCard false it
    /// is returned active. Otherwise it is deactivated, coloured through InitElement, and handed to
    /// a card effect—MultiCard for its listed enemies, a pooled Arcana otherwise—placed 0.25 below
    /// the enemy, with 6 passed for names containing "Super" and -1 for the rest.
    /// </summary>
    public static Enemy Spawn(string enemyName, Vector3 enemyPosition, Transform parentTrans = null, bool dropLoot = true, bool alerted = false, bool spawnCard = true, bool survivalMode = false, bool overrideCountDeath = false)
    {
        // Instantiated at the origin, parented, then moved, so enemyPosition is a world position
        // whatever the parent.
        GameObject tempGameObject = UnityEngine.Object.Instantiate<GameObject>(Enemy.EnemyPrefabObjects[enemyName], Vector3.zero, Quaternion.identity);
        tempGameObject.transform.SetParent(parentTrans);
        tempGameObject.transform.position = enemyPosition;
        Enemy tempEnemyScript = tempGameObject.GetComponent<Enemy>();
        if (tempEnemyScript == null)
        {
            // Falls back to the first Enemy among the children; a prefab with none throws
            // IndexOutOfRangeException.
            tempEnemyScript = tempGameObject.GetComponentsInChildren<Enemy>()[0];
        }
        tempEnemyScript.dropLoot = dropLoot;
        if (overrideCountDeath)
        {
            tempEnemyScript.countDeathInStats = false;
        }
        tempEnemyScript.spawnAlerted = alerted;
        // Survival spawns search and chase across 999 units and start alerted.
        if (survivalMode)
        {
            tempEnemyScript.alertRadius = 999f;
            tempEnemyScript.maxAlertDistance = 999f;
            tempEnemyScript.escapeRadius = 999f;
            tempEnemyScript.alerted = true;
        }
        if (!spawnCard)
        {
            return tempEnemyScript;
        }
        // Deactivating before the first frame holds back Start, so the enemy does not join groups
        // or act while inactive.
        tempGameObject.SetActive(false);
        tempEnemyScript.InitElement();

		GameObject cardObj = null;
		ICard cardScript = null;
		if (MultiCard.validEnemies.Contains(enemyName))
		{
			cardObj = GameObject.Instantiate(MultiCard.Prefab, tempGameObject.transform.position, Quaternion.identity);
		}
		else
		{
			Arcana arcana = PoolManager.GetPoolItem<Arcana>("Arcana");
			cardObj = arcana.gameObject;
			arcana.anim.Play("Spawn");
		}
		cardScript = cardObj.GetComponent<ICard>();
		cardScript.InitCardSettings(tempEnemyScript, tempGameObject, tempEnemyScript.spriteRenderer, tempEnemyScript.element, tempGameObject.transform.position - new Vector3(0f, 0.25f, 0f), enemyName.Contains("Super") ? 6 : -1);

        return tempEnemyScript;
    }
    public static void SpawnEnemyPortal(Vector2 givenPosition)
    {
        PoolManager.GetPoolItem<SpawnPortal>().Spawn(givenPosition, SpawnPortal.enemyColor);
    }
    /// <summary>
    /// Adds without a duplicate check; ResetEnemy tests Contains first, and StealthMode calls it
    /// after removing the object.
    /// </summary>
    public static void AddEnemy(GameObject newEnemyObj)
    {
        GameController.enemies.Add(newEnemyObj);
        if (addEnemyEventHandlers != null)
        {
        	addEnemyEventHandlers(newEnemyObj);
        }
    }
    /// <summary>
    /// Stops any running armour flash first, even when the colours turn out unchanged. Matching
    /// outline colours (and color2, when given) return early. armorCastColor is faded in by the
    /// flashInOutline coroutine; other colours are set directly. Nothing happens without a sprite
    /// renderer.
    /// </summary>
    public virtual void SetOutlineColor(Color color, Color? color2 = null)
    {
        if (armorFlashInCoroutine != null)
        {
            StopCoroutine(armorFlashInCoroutine);
        }
        if (spriteRenderer != null)
        {
            if (spriteRenderer.material.GetColor("_OutlineColor") == color)
            {
                if (!color2.HasValue || spriteRenderer.material.GetColor("_OutlineColor2") == color2.Value)
                {
                    return;
                }
            }
            if (color == Enemy.armorCastColor)
            {
                armorFlashInCoroutine = StartCoroutine(flashInOutline(color, color2));
            }
            else
            {
                spriteRenderer.material.SetColor("_OutlineColor", color);
                if (color2.HasValue)
                {
                    spriteRenderer.material.SetColor("_OutlineColor2", color2.Value);
                }
            }
        }
    }
    /// <summary>
    /// Fires a fixed burst of pooled smoke and dust around emitPos, stacked from the feet up to
    /// about 2.75 units.
    /// </summary>
    public static void PlayTeleportSmokeEffect(Vector3 emitPos)
    {
    	PoolManager.GetPoolItem<ParticleEffect>("CursedAuraBurstEffect").Emit(6, emitPos + Vector3.up * 0.5f, ParticleEffectOverrides.StartColorBlackAlpha0p25);
        PoolManager.GetPoolItem<ParticleEffect>("SmokeEmitter").Emit(10, emitPos - Vector3.right * 0.5f, ParticleEffectOverrides.StartLifeTimeOne);
        PoolManager.GetPoolItem<ParticleEffect>("SmokeEmitter").Emit(10, emitPos + Vector3.right * 0.5f, ParticleEffectOverrides.StartLifeTimeOne);
        PoolManager.GetPoolItem<ParticleEffect>("SmokeEmitter").Emit(10, emitPos + Vector3.up * 0.75f, ParticleEffectOverrides.StartLifeTimeOne);
        PoolManager.GetPoolItem<ParticleEffect>("SmokeEmitter").Emit(10, emitPos + Vector3.up * 1.5f, ParticleEffectOverrides.StartLifeTimeOne);
        PoolManager.GetPoolItem<ParticleEffect>("SmokeEmitter").Emit(10, emitPos + Vector3.up * 2.25f, ParticleEffectOverrides.StartLifeTimeOne);
        PoolManager.GetPoolItem<ParticleEffect>("SmokeSmallEmitter").Emit(10, emitPos + Vector3.up * 2f, ParticleEffectOverrides.StartLifeTimeOne);
        PoolManager.GetPoolItem<ParticleEffect>("SmokeSmallEmitter").Emit(8, emitPos + Vector3.up * 2.75f, ParticleEffectOverrides.StartLifeTimeOne);
        PoolManager.GetPoolItem<DustEmitter>().EmitCircle(30, 0.15f, -1, -1, emitPos);
    }
}
