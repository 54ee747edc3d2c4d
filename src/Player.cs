/*
 * Sets up and runs one player character: its child parts, HUD and effect objects, the skill slots,
 * the overdrive meter, outfits and a starting item. Awake builds the collections and decay stats
 * and keeps the object across scene loads. InitComponents finds the sprite and light and creates a
 * separate objects root. Start then loads this player's saved data, initializes data, FSM and
 * skills, spawns the HUD and effects under that root, registers the player, equips an outfit and
 * grants an item. Each Update advances the overdrive meter before the base update. The meter fills
 * from outside through OverdriveProgress, pauses, decays, turns ready at its maximum and fires the
 * signature skill while that skill's button is held.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public partial class Player : Entity
{
    /// <summary>
    /// Static, so a subscriber registered once hears these events from every Player instance.
    /// </summary>
    public static PlayerEventHandler playerSpawnEventHandlers;
    public static PlayerEventHandler playerDestroyEventHandlers;
    public static PlayerEventHandler playerHideEventHandlers;
    public static PlayerEventHandler playerShowEventHandlers;

    // New SkillState listeners
    public SkillEventHandler skillPickUpEventHandlers;
    public SkillEventHandler skillDropEventHandlers;
    public SkillEventHandler skillEnterEventHandlers;
    public SkillEventHandler skillExitEventHandlers;
    public SkillEventHandler removeSkillEventHandlers;
    public AssignSkillSlotEventHandler assignSkillSlotEventHandlers;
    public SkillCancelEventHandler cancelToBasicEventHandlers;
    public SkillCancelEventHandler cancelFromBasicEventHandlers;
    public SkillCancelEventHandler cancelToDashEventHandlers;

    // Hurt Recover delegate
    public HurtRecoverEventHandler hurtRecoverEventHandlers;

    // Kill delegate
    public EnemyKillEventHandler enemyKillEventHandlers;

    // Enter survival room delegate
    public OnSurvivalRoomEnterEventHandler onSurvivalRoomEnterHandlers;

    // Outfit equip
    public static OutfitEquipEventHandler outfitEquipEventHandlers;

    /// <summary>
    /// Picks which saved player data is loaded, names the objects root and chooses the default
    /// outfit: 0 gets "Hope" and any other value gets "Patience".
    /// </summary>
    public int playerID;

    /// <summary>
    /// Awake sets this to the object itself, and Instance returns it.
    /// </summary>
    private Player instance;

    public Player Instance
    {
        get
        {
            return instance;
        }
    }

    /* currently shared between all player characters*/
    [HideInInspector]
    public PlayerData playerData;
    [HideInInspector]
    public Material spriteMaterial;

    /* currently shared between all player characters*/
    private const string forehandAnimStr = "Forehand";
    private const string backhandAnimStr = "Backhand";
    private const string pbaoeAnimStr = "PBAoE";
    private const string kickAnimStr = "Kick";
    private const string chargeAnimStr = "Charge";
    private const string dashAnimStr = "Dash";
    private const string slideAnimStr = "Slide";
    private const string gslamAnimStr = "GroundSlam";

    /// <summary>
    /// Together these flip forehand and backhand swings. The paired anim-string getters below set
    /// them as a side effect of being read.
    /// </summary>
    protected bool playForehandAnim;
    protected bool forehandAnimPlayed;

    /// <summary>
    /// The slot loops below index assignedSkills from 0 to 5, so a non-null array must hold at
    /// least this many entries.
    /// </summary>
    public const int maxSkillCount = 6;
    [HideInInspector]
    public Dictionary<string, SkillState> skillsDict;
    [HideInInspector]
    public string[] skillIDs;
    [HideInInspector]
    public SkillState[] skillStates;
    [HideInInspector]
    public SkillState[] assignedSkills;

    [HideInInspector]
    public CooldownManager cooldownManager;
    [HideInInspector]
    public LowerHUD lowerHUD;
    [HideInInspector]
    public PlayerStatusBar statusBar;

    [HideInInspector]
    public SkillState stockSkill;

    private static SkillState modifiedSkillState;

    /// <summary>
    /// Awake seeds this list with the player's own GameObject.
    /// </summary>
    [HideInInspector]
    public List<GameObject> playerSummonsList;

    [HideInInspector]
    public Transform leftHandTransform;
    [HideInInspector]
    public Transform rightHandTransform;

    private SpriteTrail spriteTrail;

    #region Overdrive Variables
    [HideInInspector]
    public OverdriveEffects overdriveEffects;
    private SkillState overdriveSkillRef;
    /// <summary>
    /// The setter clamps to overdriveMinValue (0.01), not 0, so an empty meter reads exactly 0.01.
    /// That lets HandleOverdrive test both ends with ==.
    /// </summary>
    private float overdriveValue; // overdriveValue goes from 0-maxOverdriveValue
    public bool overdriveReady;
    private const float overdriveMaxValue = 100f;
    private float overdriveMinValue = 0.01f;
    private float overdriveInvincibleTime = 0.25f;

    /// <summary>
    /// Starts true. Activation sets it false so the next empty-meter event can report whether the
    /// meter drained by decay or was spent.
    /// </summary>
    private bool overdriveTimedOut = true;

    private const float odPauseValue = 0.75f;
    /// <summary>
    /// While this stopwatch runs, HandleOverdrive skips decay. It starts on any rise in progress
    /// and on the first use of a double overdrive.
    /// </summary>
    protected ChaosQuickStopwatch odPauseStopwatch = new ChaosQuickStopwatch(odPauseValue);
    private SyncedNumVarStat odPauseValStat = new SyncedNumVarStat(odPauseValue);

    /// <summary>
    /// Applies or removes the mod, then pushes the new stat value into the stopwatch so its delay
    /// follows the stat.
    /// </summary>
    public void SetODPauseValue(NumVarStatMod givenStatMod, bool givenStatus)
    {
        odPauseValStat.Modify(givenStatMod, givenStatus);
        odPauseStopwatch.SetDelay(odPauseValStat.CurrentValue);
    }

    private OverdriveCard overdriveCard;

    public OverdriveEvent overdriveEventHandlers;

    [HideInInspector]
    public BoolVarStat allowHurtRecover = new BoolVarStat(false); // To be set by allies

    /// <summary>
    /// When on, the first activation after the meter fills keeps the meter full and starts the
    /// pause. The second activation empties it.
    /// </summary>
    [HideInInspector]
    public BoolVarStat overdriveDoubleStat = new BoolVarStat(false);
    private bool overdriveDoubleUsed = false;

    [HideInInspector]
    public BoolVarStat overdriveHealsInstead = new BoolVarStat(false);
    /// <summary>
    /// Fraction of modified max health restored in heal mode, rounded up: 130 max health gives 6.5,
    /// which becomes 7.
    /// </summary>
    private float overdriveHealValue = 0.05f;

    [HideInInspector]
    public SyncedNumVarStat overdriveBuildDecayRate;
    [HideInInspector]
    public SyncedNumVarStat overdriveActiveDecayRate;
    [HideInInspector]
    public SyncedNumVarStat curOverdriveDecayRate;

    public float OverdriveProgress
    {
        get
        {
            return overdriveValue;
        }
        // Any attempt to raise the value starts the pause, even when the clamp leaves it unchanged
        // at 100. Lowering it, as decay does, never does. Setting 150 stores 100, and setting 0
        // stores 0.01.
        set
        {
            if (overdriveValue < value)
            {
                odPauseStopwatch.IsRunning = true;
            }
            overdriveValue = Mathf.Clamp(value, overdriveMinValue, overdriveMaxValue);
        }
    }

    public float OverdrivePercentage
    {
        get
        {
            // 50 gives 0.5. The empty value 0.01 gives 0.0001, not exactly 0.
            return Mathf.Clamp01(overdriveValue / overdriveMaxValue);
        }
    }
    #endregion Overdrive Variables

    /// <summary>
    /// Reads inputDevice, so it only works after Start has claimed or been given a device.
    /// </summary>
    public bool IsKeyboardInput { get { return inputDevice.inputScheme == ChaosInputDevice.InputScheme.Keyboard; } }

    private DustEmitter dustEmitter;
    private ElementBoostManager elemBoostManager;

    #region Wallets
    public static GoldWallet goldDebtWallet;
    public static GoldWallet goldWallet;
    public static PlatWallet platWallet;
    #endregion Wallets

    [HideInInspector]
    public bool parryAllowed;
    protected float parryAllowedTime = 0.35f;

    public static float diagonalInputDiffRange;

    [HideInInspector]
    public SyncedNumVarStat runSpeedupStat = new SyncedNumVarStat(2f);
    [HideInInspector]
    public BoolVarStat statueCamoStat = new BoolVarStat(false);
    [HideInInspector]
    public BoolVarStat ignoreDashSlide = new BoolVarStat(false);

    protected Vector2 reqTeleLocation = Vector2.zero;

    /// <summary>
    /// True only in the Dead, Fall or Frozen states.
    /// </summary>
    public bool InInterruptState
    {
        get
        {
            if (fsm.currentStateName == "Dead" || fsm.currentStateName == "Fall" || fsm.currentStateName == "Frozen")
            {
                return true;
            }

            return false;
        }
    }

    public bool IsAvailable
    {
        get
        {
            // False while there is no FSM yet, and while teleporting or paused.
            return fsm != null && fsm.currentStateName != "TeleToLoc" && fsm.currentStateName != "Paused";
        }
    }

    public bool IsDead
    {
        get
        {
            return fsm != null && fsm.currentStateName == "Dead";
        }
    }

    /*END OF VARIABLES SHARED BETWEEN PLAYERS*/

    [HideInInspector]
    public GameObject dashTrails;
    [HideInInspector]
    public NewItemNoticeUI newItemNoticeUI;

    [HideInInspector]
    public PlayerHUD hud;
    [HideInInspector]
    public GameObject deathMenu;
    [HideInInspector]
    public Graphic[] deathMenuItems;
    [HideInInspector]
    public OverheadPrompt overheadPrompt;
    [HideInInspector]
    public ChaosInputDevice inputDevice;
    [HideInInspector]
    public TargetLine targetLine;
    [HideInInspector]
    public PlayerMarker playerMarker;
    [HideInInspector]
    public ThrownItem throwScript;

    [HideInInspector]
    public GameObject hurtBoxObj;

    [HideInInspector]
    public Transform attackOriginTrans;
    [HideInInspector]
    public Transform cameraLockTransform;

    public Vector2 lastCheckpoint;

    [HideInInspector]
    public Light playerLight;
    [HideInInspector]
    public float initLightIntensity;
    [HideInInspector]
    public float currentLightIntensity;

    [HideInInspector]
    public int outfitColorIndex;
    [HideInInspector]
    public Color capeColor;

    [HideInInspector]
    public SortSpriteLayer spriteSorter;

    public PlayerEndStats stats;
    public bool spawnGhostOnDeath;

    private static GameObject playerPrefab;
    private static GameObject playerHUDPrefab;
    [HideInInspector]
    public Transform playerObjTrans;
    private static GameObject playerObjectsPrefab;

    #region Properties

    #region Prefabs
    /// <summary>
    /// Loaded once by asset path from ChaosBundle and cached in a static field shared by every
    /// Player.
    /// </summary>
    public static GameObject PlayerPrefab
    {
        get
        {
            if(playerPrefab == null)
            {
                playerPrefab = ChaosBundle.Get("Assets/Prefabs/Player/Player.prefab");
            }

            return playerPrefab;
        }
    }

    public static GameObject PlayerHUDPrefab
    {
        get
        {
            // Same lazy one-time load, written with ??.
            return playerHUDPrefab ?? (playerHUDPrefab = ChaosBundle.Get("Assets/Prefabs/UI/PlayerHUD.prefab"));
        }
    }

    public static GameObject PlayerObjectsPrefab
    {
        get
        {
            return playerObjectsPrefab ?? (playerObjectsPrefab = ChaosBundle.Get("Assets/Prefabs/Player/PlayerObjects.prefab"));
        }
    }
    #endregion Prefabs

    public PlayerMinimapPortrait playerMinimapPortrait;

    #region BeginAnimStr
    protected string PBAoEAnimStr
    {
        get
        {
            // Appends the facing enum's name to the base name, e.g. "Kick" with Right gives
            // "KickRight".
            return pbaoeAnimStr + facingDirection;
        }
    }
    protected string KickAnimStr
    {
        get
        {
            return kickAnimStr + facingDirection;
        }
    }
    protected string ChargeAnimStr
    {
        get
        {
            return chargeAnimStr + facingDirection;
        }
    }
    protected string DashAnimStr
    {
        get
        {
            return dashAnimStr + facingDirection;
        }
    }
    protected string SlideAnimStr
    {
        get
        {
            return slideAnimStr + facingDirection;
        }
    }
    protected string GSlamAnimStr
    {
        get
        {
            // Only two variants exist. Right stays Right and every other facing maps to Left, so
            // facing Up yields "GroundSlamLeft".
            return gslamAnimStr + (FacingDirection)(facingDirection == FacingDirection.Right ? FacingDirection.Right : FacingDirection.Left);
        }
    }
    protected string ForehandAnimStr
    {
        get
        {
            // Reading this getter changes state, so the next NextHandAnimStr returns the backhand.
            playForehandAnim = false;
            forehandAnimPlayed = true;
            return forehandAnimStr + facingDirection;
        }
    }
    protected string BackhandAnimStr
    {
        get
        {
            playForehandAnim = true;
            forehandAnimPlayed = false;
            return backhandAnimStr + facingDirection;
        }
    }
    protected string NextHandAnimStr
    {
        get
        {
            // Alternates on each read. From the initial false flag it returns Backhand, then
            // Forehand, then Backhand again.
            return playForehandAnim ? ForehandAnimStr : BackhandAnimStr;
        }
    }
    protected string LastHandAnimStr
    {
        get
        {
            // Repeats the last swing. The getter it calls sets the flags back to the same values,
            // so the alternation is not shifted.
            return forehandAnimPlayed ? ForehandAnimStr : BackhandAnimStr;
        }
    }
    #endregion BeginAnimStr

    #endregion Properties

    #region NewSpell

    /// <summary>
    /// Built when the type initializes, with an empty list for every enum value, so indexing by any
    /// defined value needs no ContainsKey check.
    /// </summary>
    public static Dictionary<ElementType, List<string>> elementSkillDict = Enum.GetValues(typeof(ElementType)).Cast<ElementType>().ToDictionary(e => e, e => new List<string>());

    public static Dictionary<Item.Category, List<string>> newItems = Enum.GetValues(typeof(Item.Category)).Cast<Item.Category>().ToDictionary(c => c, c => new List<string>());

    private static NewSpellHandler _newSpellHandler;
    /// <summary>
    /// Created on first access and then shared by all players.
    /// </summary>
    public static NewSpellHandler NewSpellManager
    {
        get
        {
            if (_newSpellHandler == null)
            {
                _newSpellHandler = new NewSpellHandler();
            }
            return _newSpellHandler;
        }
    }
    #endregion

    private Vector2 tempInputVec;

    private static Vector2 safeLoc;

    public override void Awake()
	{
        // Destroys this object and skips all setup when instance already holds a different Player.
        if (instance != null && instance != this)
		{
			Destroy(gameObject);
			return;
		}
		
		base.Awake();

		instance = this;
		
		skillsDict = new Dictionary<string, SkillState> ();
        playerSummonsList = new List<GameObject>();
        playerSummonsList.Add(gameObject);

        cooldownManager = new CooldownManager();

        multiAnimHurt = true;

        overdriveBuildDecayRate = new SyncedNumVarStat(4.5f);
        overdriveActiveDecayRate = new SyncedNumVarStat(10f);
        // Overdrive starts in build mode. HandleOverdrive switches to the active stat when the
        // meter fills and back when it empties.
        curOverdriveDecayRate = overdriveBuildDecayRate;
        
        // The player persists across scene loads. InitComponents does the same for the separate
        // objects root.
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Requires children named "PlayerSprite" and "PlayerLight". A missing child throws here,
    /// because Find returns null before GetComponent is called.
    /// </summary>
    public override void InitComponents()
    {
        base.InitComponents();

        spriteRenderer = transform.Find("PlayerSprite").GetComponent<SpriteRenderer>();
        playerLight = transform.Find("PlayerLight").GetComponent<Light>();

        // Keeps the light's starting brightness so ToggleOverdriveEffects can restore it when
        // overdrive ends.
        initLightIntensity = playerLight.intensity;
        currentLightIntensity = playerLight.intensity;

        playerObjTrans = Instantiate(PlayerObjectsPrefab).transform;
        // For example, playerID 1 gives "Player1Objects". The HUD and effect objects spawned in
        // Start are parented under this root.
        playerObjTrans.name = "Player" + playerID + "Objects";
        // Not a child of the player, so kept across scene loads on its own, as the player is.
        DontDestroyOnLoad(playerObjTrans.gameObject);

        playerMarker = Globals.ChaosInst<PlayerMarker>(PlayerMarker.PlayerMarkerPrefab, playerObjTrans);
        throwScript = GetComponent<ThrownItem>();

        spriteSorter = spriteRenderer.transform.GetComponent<SortSpriteLayer>();
    }

	public override void Start ()
	{
        // Assigned before base.Start and before InitData, InitFSM and InitSkills run below.
        playerData = GameDataManager.gameData.GetPlayerData(playerID);
        base.Start();

		InitData();
		InitFSM ();
		InitSkills ();
		// These wallets are static, so every Player's Start replaces them. Gold resets to 0 and
		// platinum reloads from the saved balance.
		goldWallet = new GoldWallet (0);
		goldDebtWallet = new GoldWallet (0);
        platWallet = new PlatWallet(GameDataManager.gameData.GetPlatinumBalance());
        stats = new PlayerEndStats();
        spawnGhostOnDeath = true;        
        lineOfSightLayerMask = ChaosCollisions.layerAllWall;

		// A device given beforehand is kept. Otherwise one is claimed here, which must happen
		// before the overhead prompt reads its input scheme below.
		if (inputDevice == null) {
			inputDevice = InputController.ClaimInputDevice (this);
		}

		cameraLockTransform = transform.Find ("CameraLockPosition");
		hurtBoxObj = transform.Find ("AllyHurtBox").gameObject;
		attackOriginTrans = transform.Find ("PlayerAttackOrigin");
		targetLine = transform.Find ("TargetLine").GetComponent<TargetLine> ();
		leftHandTransform = transform.Find ("LeftHand");
		rightHandTransform = transform.Find ("RightHand");
		dashTrails = transform.Find ("DashTrails").gameObject;

        
        hud = Instantiate(PlayerHUDPrefab, playerObjTrans).GetComponent<PlayerHUD>();
        hud.parentPlayer = gameObject;

        // The fall component gets the HUD it reports to.
        fall.playerHUD = hud;

        deathMenu = hud.transform.Find("PlayerDeathMenu").gameObject;
        deathMenuItems = deathMenu.GetComponentsInChildren<Graphic>();
        // The menu's Graphics are cached, then the menu is hidden until needed.
        deathMenu.SetActive(false);

        lowerHUD = GameUI.ClaimLowerHUD(this);
        statusBar = PlayerStatusBar.ClaimPlayerStatusBar(this);
        overheadPrompt = Globals.ChaosInst<OverheadPrompt>(OverheadPrompt.Prefab, playerObjTrans);
        overheadPrompt.name = "PlayerOverheadPrompt" + playerID;
        overheadPrompt.Initialize(transform, inputDevice.inputScheme, 2.5f);
        throwScript.spriteTrans = spriteRenderer.transform;
        throwScript.floorContact = floorContact;

        newItemNoticeUI =Globals.ChaosInst<NewItemNoticeUI>(NewItemNoticeUI.Prefab, playerObjTrans);
        newItemNoticeUI.parentTrans = transform;

        overdriveEffects = Globals.ChaosInst<OverdriveEffects>(OverdriveEffects.Prefab, playerObjTrans);
        // Aura color is the cape color with each channel times 1.6 at alpha 0.5, so a cape of
        // (0.5, 0.25, 0.1) gives (0.8, 0.4, 0.16, 0.5).
        overdriveEffects.Initialize(new Color(capeColor.r * 1.6f, capeColor.g * 1.6f, capeColor.b * 1.6f, 0.5f), transform, spriteMaterial);

        dustEmitter = Globals.ChaosInst<DustEmitter>(DustEmitter.Prefab, playerObjTrans);
        dustEmitter.Initialize(transform);

        elemBoostManager = Globals.ChaosInst<ElementBoostManager>(ElementBoostManager.Prefab, playerObjTrans);
        elemBoostManager.followTrans = hurtBoxTransform;

        spriteTrail = Globals.ChaosInst<SpriteTrail>(SpriteTrail.Prefab, playerObjTrans);
        spriteTrail.InitRenderers(spriteRenderer);
        // The trail stays off until ToggleOverdriveEffects turns it on.
        spriteTrail.Toggle(false);

        playerMinimapPortrait = Globals.ChaosInst<PlayerMinimapPortrait>(PlayerMinimapPortrait.Prefab,
            playerObjTrans, PlayerMinimapPortrait.Prefab.transform.position);
        playerMinimapPortrait.Initialize(transform, capeColor);

        RegisterPlayer();

        floorContact.SetActive(true);

        // The first respawn point is the spawn origin.
        lastCheckpoint = myOrigin;


        // Museum mode gets the default outfit and the global starting item. PvP gets the default
        // outfit and an empty inventory. Any other scene gets the saved outfit and the saved
        // designated item.
        if (Globals.IsMuseum)
        {
            EquipOutfit("default");
            GiveDesignatedItem(Globals.startingItemID);

            // Give deathproof since the player doesn't know how to buff hp, this prevents a game over
            health.deathProof.AddMod(new BoolVarStatMod("tutorial", true, 10));
        }
        else if(Globals.IsPvPScene)
        {
            EquipOutfit("default");
            inventory.ClearInventory();
        }
        else
        {
            EquipOutfit(playerData.outfitName);
            GiveDesignatedItem(string.Empty);
        }

        health.RestoreHealth(1, false, false);
    }

    /// <summary>
    /// Adds the player, and its input device, to the shared lists only when each is missing, so
    /// repeated calls never create duplicates.
    /// </summary>
    public void RegisterPlayer()
    {
        if (!GameController.players.Contains(gameObject))
        {
            GameController.players.Add(gameObject);
        }
        if (!GameController.allies.Contains(gameObject))
        {
            GameController.allies.Add(gameObject);
        }
        if(!InputController.claimedInputDevices.Contains(inputDevice))
        {
            InputController.claimedInputDevices.Add(inputDevice);
        }
    }

    public override void Update ()
	{
        // Overdrive is handled first each frame, before the base update runs.
        HandleOverdrive();
		base.Update ();
	}

	public override void FixedUpdate ()
	{
		base.FixedUpdate ();
		// After the base physics step, the current FSM state gets its own fixed step.
		fsm.currentState.FixedUpdate ();        
	}

    /// <summary>
    /// On sets the light to the cape color at intensity 4. Off sets it to white at the intensity
    /// saved in InitComponents. currentLightIntensity always mirrors what was set.
    /// </summary>
    public void ToggleOverdriveEffects(bool status)
    {
        if (status)
        {
            playerLight.color = capeColor;
            playerLight.intensity = 4f;
            currentLightIntensity = playerLight.intensity;
        }
        else
        {
            playerLight.color = Color.white;
            playerLight.intensity = initLightIntensity;
            currentLightIntensity = playerLight.intensity;
        }

        overdriveEffects.ToggleAura(status);
        spriteTrail.Toggle(status);
    }

    public void AnnounceOverdriveEvent(bool ready, bool timedOut = false)
    {
        // The call is skipped when nothing is subscribed.
        if(overdriveEventHandlers != null)
        {
            overdriveEventHandlers(ready, timedOut);
        }
    }

	/// <summary>
	/// Runs every frame with three stages. It tracks a running overdrive skill, handles the filling
	/// and emptying transitions and the button press, then applies decay. A transition or heal
	/// returns early, so decay skips that frame.
	/// </summary>
	public void HandleOverdrive()
    {
        // Set each frame while ready. While the FSM stays in that skill's state the card follows
        // the player. Once the state changes, the ultimate flag is cleared and the card fades.
        if(overdriveSkillRef != null)
        {
            // If the state you are performing is no longer the overdrive state, reset stuff.
            if(fsm.currentStateName != overdriveSkillRef.skillID)
            {
                overdriveSkillRef.isUltimate = false;
                overdriveSkillRef = null;
                if (overdriveCard != null)
                {
                    overdriveCard.ForceFadeOut();
                }
            }
            else if(overdriveCard != null)
            {
                overdriveCard.transform.position = transform.position + new Vector3(0, 2.125f, 0);
            }
        }

        if(!overdriveReady)
        {
            // Exact equality works because the setter clamps every overshoot to exactly 100.
            if(OverdriveProgress == overdriveMaxValue)
            {
                overdriveReady = true;

                AnnounceOverdriveEvent(true);

                ToggleOverdriveEffects(true);
                overdriveEffects.Burst(10, true, false, true);

                spriteMaterial.SetColor("_OutlineColor", new Color(0.71f, 0.89f, 0.89f, 0.53f));
                spriteMaterial.SetColor("_OutlineColor2", new Color(0.71f, 0.89f, 0.89f, 0.2f));

                // From here on the meter drains at the active rate. At 10 per second a full meter
                // of 100 empties in about 10 seconds, not counting pauses.
                curOverdriveDecayRate = overdriveActiveDecayRate;

                // Resets the signature skill's cooldown, then clears the reference so the tracking
                // block above does not treat it as running.
                overdriveSkillRef = GetSignatureSkill();

                if(overdriveSkillRef != null)
                {
                    overdriveSkillRef.cooldownRef.Reset();
                }

                overdriveSkillRef = null;

                // A double overdrive is available again on each refill.
                overdriveDoubleUsed = false;
                return;
            }
        }
        else
        {
            // Decay or activation has brought the meter to its clamped floor. Everything set up
            // when it filled is reversed, and the build decay rate returns.
            if(OverdriveProgress == overdriveMinValue)
            {
               
                overdriveReady = false;

                AnnounceOverdriveEvent(false, overdriveTimedOut);

                ToggleOverdriveEffects(false);
                spriteMaterial.SetColor("_OutlineColor", new Color(0.71f, 0.89f, 0.89f, 0f));
                spriteMaterial.SetColor("_OutlineColor2", new Color(0.71f, 0.89f, 0.89f, 0f));

                curOverdriveDecayRate = overdriveBuildDecayRate;

                // Restored to the default so a later drain by decay reports as timed out.
                overdriveTimedOut = true;

                // The expiry sound plays only outside loading screens and at normal or faster time
                // scale.
                if (!LoadingScreen.loading && Time.timeScale >= 1f)
                {
                    SoundManager.PlayAudio("PlayerOverdriveExpire");
                }
                return;
            }
            else
            {
                overdriveSkillRef = GetSignatureSkill();
                // Fires only while grounded, with a signature skill that reports itself ready and
                // its slot's button held (slot 2 reads "Skill2"), when the player is not already
                // in that skill or in a blocking state.
                if (!airborneStat.CurrentValue && overdriveSkillRef != null && overdriveSkillRef.IsOverdriveReady() &&
                    inputDevice.GetButton("Skill" + overdriveSkillRef.skillSlot) &&
                    fsm.currentStateName != overdriveSkillRef.skillID && fsm.currentStateName != "Dead" &&
                    fsm.currentStateName != "Fall" && fsm.currentStateName != "Frozen" &&
                    fsm.currentStateName != "Paused" && fsm.currentStateName != "TeleToLoc")
                {
                    // Heal mode spends the whole meter on a heal instead of the skill. The empty
                    // branch fires next frame and announces with timedOut false.
                    if(overdriveHealsInstead.CurrentValue)
                    {
                        OverdriveProgress = overdriveMinValue;

                        overdriveTimedOut = false;


                        SoundManager.PlayAudio("PlayerOverdriveExpire");

                        health.RestoreHealth(Mathf.CeilToInt(health.healthStat.ModifiedValue * overdriveHealValue), true, true, false);
                        SoundManager.PlayAudio("Powerup");
                        Instantiate(HealthPowerup.EffectPrefab, transform.position, Quaternion.identity, transform);
                        return;
                    }
                    else
                    {
                        // Time freeze, a 0.25 invulnerability window and the ultimate flag come
                        // before the state change is queued. The tracking block then follows that
                        // state.
                        TimeScaleController.StandardFreezeIntoEaseOutTimeScale();
                        health.SetInvulnerabilityDuration(overdriveInvincibleTime);
                        overdriveEffects.Burst(40, false, true, true);
                        dustEmitter.EmitCircle(80, 1.5f, 22); // Shader doesn't show up immediately? Use dust instead :V
                        overdriveSkillRef.isUltimate = true;
                        fsm.QueueChangeState(overdriveSkillRef.skillID);
                        CameraController.ShakeCamera(1);

                        // Double mode spends nothing on its first use and only pauses decay. A
                        // second use, or any use without the stat, empties the meter.
                        if (overdriveDoubleStat.CurrentValue && !overdriveDoubleUsed)
                        {
                            overdriveDoubleUsed = true;
                            odPauseStopwatch.IsRunning = true;
                        }
                        else
                        {
                            OverdriveProgress = overdriveMinValue;
                            overdriveTimedOut = false;
                        }
                    }

                }
            }
        }

        // Decrement the progress if it's not in the pause state.
        if (!odPauseStopwatch.IsRunning && overdriveValue > overdriveMinValue)
        {
            // Example: at the build rate 4.5 and deltaTime 0.02, each frame removes 0.09. The
            // clamp stops the meter at 0.01.
            OverdriveProgress -= Time.deltaTime * curOverdriveDecayRate.CurrentValue;
        }
    }

    /// <summary>
    /// Returns the lowest null slot index, or -1 when every slot is full or no slot array exists
    /// yet.
    /// </summary>
    public int GetEmptySkillSlot()
    {
        if (assignedSkills != null)
        {
            for (int i = 0; i < maxSkillCount; i++)
            {
                if (assignedSkills[i] == null)
                {
                    return i;
                }
            }
        }
		return -1;
	}

    public static bool AllPlayersHaveSkill(string skillID)
    {
        // Null entries are skipped. An empty player list yields true.
        foreach(Player player in GameController.activePlayers)
        {
            if(player != null && !player.HasSkill(skillID))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// True only when every active player has a state for this ID in skillsDict, whether or not it
    /// is assigned to a slot. It is also true with no active players.
    /// </summary>
    public static bool SkillStateExists(string skillID)
    {
        foreach(Player player in GameController.activePlayers)
        {
            if(!player.skillsDict.ContainsKey(skillID))
            {
                return false;
            }
        }

        return true;
    }

	public bool HasSkill(string ID){
        // Counts assigned slots and the stock skill. Skills that are only in skillsDict do not
        // count.
        return GetAssignedSkill(ID) != null || (stockSkill != null && stockSkill.skillID == ID);
    }

    public SkillState GetSkill (string ID){
        // Null for unknown IDs instead of throwing.
        return skillsDict.ContainsKey(ID) ? skillsDict[ID] : null;
	}

	/// <summary>
	/// Scans the slots in order and returns the first basic skill. The dash and signature lookups
	/// below work the same way.
	/// </summary>
	public SkillState GetBasicSkill(){
        if (assignedSkills != null)
        {
            for (int i = 0; i < maxSkillCount; i++)
            {
                if (assignedSkills[i] == null)
                {
                    continue;
                }
                if (assignedSkills[i].isBasic)
                {
                    return assignedSkills[i];
                }
            }
        }

		return null;
	}

	public SkillState GetDashSkill(){
        if (assignedSkills != null)
        {
            for (int i = 0; i < maxSkillCount; i++)
            {
                if (assignedSkills[i] == null)
                {
                    continue;
                }

                if(assignedSkills[i].isDash)
                {
                    return assignedSkills[i];
                }
            }
        }

		return null;
	}

	/// <summary>
	/// HandleOverdrive calls this every frame while ready, so the first signature skill by slot
	/// order is the one overdrive triggers.
	/// </summary>
	public SkillState GetSignatureSkill(){
        if (assignedSkills != null)
        {
            for (int i = 0; i < maxSkillCount; i++)
            {
                if(assignedSkills[i] == null)
                {
                    continue;
                }

                if(assignedSkills[i].isSignature)
                {
                    return assignedSkills[i];
                }
            }
        }

        return null;
	}

    /// <summary>
    /// "Standard" means not basic, not dash and not signature. Returns the lowest-indexed match.
    /// </summary>
    public SkillState GetAnyStandardSkill()
    {
        if (assignedSkills != null)
        {
            for (int i = 0; i < maxSkillCount; i++)
            {
                if (assignedSkills[i] == null)
                {
                    continue;
                }
                if (!assignedSkills[i].isBasic && !assignedSkills[i].isDash && !assignedSkills[i].isSignature)
                {
                    return assignedSkills[i];
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Unlike the other lookups, the stock skill joins the pool. With two standard slots plus a
    /// stock skill, each has a 1 in 3 chance, since the int Random.Range excludes its maximum.
    /// </summary>
    public SkillState GetRandomStandardSkill()
    {
        SkillState skill;
        List<SkillState> stateList = new List<SkillState>();

        for (int i = 0; i < maxSkillCount; i++)
        {
            skill = assignedSkills[i];

            if (skill == null)
            {
                continue;
            }
            if (!skill.isBasic && !skill.isDash && !skill.isSignature)
            {
                stateList.Add(skill);
            }
        }

        if(stockSkill != null)
        {
            stateList.Add(stockSkill);
        }

        return stateList[UnityEngine.Random.Range(0, stateList.Count)];
    }

	/// <summary>
	/// Searches the slots only, returning the first match by ID. The stock skill is not checked
	/// here.
	/// </summary>
	public SkillState GetAssignedSkill(string ID){
        if (assignedSkills != null)
        {
            for (int i = 0; i < maxSkillCount; i++)
            {
                if (assignedSkills[i] != null)
                {
                    if (assignedSkills[i].skillID == ID)
                    {
                        return assignedSkills[i];
                    }
                }
            }
        }
		return null;
	}

    #region Outfit
    /// <summary>
    /// Returns false when the resolved outfit is unavailable. By then only the speaker entry has
    /// been written, and the outfit is left unchanged.
    /// </summary>
    public bool EquipOutfit(string newOutfitID)
    {
        DialogManager.speakerDict[skillCategory] = new DialogSpeakerInfo(
            skillCategory, playerData.name, "#FFFFFF", null, "Player", string.Empty, null, "GrayPanelUnfilled", string.Empty, null, outfitColorIndex);

        // "default" maps to an outfit by playerID. A requested outfit in use by another player
        // falls back to whichever of the two base outfits is free. If both are taken, the request
        // stands.
        if (newOutfitID == "default")
        {
            newOutfitID = playerID == 0 ? "Hope" : "Patience";
        }
        else if (Outfit.OutfitIsInUse(newOutfitID, playerID))
        {
            if (!Outfit.OutfitIsInUse("Hope", playerID))
            {
                newOutfitID = "Hope";
            }
            else if (!Outfit.OutfitIsInUse("Patience", playerID))
            {
                newOutfitID = "Patience";
            }
        }


        if (!Outfit.OutfitIsAvailable(newOutfitID))
        {
            return false;
        }

        if (outfitEquipEventHandlers != null)
        {
            // Handlers receive the outfit being replaced, since outfitID is only updated further
            // down.
            outfitEquipEventHandlers(this, outfitID);
        }

		// The old outfit is unequipped first, so both never hold their equip status at once.
		if (Outfit.GetAvailableOutfit(outfitID) != null) {
			Outfit.GetAvailableOutfit(outfitID).SetEquipStatus(this, false);
		}

        // Equip the curse data of the new outfit
        Outfit.GetAvailableOutfit(newOutfitID).SetEquipStatus(this, true);

        outfitID = newOutfitID;
        outfitColorIndex = Outfit.GetAvailableOutfit(newOutfitID).outfitColorIndex;

        // Reads the renderer's material again here, and that one gets the palette index.
        // OverdriveEffects took spriteMaterial when it was initialized in Start.
        spriteMaterial = spriteRenderer.material;
        spriteMaterial.SetFloat("_PaletteIndex", outfitColorIndex);

        // Get a color for the cape.
        capeColor = ((Texture2D)spriteMaterial.GetTexture("_Palette")).GetPixel(
            Mathf.CeilToInt(spriteMaterial.GetTexture("_Palette").width * 0.5625f),
            Mathf.CeilToInt(spriteMaterial.GetTexture("_Palette").height  * (float)outfitColorIndex/ spriteMaterial.GetFloat("_PaletteCount")));

        // The marker uses the cape color with alpha set to odPauseValue, 0.75.
        playerMarker.Initialize(this, new Color(capeColor.r, capeColor.g, capeColor.b, odPauseValue));
        playerMarker.Activate();

        playerMinimapPortrait.Initialize(transform, capeColor);

        // Registered a second time so the speaker entry carries the newly equipped outfit's color
        // index.
        DialogManager.speakerDict[skillCategory] = new DialogSpeakerInfo(
            skillCategory, playerData.name, "#ffffff", null, "Player", string.Empty, null, "GrayPanelUnfilled", string.Empty, null, outfitColorIndex);

        statusBar = PlayerStatusBar.ClaimPlayerStatusBar(this);
        return true;
    }
    #endregion

    #region Designated Item
    [HideInInspector]
    public string designatedItemID = "default";

    public string outfitID = "default";
    /// <summary>
    /// An empty ID uses the name saved for this player. A null, empty, "default", unknown or cursed
    /// result falls back to the global starting item. The chosen item is then added to the
    /// inventory.
    /// </summary>
    public void GiveDesignatedItem(string givenID = "")
    {
        if (givenID == string.Empty)
        {
            designatedItemID = GameDataManager.gameData.GetPlayerData(playerID).designatedItemName;
        }
        else
        {
            designatedItemID = givenID;
        }

        if (designatedItemID == null || designatedItemID == string.Empty || designatedItemID == "default" || 
            !LootManager.completeItemDict.ContainsKey(designatedItemID) || LootManager.completeItemDict[designatedItemID].isCursed)
        {
            designatedItemID = Globals.startingItemID;
        }

        inventory.AddItem(designatedItemID, false);
    }
    #endregion
}
