/*
 * Keeps one controller alive across scene loads and holds, in static fields, the game's shared
 * state: player and entity lists, stage and tier counters, timers, difficulty, and references to
 * UI and service objects. Awake loads the asset bundle, settings and saved data, then builds core
 * objects at once and secondary objects and effect pools through coroutines that set three loaded
 * flags. A level change calls LoadLevel twice: the first call queues the name and shows the
 * loading screen, and Update repeats the call after a short frame countdown to reset or carry over
 * run state and load the scene. OnLevelWasLoaded then places the camera and players and either
 * starts generation or waits for the flags.
 */
using Chaos;
using Chaos.ListExtensions;
using InControl;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;

// Class for the Game Scene aspects of the game, like starting matches, pausing, or just whatever to do with the "battle" of the game
public class GameController : MonoBehaviour {
  // Inner classes
  public delegate void LevelLoadEventHandler(string nextLevel, string prevLevelName);
  /// <summary>
  /// Signature of the callbacks that LoadLevel invokes through runResetEventHandlers when a run is
  /// wiped. This happens on the reset branch for every target except Epilogue.
  /// </summary>
  public delegate void RunResetEvent();

  // Static references
  private static GameController instance;
  /// <summary>
  /// Set by the first Awake to run. Later copies destroy themselves, so this points at the one
  /// controller kept across scene loads.
  /// </summary>
  public static GameController Instance {
    get { return instance; }
  }

  /// <summary>
  /// Read only when playerScripts is first created, so changing it later does not resize that
  /// array. Start and LoadLevel index slots 0 and 1 directly.
  /// </summary>
  public static int                   maxPlayerCount = 2;
  /// <summary>
  /// One entry per player slot. A non-null entry marks that slot as joined when Start or LoadLevel
  /// computes p1Joined and p2Joined.
  /// </summary>
  public static Player[]              playerScripts;
  /// <summary>
  /// Starts as an empty array, so every loop over it in this class runs zero times instead of
  /// throwing before any player exists. Several checks treat an empty array as being outside a
  /// level.
  /// </summary>
  public static Player[]              activePlayers = new Player[0];
  /// <summary>
  /// These lists are created once in InitEntityLists and emptied, not replaced, when a level load
  /// is requested. A reference taken earlier therefore still sees the current contents.
  /// </summary>
  public static List<GameObject>      players;
  public static List<GameObject>      ghosts;
  public static List<GameObject>      allies;
  public static List<GameObject>      enemies;
  public static List<GameObject>      bosses;
  /// <summary>
  /// Receives each active player carried into a non-reset level and is cleared on the next load
  /// request.
  /// </summary>
  private static List<Player>         previousPlayers;
  /// <summary>
  /// Read from Application.loadedLevelName during the second pass of LoadLevel, before the new
  /// scene loads, so it names the scene being left.
  /// </summary>
  public static string                prevLevelName;
  /// <summary>
  /// Non-empty only between the two passes of LoadLevel. An empty value is what makes the next
  /// LoadLevel call a first pass.
  /// </summary>
  public static string                queuedLevelName;
  /// <summary>
  /// Set only when entering a level whose name is in levelNameList, so boss and other scenes leave
  /// the last tier name in place.
  /// </summary>
  public static string                lastTierName = string.Empty;
  public static string                currentLevelName = string.Empty;
  /// <summary>
  /// Start sets the countdown length to 2. LoadLevel copies it into curSkipLevelLoadFrame, and
  /// Update decrements that once per frame until the queued load runs.
  /// </summary>
  public static int                   skipLevelLoadFrames;
  public static int                   curSkipLevelLoadFrame;
  /// <summary>
  /// Every ClearLevelStats call zeroes the per-level counters. The totals are zeroed only when it
  /// is called with fullReset.
  /// </summary>
  public static int                   levelGold = 0;
  public static int                   totalGold = 0;
  public static int                   levelPlat = 0;
  public static int                   totalPlat = 0;
  public static float                 levelTime = 0.00f;
  /// <summary>
  /// Copy of totalTime, taken when the Ending level loads.
  /// </summary>
  public static float                 lastTotalTime = 0.00f;
  public static float                 totalTime = 0.00f;
  public static float                 timeSinceLastTimeSave = 0.00f;
  /// <summary>
  /// While true, HandleTimeUpdate leaves all three timers unchanged.
  /// </summary>
  public static bool                  pauseTimer;
  /// <summary>
  /// Recomputed on every scene load. FixedUpdate advances the timers only while it is true.
  /// </summary>
  private bool                        inGameScene = false;

  /// <summary>
  /// Added to tierCount to form CurrentDifficulty. The debug key 1 sets it to 10.
  /// </summary>
  public static int baseDifficulty = 0;
  public static int stageCount = 0;
  public const int stagesPerTier = 1;
  public static int tierCount = 0;
  public static int maxTierCount = 3;
  /// <summary>
  /// Example: tierCount 1 with baseDifficulty 0 gives 1, which LoadLevel turns into an enemy health
  /// add of 1 * 20 - 10 = 10.
  /// </summary>
  public static int CurrentDifficulty { get { return tierCount + baseDifficulty; } }
  
  /// <summary>
  /// The tier is shown one-based and the stage as counted: tierCount 0 with stageCount 1 yields the
  /// localized title followed by 1-1.
  /// </summary>
  public static string stageTitle {
    get { return TextManager.GetUIText("gameController-stageTitle") + " " + (tierCount + 1) + "-" + stageCount; }
  }

  /// <summary>
  /// These references are filled while dependencies load, with optionsMenu taken from a child of
  /// GameUI. The exception is cameraController, which Start reads from the main camera.
  /// </summary>
  public static SoundManager         soundManager;
  public static CameraController     cameraController;
  public static ItemSpawner          itemSpawner;
  public static LevelSummary         levelSummary;
  public static LoadingScreen        loadingScreen;
  public static SkillStoreUI         skillStoreUI;
  public static CharacterSelectUI    characterSelectUI;
  public static ChaosMouseCursor     mouseCursor;
  public static StageTitleUI         stageTitleUI;
  public static GameUI               gameUI;
  public static DebugMenu            debugMenu;
  public static OptionsMenu          optionsMenu;
  public static Minimap              minimap;
  public static MinimapFullscreen    minimapFullscreen;
  public static UnlockNotifier       unlockNotifier;
  public static OverlayEffects       overlayEffects;
  public static PlayerStatusBar[]    playerStatusBars;
  public static Compass              compass;
  public static InControlManager     inControlManager;

  public static bool hideUI;
  public static bool pausePressed = false; // Due to Input Manager, if you unpause with the pause button, it's pressed down once again on the next frame, which then pauses the game again.
  /// <summary>
  /// Set by Update when a release of Menu or Cancel should unpause. The next Update toggles the
  /// pause and skips input handling for that frame.
  /// </summary>
  public static bool pauseQueued = false;
  /// <summary>
  /// Set when focus is lost while the loading screen is up. Update applies the pause once loading
  /// ends, and regaining focus before then cancels it.
  /// </summary>
  public static bool loadingPauseQueued = false;
  /// <summary>
  /// When true, each real level load clears the camera's movement locks and tracking overrides.
  /// </summary>
  public static bool resetCameraOnLoadLevel = true;
  public static bool resetGameDataQueued = false;
  public static bool pvp = false;
  /// <summary>
  /// Copied into LootManager.SetCoopGoldMod on carry-over loads. It also selects which ResetPlayer
  /// call a player at zero health gets.
  /// </summary>
  public static bool coopOn = false;
  public static bool p1Joined = false;
  public static bool p2Joined = false;
  public static bool pvpOn {
    get { return pvp; }
  }

  /// <summary>
  /// Maps each tier name to its boss scene. DisplayLoadingScreen matches scene names against the
  /// values.
  /// </summary>
  public static Dictionary<string, string>    bossLevelNameDict = new Dictionary<string, string> { { "Ice", "IceBossLevel" }, { "Earth", "EarthBossLevel" }, { "Fire", "FireBossLevel" } };
  /// <summary>
  /// Tier order for the run. NextLevelName reads the first element, and its setter reorders this
  /// list in place.
  /// </summary>
  public static List<string>                  levelNameList = new List<string> { "Ice", "Earth", "Fire" };
  public static string                        NextLevelName { 
    get { return levelNameList[0]; }
    set {
      // The setter shuffles first, then moves the given name to the front if the list holds it.
      // Example: setting Fire on Ice, Earth, Fire puts Fire at index 0 with the other two in
      // random order. An empty or unknown value leaves the shuffled order.
      levelNameList.Shuffle();

      if (value != string.Empty && levelNameList.Contains(value)) {
        levelNameList.Remove(value);
        levelNameList.Insert(0, value);
      }
      // Each time, the progress board is told to rebuild its tier order. The null checks let the
      // setter run before the loading screen exists, as in Awake.
      if (loadingScreen != null && loadingScreen.gameProgressBoard != null) {
        loadingScreen.gameProgressBoard.InitializeTierOrders();
      }
    }
  }

  /// <summary>
  /// Replaced on each scene load when an object named StageLight is found; otherwise the previous
  /// value is kept.
  /// </summary>
  public static Light stageLight = null;


  public static bool useSteamManager = false;

  // Variables for handling if dependencies are loaded or not (used for async loading)
  public static bool coreDependenciesLoaded = false;
  /// <summary>
  /// The dependency loaders set these flags, and WaitForDependiesToLoad polls all three before the
  /// loading screen fades out.
  /// </summary>
  public static bool secondaryDependenciesLoaded = false;
  public static bool effectsPoolsLoaded = false;

  /// <summary>
  /// Multicast callbacks invoked in the second pass of LoadLevel with the new and previous level
  /// names. They run just before Application.LoadLevel, while the old scene is still loaded.
  /// </summary>
  public static LevelLoadEventHandler levelLoadEventHandlers;
  public static RunResetEvent runResetEventHandlers;

  // Returning Hub trackers
  public static bool resetHubVars;

  // This runs right away, before Start()
  private void Awake() {
    // If the instance reference is not null and not this instance, then destroy this immediately and return to avoid more errors.
    if ((instance != null) && (instance != this)) {
      // Destroy is deferred to the end of the frame, so this copy can still receive callbacks.
      // OnLevelWasLoaded repeats the instance check and returns early for such a copy.
      GameObject.Destroy(gameObject);

      return;
    }

    // Set the instance as this.
    instance = this;

    // This makes Unity not destroy this object when new scenes are loaded.
    DontDestroyOnLoad(gameObject);

    // Load the chaos asset bundle (for now this is the only place it can load)
    if (!ChaosBundle.bundleLoaded) {
      // The bundle must be loaded before InitializeScene, because InstantiateIfNotPresent takes
      // every prefab from ChaosBundle.
      ChaosBundle.LoadBundle();
    }

    // Initialize Stopwatch and start it
    ChaosStopwatch.InitStopwatch();

    // Try to load game settings before loading anything else
    GameDataManager.LoadSettings();

    // Try to load anything that is saved
    GameDataManager.Load();

    // Instantiate objects that should always be present
    InitData();
    // Lists are created only where still null, so any that already exist keep their contents.
    InitEntityLists();
    // Runs after GameDataManager.LoadSettings because LoadCoreDependencies reads the language from
    // gameSettings.
    InitializeScene();
    Chaos.ChaosDeviceProfiles.InitializeChaosDeviceProfiles();

    LootManager.Initialize();

    ChaosCollisions.InitializeLayermasks();

    GOGManager.Init();

    // Just cleanup this static var
    NextLevelName = string.Empty;
  }

  // Use this for initialization
  void Start() {
    // Clearing the queue makes the first LoadLevel call a first pass.
    queuedLevelName = string.Empty;

    curSkipLevelLoadFrame = 0;
    // With a value of 2, a queued load runs on the third Update after the request: the countdown
    // goes from 2 to 1, then 1 to 0, and the next frame loads.
    skipLevelLoadFrames = 2;

    // These checks only set the flags to true. An empty slot leaves whatever value the flag
    // already had.
    if (playerScripts[0] != null)
      p1Joined = true;
    if (playerScripts[1] != null)
      p2Joined = true;

    // Requires a camera tagged MainCamera, because Camera.main is dereferenced directly.
    cameraController = Camera.main.GetComponent<CameraController>();

    TextManager.SetAllUITexts();
  }

  /// <summary>
  /// For each active player's skill category, adds or removes targets on every skill level. Any
  /// level that targets EnemyHurtBox or EnemyFloorContact also gets AllyHurtBox or AllyFloorContact
  /// while pvp is on.
  /// </summary>
  public static void TogglePvpMode(bool pvpStatus) {
    pvp = pvpStatus;

    int maxLevel = SkillStats.maxSkillLevel;
    string playerHurtBoxName = "AllyHurtBox";
    string playerFloorContactName = "AllyFloorContact";

    if (pvp) {
      foreach (Player player in activePlayers) {
        foreach (KeyValuePair<string, StatData> skillPair in StatManager.data["Skills"][player.skillCategory]) {
          // Levels run from 0 to maxSkillLevel inclusive, so a maximum of 3 updates four entries
          // per skill.
          for (int i = 0; i <= maxLevel; i++) {
            List<string> targetsList = skillPair.Value.GetValue<List<string>>("targetNames", i);
            // The Contains checks stop the ally targets from being added twice when PvP is
            // switched on again.
            if (targetsList.Contains("EnemyHurtBox") && !targetsList.Contains(playerHurtBoxName)) {
              targetsList.Add(playerHurtBoxName);
            }
            if (targetsList.Contains("EnemyFloorContact") && !targetsList.Contains(playerFloorContactName)) {
              targetsList.Add(playerFloorContactName);
            }
          }
        }
      }
    } else {
      foreach (Player player in activePlayers) {
        foreach (KeyValuePair<string, StatData> skillPair in StatManager.data["Skills"][player.skillCategory]) {
          for (int i = 0; i <= maxLevel; i++) {
            var targetsList = skillPair.Value.GetValue<List<string>>("targetNames", i);
            // List.Remove returns false and changes nothing when the name is absent, so switching
            // PvP off twice has no further effect.
            targetsList.Remove(playerHurtBoxName);
            targetsList.Remove(playerFloorContactName);
          }
        }
      }
    }
  }
  
  // Used when loading levels
  public static void DisplayLoadingScreen(string levelName) {
    // Players are paused and hidden before the loading screen appears.
    PauseAllPlayers(true);
    
    foreach(Player script in activePlayers)
      script.Hide();

    // Tier scenes, boss scenes and any name containing FinalBoss get Enable with no argument and
    // blank texts. Credits and PlayerRoomTutorial get Enable(false) with blank texts. Every other
    // scene gets Enable(false) with the localized loading prompt.
    if (NextLevelLoader.InTierScene(levelName) || bossLevelNameDict.Values.Contains(levelName) || levelName.Contains("FinalBoss")) {
      // Disable text in bottom left for all levels for now.
      loadingScreen.SetPromptText(string.Empty);
      loadingScreen.SetProgressText(string.Empty);

      loadingScreen.Enable();
    } else if (levelName == "Credits" || levelName == "PlayerRoomTutorial") { // Credits handles their own spinners or whatever
      loadingScreen.SetPromptText(string.Empty);
      loadingScreen.SetProgressText(string.Empty);
      
      loadingScreen.Enable(false);
    } else { // Default
      loadingScreen.SetPromptText(TextManager.GetUIText("loadingScreen-loading"));
      loadingScreen.SetProgressText(string.Empty);

      loadingScreen.Enable(false);
    }
  }

  // Quit and save
  public static void Quit() {
    // Saving comes first because Kill ends the process at once. Unity's shutdown, including
    // OnApplicationQuit, does not run on this path.
    GameDataManager.Save(true);
    
    System.Diagnostics.Process.GetCurrentProcess().Kill(); // Force close using kill!!
  }

  // Is the method of loading levels
  public static void LoadLevel(string givenLevelName) {
    // Queued
    if (queuedLevelName == string.Empty) {
      // First pass. Only one request can be pending: while a name is queued, any further LoadLevel
      // call goes straight to the real load with its own name.
      curSkipLevelLoadFrame = skipLevelLoadFrames;
      queuedLevelName = givenLevelName;
      // The loading screen is shown now, so it is visible during the frame countdown before the
      // scene changes.
      DisplayLoadingScreen(givenLevelName);

      // Clear variables
      players.Clear();
      ghosts.Clear();
      allies.Clear();
      enemies.Clear();
      bosses.Clear();
      previousPlayers.Clear();
      // Resets each active player's per-level stats and the level gold, plat and time. The run
      // totals are kept because fullReset defaults to false.
      ClearLevelStats();
      if (itemSpawner != null) {
        itemSpawner.Reset();
      }

      // Stop here, because level is not actually loading yet.
      // Player's are registered to be destroyed when the scene actually loads.
      return;
    }

    // Set Previous Level
    prevLevelName = Application.loadedLevelName;

    // From here on this is the second pass, reached when Update sees the queued name with the
    // countdown at zero.
    if (overlayEffects != null) {
      overlayEffects.anim.Play("Hidden");
    }

    NextLevelLoader.SetLevelInfo(givenLevelName);

    // Any open dialog is closed before the scene switches.
    GameUI.dialogManager.Deactivate();
    // The money display is turned off only for Tutorial and Epilogue.
    GameUI.SetMoneyStatus(givenLevelName != "Tutorial" && givenLevelName != "Epilogue");

    // PauseAllPlayers defaults to true, so players stay in the Paused state through the load.
    PauseAllPlayers();

    // If not loading the general "Hub", force save
    GameDataManager.Save(true, prevLevelName == "PlayerRoom");

    // Request load
    queuedLevelName = string.Empty;
    // Clearing the queue here lets the next LoadLevel call start a fresh first pass.
    curSkipLevelLoadFrame = 0;

    // Store and loot spawn tracking is reset on every level change, whether or not the run resets.
    SkillStoreItem.ResetSpawnedSkills();
    ItemStoreItem.ResetSpawnedItems();
    LootManager.Reset();

    if (resetCameraOnLoadLevel) {
      cameraController.vertMoveOnly = false;
      cameraController.horiMoveOnly = false;
      cameraController.overrideCameraUpdate = false;
      cameraController.disablePlayerTracking = false;
      cameraController.lockToSpawnPos = false;
    }

    Outfit.UpdateStarterOutfits(givenLevelName);

    // Clear variables between runs
    if (givenLevelName == "InitialLoad" || givenLevelName == "TitleScreen" || (givenLevelName == "PlayerRoom" && prevLevelName != "Hub") || givenLevelName == "Tutorial" || givenLevelName == "PlayerRoomTutorial" || givenLevelName == "Epilogue") {
      // Destroy previous players' game objects
      foreach (Player player in activePlayers) {
        // Reset branch, taken for InitialLoad, TitleScreen, Tutorial, PlayerRoomTutorial and
        // Epilogue, and for PlayerRoom unless the previous level was Hub. DestroyImmediate removes
        // the old player objects now rather than at the end of the frame.
        DestroyImmediate(player.gameObject);
      }
      p1Joined = false;
      p2Joined = false;

      Level.resetUsedRooms = true;
      HealStoreItem.healBuyCount = 0;
      SkillStoreItem.empoweredBuyCount = 0;

      // The gold balance is zeroed only when a wallet exists.
      if (Player.goldWallet != null) {
        Player.goldWallet.balance = 0;
      }

      // Epilogue keeps the stage and tier counts, the tier order and the run data. Only the other
      // reset targets start over here.
      if (givenLevelName != "Epilogue") {
        stageCount = 0;
        tierCount = 0;
        // Assigning an empty value reshuffles levelNameList, which gives a new random tier order.
        NextLevelName = string.Empty;

        RunData.Reset();

        if (runResetEventHandlers != null) {
          runResetEventHandlers();
        }

        MomentsManager.Reset();
      }

      // The enemy health modifiers return to zero on every reset target, Epilogue included.
      Enemy.GlobalHealthAddMod.modValue = 0;
      Enemy.GlobalHealthMultiMod.modValue = 0;
      resetHubVars = true;
    } else { // Loading into a Tier with players from a previous level
      // Carry-over branch: players from the previous scene are registered again and reset for the
      // new one.
      characterSelectUI.Disable();

      // Assign players for new scene
      p1Joined = (playerScripts[0] != null);
      p2Joined = (playerScripts[1] != null);

      if (Globals.InGameScene(givenLevelName)) {
        // Each load into a game scene counts one stage.
        stageCount++;
        // The enemy health add is CurrentDifficulty * 20 - 10, capped at 50. Difficulty 0 gives
        // -10, 1 gives 10, 2 gives 30, and 3 or more gives 50.
        Enemy.GlobalHealthAddMod.modValue = Mathf.Min(CurrentDifficulty * 20 - 10, 50);

        if (levelNameList.Contains(givenLevelName)) {
          lastTierName = givenLevelName;
        }
      }

      // Used to set pickups that give gold for the given level
      LootManager.SetCoopGoldMod = coopOn;

      // Boss and ending scenes put the camera at Vector3.up with vertical-only movement and set
      // each player's origin to zero.
      bool setCenter = givenLevelName.Contains("BossLevel") || givenLevelName.Contains("Ending");
      if (setCenter) {
        cameraController.transform.position = Vector3.up;
        cameraController.VertMoveOnly = true;
      }

      foreach (Player player in activePlayers) {
        previousPlayers.Add(player);
        player.RegisterPlayer();

        if (setCenter) {
          player.myOrigin = Vector3.zero;
        }

        // Reset checkpoint
        player.lastCheckpoint = Vector2.zero;

        // If player unjoined limbo, this does a special reset before re-adding
        if (player.health.healthStat.CurrentValue <= 0) {
          // A player at zero or less health gets a different ResetPlayer call in coop than in
          // solo, and only the coop call passes the extra 0.15. Living players get the
          // single-argument reset.
          if (coopOn) {
            player.ResetPlayer(true, false, true, true, 0.15f);
          } else {
            player.ResetPlayer(true, true, false, true);
          }
        } else {
          player.ResetPlayer(true);
        }

        player.Hide();

        // Teleport Player to Spawn if not in the same level
        if (prevLevelName != givenLevelName) {
          // Reloading the same level keeps the current positions, though OnLevelWasLoaded may
          // still move players to a PlayerSpawnArea.
          player.transform.position = Vector3.zero;
        }
        player.overheadPrompt.HidePrompt();
      }

      // resetHubVars keeps its value when entering Hub, and every other carry-over scene clears
      // it. RunData.InitRun is called for every scene except Hub and PlayerRoom.
      if (givenLevelName != "Hub") {
        resetHubVars = false;

        if (givenLevelName != "PlayerRoom") {
          RunData.InitRun();
        }
      }
    
  if (Globals.InGameScene(givenLevelName)) { // Achievement Tracking
        AchievementManager.UnlockAchievement(Achievement.StartCoopRun);
      }
    }

    // Ending (if you beat the game!)
    if (givenLevelName == "Ending") {
      RunData.EndRun();
      // The credits after a won run lead to its summary and the epilogue, not the title screen.
      Credits.transitionToTitle = false;

      // 60 * 25 = 1500 seconds of totalTime, which only FixedUpdate accumulates.
      if (totalTime < (60.0f * 25)) { // 25 Minutes
        AchievementManager.UnlockAchievement(Achievement.SpeedRun, true);
      }

      lastTotalTime = totalTime;
    }

    // Ensure players collidable when they should be
    foreach (Player player in activePlayers) {
      // Runs after both branches and re-enables the hurt box of every player that has one.
      if (player != null && player.hurtBoxObj != null) {
        player.hurtBoxObj.SetActive(true);
      }
    }

    if (levelLoadEventHandlers != null) {
      levelLoadEventHandlers(givenLevelName, prevLevelName);
    }

    // Updated just before the load, so Update's Credits check sees the target name while it loads.
    currentLevelName = givenLevelName;
    Application.LoadLevel(givenLevelName);
  }

  /// <summary>
  /// Unity calls this after each scene load. Because the controller is kept with DontDestroyOnLoad,
  /// it runs for every scene after the first.
  /// </summary>
  void OnLevelWasLoaded(int level) {
    // Check if game controller wasn't suppose to be destroyed, in which case we want to ignore this
    if (instance != null && instance != this) {
      return;
    }

    // Render settings belong to each scene, so the saved brightness is applied again, scaling
    // white, on every load.
    RenderSettings.ambientLight = GameDataManager.gameSettings.brightness * Color.white;

    // Decided once per load from the new scene's name, for the timer check in FixedUpdate.
    inGameScene = Globals.InGameScene(Application.loadedLevelName);

    // Temp fix
    foreach (Player player in activePlayers) {
      player.fall.ignoreFall.RemoveMod("LevelLoad");
    }

    // Center Camera
    if (cameraController != null) {
      // A CameraSpawnArea object in the scene takes priority over the controller's stored
      // spawnPos.
      GameObject cameraSpawnArea = GameObject.Find("CameraSpawnArea");
      if (cameraSpawnArea != null) {
        cameraController.transform.position = cameraSpawnArea.transform.position;
      } else {
        cameraController.transform.position = cameraController.spawnPos;
      }
    }
    
    GameObject newStageLight = GameObject.Find("StageLight");
    if (newStageLight != null) {
      stageLight = newStageLight.GetComponent<Light>();
    }

    // Center players in spawn area
    GameObject playerSpawnArea = GameObject.Find("PlayerSpawnArea");
    // When a PlayerSpawnArea exists, every player is placed on the same point. Otherwise players
    // keep the positions LoadLevel left them at.
    if (playerSpawnArea != null) {
      foreach (Player player in activePlayers) {
        player.transform.position = playerSpawnArea.transform.position;
      }
    }

    // If the scene we load is a game tier, generate the level
    if (NextLevelLoader.InTierScene(string.Empty)) {
      // Tier scenes hand off to the level generator coroutine and return without fading the
      // loading screen here.
      StartCoroutine(LevelGenerator.Generate(this));
      return;
    }

    // TitleScreen fades out at once without waiting. Every other non-tier scene waits for the
    // three loaded flags.
    if (Application.loadedLevelName == "TitleScreen") {
      loadingScreen.FadeOut();

      return;
    } else {
      StartCoroutine(WaitForDependiesToLoad());

      return;
    }
  }

  IEnumerator WaitForDependiesToLoad() {
    // Wait until pool objects are ready, primarily used mainly for bosses and their pool objects
    while (!coreDependenciesLoaded || !secondaryDependenciesLoaded || !effectsPoolsLoaded) {
      // Checks once per frame, and the loading screen stays up until all three flags are true.
      yield return null;
    }

    loadingScreen.FadeOut();
  }

  void FixedUpdate () {
    // The stopwatch and hazard timing run in every scene; the run timers run only in game scenes.
    ChaosStopwatch.Update(Time.time);

    Hazard.HandleGlobalTime();

    // Handle Time
    if (inGameScene) {
      // Adds the fixed step once per physics tick. Ticks follow scaled time, so debug slow-down
      // also slows the timers, and a time scale of zero stops them.
      HandleTimeUpdate(Time.fixedDeltaTime);
    }
  }

  void Update () {
    // Galaxy API data is processed every frame once GOGManager reports that it is initialized.
    if (GOGManager.initialized) {
      Galaxy.Api.GalaxyInstance.ProcessData();
    }
    InitDebugOptions();
    
    // With no players and no loading screen, the character select UI is activated every frame
    // until someone joins.
    if (activePlayers.Length == 0) {
      if (!LoadingScreen.loading && characterSelectUI != null) {
        characterSelectUI.Activate();
      }
    }
    
    // If level asked to be loaded, load it on the next frame
    if (queuedLevelName != string.Empty  && curSkipLevelLoadFrame == 0) {
      // Second pass of LoadLevel. The else branch below runs the countdown while it is above zero,
      // so the countdown rests at zero once a load has run.
      LoadLevel(queuedLevelName);
    }
    else if (curSkipLevelLoadFrame > 0) {
      curSkipLevelLoadFrame--;
    }

    // A queued toggle is applied and Update returns, so no pause input is read on the frame the
    // pause changes.
    if (pauseQueued) {
      pauseQueued = false;
      GameUI.TogglePause();

      return;
    }
    else if (loadingPauseQueued && !LoadingScreen.loading) {
      loadingPauseQueued = false;
      GameUI.TogglePause();
    }

    if (!LoadingScreen.loading && currentLevelName != "Credits") { // Can pause if not loading
      // Pause
      foreach (Player player in activePlayers) {
        // While paused, a release of Menu or Cancel unpauses through pauseQueued on the next
        // frame. The release that belongs to the press which opened the pause only clears
        // pausePressed. With every player dead, this input is ignored.
        if (GameUI.pauseMenu.paused) {
          if (player.inputDevice.GetButtonUp("Menu") || player.inputDevice.GetButtonUp("Cancel")) {
            if (AllPlayersDead()) {
              return;
            }

            if (pausePressed) {
              pausePressed = false;
              return;
            } else {
              pauseQueued = true;
              pausePressed = false;

              return;
            }
          }
        }
        else {
          // Pause if the current focus is not the pause state
          if (player.inputDevice.GetButtonDown("Menu")) {
            // When not paused, a Menu press toggles the pause at once and sets pausePressed, so
            // its matching release is ignored. A keyboard player whose state is already Paused
            // does not trigger it.
            if (AllPlayersDead()) {
              return;
            }
            else if (player.fsm.currentStateName != "Paused" || !player.IsKeyboardInput) { // Pausing while in the paused state defeats the purpose of the state far too often.
              GameUI.TogglePause();

              pausePressed = true;
              return;
            }
          }
        }
      }
    }
  }

  /// <summary>
  /// Adds the delta to the level, total and since-save timers together, or to none of them while
  /// pauseTimer is set.
  /// </summary>
  void HandleTimeUpdate(float givenDeltaTime) {
    if (!pauseTimer) {
      levelTime += givenDeltaTime;
      totalTime += givenDeltaTime;
      timeSinceLastTimeSave += givenDeltaTime;
    }
  }
  
  /// <summary>
  /// Called from Update every frame. Each key acts once per press because GetKeyDown is true only
  /// on the frame it goes down.
  /// </summary>
  public void InitDebugOptions() {
    // Toggle Debug Menu
    if (!Application.loadedLevelName.Contains("SFX")) {
      // Backspace or a controller Back press toggles the debug menu, except in scenes whose name
      // contains SFX.
      if (Input.GetKeyDown(KeyCode.Backspace) || InputManager.ActiveDevice.GetControl(InputControlType.Back).WasPressed) {
        debugMenu.Toggle();
      }
    }

    // Zoom in / out
    if (Input.GetKeyDown(KeyCode.Equals)) {
      // Equals lowers CameraController.originalCameraSize by one per press and Minus raises it by
      // one, with no bounds applied here.
      CameraController.originalCameraSize--;
    }

    if (Input.GetKeyDown(KeyCode.Minus)) {
      CameraController.originalCameraSize++;
    }

    // Max Difficulty
    if (Input.GetKeyDown(KeyCode.Alpha1)) {
      // Adds 10 to CurrentDifficulty, which feeds the enemy health add on the next stage load
      // (capped at 50).
      baseDifficulty = 10;
      GameUI.BroadcastNoticeMessage("MAX DIFFICULTY!");
    }

    //Toggle God Mode
    if (Input.GetKeyDown(KeyCode.Alpha2)) {
      debugMenu.GodMode();
    }

    // Slow Down
    if (Input.GetKeyDown(KeyCode.Alpha3)) {
      // Each press steps the time scale through 1, 0.5, 0.25, 0.15 and 0.05, then back to 1. Any
      // other scale, such as one set elsewhere, also returns to 1.
      if (Time.timeScale == 1.0f) {
        Time.timeScale = 0.5f;
        GameUI.BroadcastNoticeMessage("50% Speed");
      }
      else if (Time.timeScale == 0.5f) {
        Time.timeScale = 0.25f;
        GameUI.BroadcastNoticeMessage("25% Speed");
      }
      else if (Time.timeScale == 0.25f) {
        Time.timeScale = 0.15f;
        GameUI.BroadcastNoticeMessage("15% Speed");
      }
      else if (Time.timeScale == 0.15f) {
        Time.timeScale = 0.05f;
        GameUI.BroadcastNoticeMessage("5% Speed");
      }
      else {
        GameUI.BroadcastNoticeMessage("100% Speed");
        Time.timeScale = 1.0f;
      }
    }

    // Toggle Fullscreen Minimap
    if (Input.GetKeyDown(KeyCode.Alpha4)) {
      // Toggles the fullscreen minimap off or on according to its current IsActive state.
      if (minimapFullscreen.IsActive) {
        minimapFullscreen.Disable();
      }
      else {
        minimapFullscreen.Activate();
      }
    }
  }

  /// <summary>
  /// fullReset is passed on to each player's ResetStats and also zeroes the run totals. LoadLevel
  /// uses the default of false.
  /// </summary>
  public static void ClearLevelStats(bool fullReset = false) {
    foreach (Player script in activePlayers) {
      script.stats.ResetStats(fullReset);
    }

    levelGold = 0;
    levelPlat = 0;
    levelTime = 0.00f;

    // Clears ALL data
    if (fullReset) {
      totalGold = 0;
      totalPlat = 0;
      totalTime = 0.00f;
    }
  }

  // Loading methods
  private void InitData() {
    // Player skills load under an empty key, and enemy skills under an empty key plus four named
    // keys. This happens in Awake, before TogglePvpMode can read StatManager.data.
    StatManager.LoadPlayerSkills(string.Empty);
    StatManager.LoadEnemySkills(string.Empty);

    StatManager.LoadEnemySkills("FFA");
    StatManager.LoadEnemySkills("Only");
    StatManager.LoadEnemySkills("Scaled");
    StatManager.LoadEnemySkills("AsAlly");
  }

  private void InitEntityLists() {
    // Initialize entity lists if not already done so
    if (playerScripts == null) {
      // Sized by maxPlayerCount at creation only.
      playerScripts = new Player[maxPlayerCount];
    }
    
    if (players == null) {
      players = new List<GameObject>();
    }

    if (ghosts == null) {
      ghosts = new List<GameObject>();
    }

    if (allies == null) {
      allies = new List<GameObject>();
    }

    if (enemies == null) {
      enemies = new List<GameObject>();
    }

    if (bosses == null) {
      bosses = new List<GameObject>();
    }

    if (previousPlayers == null) {
      previousPlayers = new List<Player>();
    }
  }

  /// <summary>
  /// Looks the object up by name first, so an instance already in the scene, or kept from an
  /// earlier load, is reused instead of duplicated. A new instance is renamed to gameObjName, which
  /// drops the Clone suffix Unity adds, so the next lookup finds it.
  /// </summary>
  private GameObject InstantiateIfNotPresent(string gameObjName, string resourcePath) {
    GameObject obj = GameObject.Find(gameObjName);
    if (obj != null) {
      return obj;
    }

    GameObject prefab = ChaosBundle.Get(resourcePath);
    GameObject newObj = Instantiate(prefab) as GameObject;
    newObj.name = gameObjName;

    return newObj;
  }

  /// <summary>
  /// Returns the cached reference if set. Otherwise it finds or creates the object and stores its
  /// component T in the reference, so later calls skip the scene search.
  /// </summary>
  private T InstantiateIfNotPresent<T>(ref T objRef, string gameObjName, string resourcePath) {
    if (objRef != null) {
      return objRef;
    }

    GameObject obj = InstantiateIfNotPresent(gameObjName, resourcePath) as GameObject;
    objRef = obj.GetComponent<T>();

    return objRef;
  }

  /// <summary>
  /// Runs synchronously and only once, guarded by its flag, so the core objects exist before Awake
  /// returns.
  /// </summary>
  private void LoadCoreDependencies() {
    if (coreDependenciesLoaded) {
      return;
    }

    inControlManager = InstantiateIfNotPresent("InputController",   "Assets/Prefabs/InputController.prefab").GetComponent<InControlManager>();

    InstantiateIfNotPresent(ref soundManager,              "SoundManager",        "Assets/Prefabs/SoundManager.prefab");
    // The language is set before GameUI, LoadingScreen and the other UI below are created.
    TextManager.SetLanguage(GameDataManager.gameSettings.chaosLang);

    InstantiateIfNotPresent(                               "EventSystem",         "Assets/Prefabs/UI/EventSystem.prefab");
    InstantiateIfNotPresent(ref mouseCursor,               "MouseCursor",         "Assets/Prefabs/UI/ChaosMouseCursor.prefab");
    InstantiateIfNotPresent(                               "ConfirmHandlerUI",    "Assets/Prefabs/UI/ConfirmHandlerUI.prefab");

    InstantiateIfNotPresent(ref gameUI,                    "GameUI",              "Assets/Prefabs/UI/GameUI.prefab");
    // GameUI must already exist because OptionsMenu is found as its child.
    optionsMenu = gameUI.transform.Find("OptionsMenu").GetComponent<OptionsMenu>();

    InstantiateIfNotPresent(ref loadingScreen,             "LoadingScreen",       "Assets/Prefabs/UI/LoadingScreen.prefab");

    InstantiateIfNotPresent(ref minimap,                   "MinimapCamera",       "Assets/Prefabs/Environment/MinimapCamera.prefab");
    InstantiateIfNotPresent(ref minimapFullscreen,         "MinimapFullscreenCamera", "Assets/Prefabs/Environment/MinimapFullscreenCamera.prefab");

    coreDependenciesLoaded = true;
  }

  /// <summary>
  /// When runAsync is true, each step is followed by a one-frame yield, which spreads the work over
  /// many frames. With runAsync false the body never yields, so StartCoroutine runs it to the end
  /// immediately.
  /// </summary>
  private IEnumerator LoadSecondaryDependencies(bool runAsync = true) {
    InstantiateIfNotPresent("TimeScaleController", "Assets/Prefabs/TimeScaleController.prefab");
    if (runAsync) {
      yield return null;
    }

    InstantiateIfNotPresent(ref itemSpawner,               "ItemSpawner",         "Assets/Prefabs/Items/ItemSpawner.prefab");
    if (runAsync) {
      yield return null;
    }

    InstantiateIfNotPresent(ref characterSelectUI,         "CharacterSelectUI",   "Assets/Prefabs/UI/CharacterSelectUI.prefab");
    if (runAsync) {
      yield return null;
    }

    InstantiateIfNotPresent(ref levelSummary,              "LevelSummary",        "Assets/Prefabs/UI/LevelSummary.prefab");
    if (runAsync) {
      yield return null;
    }

    InstantiateIfNotPresent(ref stageTitleUI,              "StageTitleUI",        "Assets/Prefabs/UI/StageTitleUI.prefab");
    if (runAsync) {
      yield return null;
    }

    InstantiateIfNotPresent(ref unlockNotifier,            "UnlockNotifier",      "Assets/Prefabs/UI/UnlockNotifier.prefab");
    if (runAsync) {
      yield return null;
    }

    InstantiateIfNotPresent(ref overlayEffects,            "OverlayEffects",      "Assets/Prefabs/UI/OverlayEffects.prefab");
    if (runAsync) {
      yield return null;
    }

    // Must be after GameUI initialization
    InstantiateIfNotPresent(ref compass,                   "Compass",                    "Assets/Prefabs/UI/Compass.prefab");
    if (runAsync) {
      yield return null;
    }

    PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/UI/StunRecoverEmote.prefab",          4);
    if (runAsync) {
      yield return null;
    }

    PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/UI/AlertEmote.prefab",                4);
    if (runAsync) {
      yield return null;
    }

    // Reference this to cache enemies prefabs for when an enemy is needed
    if (runAsync) {
      Dictionary<string, GameObject> tmpCache = Enemy.EnemyPrefabObjects;
    }

    // Both status bars come from the same prefab under different names. They are created only
    // while the static array is still null, so they are made once.
    if (playerStatusBars == null) {
      playerStatusBars = new PlayerStatusBar[2];

      playerStatusBars[0] = InstantiateIfNotPresent("PlayerStatusBar1",    "Assets/Prefabs/UI/PlayerStatusBar.prefab").GetComponent<PlayerStatusBar>();
      playerStatusBars[1] = InstantiateIfNotPresent("PlayerStatusBar2",    "Assets/Prefabs/UI/PlayerStatusBar.prefab").GetComponent<PlayerStatusBar>();
    }
    if (runAsync) {
      yield return null;
    }

    InstantiateIfNotPresent(ref debugMenu, "DebugMenu", "Assets/Prefabs/UI/DebugMenu.prefab");

    // The flag is set only after the last step, so WaitForDependiesToLoad keeps waiting through
    // every yield above.
    secondaryDependenciesLoaded = true;
  }

  /// <summary>
  /// Registers the effect pools with PoolManager.CreatePool, passing each prefab path and a count.
  /// It follows the same one-yield-per-step pattern as LoadSecondaryDependencies.
  /// </summary>
  private IEnumerator LoadEffectsPools(bool runAsync = true) {
    PoolManager.CreatePool<DustEmitter>("Assets/Prefabs/Effects/DustEmitter.prefab", 20);
    if (runAsync) {
      yield return null;
    }

    PoolManager.CreatePool<PowerUpEffect>("Assets/Prefabs/Effects/PowerUpEffect.prefab", 10);
    if (runAsync) {
      yield return null;
    }

    PoolManager.CreatePool<CircleOutlineEffect>("Assets/Prefabs/Effects/CircleOutlineEffect.prefab", 10);
    if (runAsync) {
      yield return null;
    }

    PoolManager.CreatePool<OverheadPrompt>("Assets/Prefabs/UI/OverheadPrompt.prefab", 10);
    if (runAsync) {
      yield return null;
    }

    PoolManager.CreatePool<SpawnPortal>(SpawnPortal.prefabPath, 20);
    if (runAsync) {
      yield return null;
    }

    PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/ReflectEffect.prefab", 5);
    if (runAsync) {
      yield return null;
    }

    PoolManager.CreatePool<StunEffect>("Assets/Prefabs/Effects/StunEffect.prefab", 20);
    if (runAsync) {
      yield return null;
    }

    // Initial Weapon Passive Burst
    PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/SparkleEffect.prefab", 5);
    if (runAsync) {
      yield return null;
    }

    PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/SparkleAura.prefab", 5);
    if (runAsync) {
      yield return null;
    }

    PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/HeartEffect.prefab", 2);
    if (runAsync) {
      yield return null;
    }

    // Confetti Effect
    PoolManager.CreatePool<ConfettiEffect>("Assets/Prefabs/Effects/ConfettiEffect.prefab", 3);
    if (runAsync) {
      yield return null;
    }

    PoolManager.CreatePool<AnimEffect>("Assets/Prefabs/Effects/LightBeam.prefab", 20);
    if (runAsync) {
      yield return null;
    }

    // Some pools are prefab objects placed through InstantiateIfNotPresent instead of PoolManager,
    // so they are found by name and reused if already present.
    InstantiateIfNotPresent("OverheadNumberPool", "Assets/Prefabs/Effects/OverheadNumberPool.prefab");
    if (runAsync) {
      yield return null;
    }

    InstantiateIfNotPresent("CastingCirclePool", "Assets/Prefabs/Effects/CastingCirclePool.prefab");
    if (runAsync) {
      yield return null;
    }

    PoolManager.CreatePool<HitSparkEmitter>("Assets/Prefabs/Effects/HitSparkEmitter.prefab", 10);
    if (runAsync) {
      yield return null;
    }

    PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/MusicNoteEmitter.prefab", 5);
    if (runAsync) {
      yield return null;
    }

    PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/MusicNoteBurstEmitter.prefab", 4);
    if (runAsync) {
      yield return null;
    }

    PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/PaperDebrisEmitter.prefab", 2);
    if (runAsync) {
      yield return null;
    }

    PoolManager.CreatePool<AnimEffect>("Assets/Prefabs/Effects/TeleportEffect.prefab", 5);
    if (runAsync) {
      yield return null;
    }

    PoolManager.CreatePool<Arcana>("Assets/Prefabs/Items/Arcana.prefab", 15);
    if (runAsync) {
      yield return null;
    }

    PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/MetalDebrisEmitter.prefab", 2);
    if (runAsync) {
      yield return null;
    }

    PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/ArmorDissipateEffect.prefab", 2);
    if (runAsync) {
      yield return null;
    }

    // Used by dash and stab
    PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/GenericSparkEmitter.prefab", 2);
    if (runAsync) {
      yield return null;
    }

    PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/GlassCircleBreakEffect.prefab", 2);
    if (runAsync) {
      yield return null;
    }

    PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/GlassBreakEffect.prefab", 2);
    if (runAsync) {
      yield return null;
    }

    PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/GlassBreakEffectLarge.prefab", 2);
    if (runAsync) {
      yield return null;
    }

    PoolManager.CreatePool<WoodBreakEffect>("Assets/Prefabs/Effects/WoodBreakEffect.prefab", 4);
    if (runAsync) {
      yield return null;
    }

    PoolManager.CreatePool<AirWalkEmitter>("Assets/Prefabs/Effects/AirWalkEmitter.prefab", 20);
    if (runAsync) {
      yield return null;
    }

    PoolManager.CreatePool<FloorCrackEffect>("Assets/Prefabs/Effects/FloorCrackEffect.prefab", 100);
    if (runAsync) {
      yield return null;
    }

    PoolManager.CreatePool<EmoteEmitter>("Assets/Prefabs/Effects/UI/EmoteEmitter.prefab", 20);
    if (runAsync) {
      yield return null;
    }

    /*
    * ICE EFFECTS
    */
    PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/IceFloorBurst.prefab", 20);
    if (runAsync) {
      yield return null;
    }

    PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/SnowEmitter.prefab", 20);
    if (runAsync) {
      yield return null;
    }

    PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/Ice/IcicleBreakEffect.prefab", 4);
    if (runAsync) {
      yield return null;
    }

    PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/Ice/IcicleFloorBreakEffect.prefab", 4);
    if (runAsync) {
      yield return null;
    }

    PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/SnowDebrisEmitter.prefab", 10);
    if (runAsync) {
      yield return null;
    }

    /*
    * WATER EFFECTS
    */
    PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/WaterExplosion.prefab", 10);
    if (runAsync) {
      yield return null;
    }

    PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/BubblePopEffect.prefab", 10);
    if (runAsync) {
      yield return null;
    }

    PoolManager.CreatePool<WaterHitEffect>("Assets/Prefabs/Effects/WaterHitEffect.prefab", 10);
    if (runAsync) {
      yield return null;
    }

    PoolManager.CreatePool<WaterDropEmitter>("Assets/Prefabs/Effects/WaterDropEmitter.prefab", 20);
    if (runAsync) {
      yield return null;
    }

    PoolManager.CreatePool<TrailEmitter>("Assets/Prefabs/Effects/WaterDropTrailEmitter.prefab", 5);
    if (runAsync) {
      yield return null;
    }

    /*
    * Blizzard
    */
    PoolManager.CreatePool<IcicleFormEffect>("Assets/Prefabs/Effects/IcicleFormEffect.prefab", 10);
    if (runAsync) {
      yield return null;
    }

    PoolManager.CreatePool<BlizzardIcicle>("Assets/Prefabs/Effects/Ice/BlizzardIcicle.prefab", 60);
    if (runAsync) {
      yield return null;
    }

    InstantiateIfNotPresent("FrozenOverlayPool", "Assets/Prefabs/Effects/Ice/FrozenOverlayPool.prefab");
    if (runAsync) {
      yield return null;
    }

    InstantiateIfNotPresent("WaterSplashPool", "Assets/Prefabs/Effects/WaterSplashPool.prefab");
    if (runAsync) {
      yield return null;
    }

    PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/Water/WaterFormEffect.prefab", 4);
    if (runAsync) {
      yield return null;
    }

    PoolManager.CreatePool<AnimEffect>("Assets/Prefabs/Effects/Water/WaterBombExplosion.prefab", 6);
    if (runAsync) {
      yield return null;
    }

    PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/Water/WaterTwirlFormEffect.prefab", 4);
    if (runAsync) {
      yield return null;
    }

    PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/Water/WaterHitSmallEffect.prefab", 4);
    if (runAsync) {
      yield return null;
    }

    PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/SmokeEmitter.prefab", 10);
    if (runAsync) {
      yield return null;
    }

    PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/SmokeSmallEmitter.prefab", 4);
    if (runAsync) {
      yield return null;
    }

    // Fire Tier Pools
    PoolManager.CreatePool<FireBurst>(FireBurst.prefabPath, 10);
    if (runAsync) {
      yield return null;
    }

    PoolManager.CreatePool<SmallFireballExplosion>("Assets/Prefabs/Effects/SmallFireballExplosion.prefab", 5);
    if (runAsync) {
      yield return null;
    }

    PoolManager.CreatePool<BurnMark>("Assets/Prefabs/Effects/BurnMarkEffect.prefab", 50);
    if (runAsync) {
      yield return null;
    }

    PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/Fire/FlameCircleBurstEmitter.prefab", 4);
    if (runAsync) {
      yield return null;
    }

    PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/Fire/FloorFlameBurstEffect.prefab", 1);
    if (runAsync) {
      yield return null;
    }

    PoolManager.CreatePool<FireExplosionEffect>("Assets/Prefabs/Effects/Fire/FireExplosionEffect.prefab", 10);
    if (runAsync) {
      yield return null;
    }

    PoolManager.CreatePool<VortexParticleEffect>("Assets/Prefabs/Effects/Fire/FireVortexEffect.prefab", 20);
    if (runAsync) {
      yield return null;
    }

    /*
    * Earth
    */
    PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/TallGrassEmitter.prefab", 10);
    if (runAsync) {
      yield return null;
    }

    PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/EarthJumpPlatformEmitter.prefab", 5);
    if (runAsync) {
      yield return null;
    }

    PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/RockFormEffect.prefab", 10);
    if (runAsync) {
      yield return null;
    }

    PoolManager.CreatePool<RockDebrisEmitter>("Assets/Prefabs/Effects/RockDebrisEmitter.prefab", 10);
    if (runAsync) {
      yield return null;
    }

    PoolManager.CreatePool<RockMedDebrisEmitter>("Assets/Prefabs/Effects/RockMedDebrisEmitter.prefab", 10);
    if (runAsync) {
      yield return null;
    }

    PoolManager.CreatePool<LeafEmitter>("Assets/Prefabs/Effects/FallingLeafEmitter.prefab", 10);
    if (runAsync) {
      yield return null;
    }

    PoolManager.CreatePool<LeafEmitter>("Assets/Prefabs/Effects/FallingLeafBurstEmitter.prefab", 10);
    if (runAsync) {
      yield return null;
    }

    PoolManager.CreatePool<RockBurstDirectionalEffect>("Assets/Prefabs/Effects/Earth/RockBurstDirectionalEffect.prefab", 10);
    if (runAsync) {
      yield return null;
    }

    PoolManager.CreatePool<SectionedTrailEmitter>("Assets/Prefabs/Effects/Earth/FloorRift.prefab", 30);
    if (runAsync) {
      yield return null;
    }

    // Earth Passive
    PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/Earth/VineArc.prefab", 24);
    if (runAsync) {
      yield return null;
    }

    // Earth Starter
    PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/Earth/EarthWaveEffect.prefab", 10);
    if (runAsync) {
      yield return null;
    }

    PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/Earth/FloorCrater.prefab", 10);
    if (runAsync) {
      yield return null;
    }

    PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/Earth/FloorCraterMed.prefab", 6);
    if (runAsync) {
      yield return null;
    }

    PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/Earth/FloorCraterLarge.prefab", 6);
    if (runAsync) {
      yield return null;
    }

    PoolManager.CreatePool<PoisonCircle>("Assets/Prefabs/Effects/Earth/PoisonCircle.prefab", 12);
    if (runAsync) {
      yield return null;
    }

    /*
    * Lightning
    */
    PoolManager.CreatePool<LightningTrail>("Assets/Prefabs/Effects/LightningTrail.prefab", 50);
    if (runAsync) {
      yield return null;
    }

    PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/Lightning/LightningAuraEffect.prefab", 20);
    if (runAsync) {
      yield return null;
    }

    PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/Lightning/LightningHitEffect.prefab", 4);
    if (runAsync) {
      yield return null;
    }

    PoolManager.CreatePool<SectionedTrailEmitter>("Assets/Prefabs/Effects/Lightning/LightningSectionedTrail.prefab", 10);
    if (runAsync) {
      yield return null;
    }

    PoolManager.CreatePool<SectionedTrailEmitter>("Assets/Prefabs/Effects/Lightning/LightningCompactTrail.prefab", 10);
    if (runAsync) {
      yield return null;
    }

    PoolManager.CreatePool<LightningBlastEffect>("Assets/Prefabs/Effects/Lightning/LightningBlastEffect.prefab", 4);
    if (runAsync) {
      yield return null;
    }

    PoolManager.CreatePool<SectionedTrailEmitter>("Assets/Prefabs/Effects/Lightning/LightningLine.prefab", 4);
    if (runAsync) {
      yield return null;
    }

    PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/Lightning/LightningTip.prefab", 4);
    if (runAsync) {
      yield return null;
    }

    PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/Lightning/LightningField.prefab", 7);
    if (runAsync) {
      yield return null;
    }

    PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/Lightning/LightningStart.prefab", 4);
    if (runAsync) {
      yield return null;
    }

    /*
    * Air
    */
    InstantiateIfNotPresent("DashAirBurstPool", "Assets/Prefabs/Effects/DashAirBurstPool.prefab");
    if (runAsync) {
      yield return null;
    }
    
    PoolManager.CreatePool<SectionedTrailEmitter>("Assets/Prefabs/Effects/Air/WindTrail.prefab", 10);
    if (runAsync) {
      yield return null;
    }

    PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/Air/WindWallHitEffect.prefab", 6);
    if (runAsync) {
      yield return null;
    }

    PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/Air/WindBallEffect.prefab", 12);
    if (runAsync) {
      yield return null;
    }

    PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/Air/WindBallSmallEffect.prefab", 4);
    if (runAsync) {
      yield return null;
    }

    PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/Air/WindBurstEffect.prefab", 8);
    if (runAsync) {
      yield return null;
    }

    PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/Air/WindTwirlEffect.prefab", 16);
    if (runAsync) {
      yield return null;
    }

    PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/Air/WindTwirlSmallEffect.prefab", 8);
    if (runAsync) {
      yield return null;
    }

    PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/Air/WindSwirlMed.prefab", 40);
    if (runAsync) {
      yield return null;
    }

    PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/Air/AirSpinnerBurst.prefab", 8);
    if (runAsync) {
      yield return null;
    }

    PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/Air/SpinningAirBurst.prefab", 12);
    if (runAsync) {
      yield return null;
    }

    PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/Air/AirWaveShockwave.prefab", 10);
    if (runAsync) {
      yield return null;
    }

    PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/Air/AirVortex.prefab", 8);
    if (runAsync) {
      yield return null;
    }

    PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/ChaosLaserImpactEffect.prefab", 20);
    if (runAsync) {
      yield return null;
    }

    PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/ChaosLaserShootEffect.prefab", 5);
    if (runAsync) {
      yield return null;
    }

    PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/ChaosChargeEffect.prefab", 20);
    if (runAsync) {
      yield return null;
    }

    PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/ChaosBlobChargeEffect.prefab", 20);
    if (runAsync) {
      yield return null;
    }

    PoolManager.CreatePool<SectionedTrailEmitter>("Assets/Prefabs/Effects/ChaosLightningTrail.prefab", 15);
    if (runAsync) {
      yield return null;
    }

    PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/ChaosLightningBurst.prefab", 5);
    if (runAsync) {
      yield return null;
    }

    // Chaos Wire Trail
    PoolManager.CreatePool<SectionedTrailEmitter>("Assets/Prefabs/Effects/ChaosWireTrail.prefab", 14);
    if (runAsync) {
      yield return null;
    }

    // Misc
    PoolManager.CreatePool<CursedAura>("Assets/Prefabs/Effects/CursedAura.prefab", 6);
    if (runAsync) {
      yield return null;
    }

    // Cursed Aura 
    PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/CursedAuraBurstEffect.prefab", 2);
    if (runAsync) {
      yield return null;
    }

    PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/BlobEffect.prefab", 4);
    if (runAsync) {
      yield return null;
    }

    PoolManager.CreatePool<AnimEffect>("Assets/Prefabs/Effects/ChaosPortal.prefab", 6);
    if (runAsync) {
      yield return null;
    }

    PoolManager.CreatePool<MiniBossAura>("Assets/Prefabs/Effects/MiniBossAura.prefab", 4);

    // Set after the MiniBossAura pool, the last step, which has no trailing yield.
    effectsPoolsLoaded = true;
  }


  /// <summary>
  /// Loads the core dependencies first, then starts both coroutines side by side. When they run
  /// async, each advances one step per frame, interleaved with the other.
  /// </summary>
  void InitializeScene() {
    LoadCoreDependencies();

    bool runAsync = true;

    // Load all required scripts/assets/dependencies (that are required)
    // if loading the game up in any level other than TitleScreen, do NOT load async
    if (Application.loadedLevelName != "TitleScreen" && Application.loadedLevelName != "InitialLoad") {
      // Starting directly in any other scene forces synchronous loading, so all three flags are
      // already true when InitializeScene returns.
      runAsync = false;
    }

    StartCoroutine(LoadSecondaryDependencies(runAsync));
    StartCoroutine(LoadEffectsPools(runAsync));
  }

  // Conditional methods
  public static void PauseAllPlayers(bool state = true) {
    if (state) { // Pause
      foreach (Player post in activePlayers) {
        // Players in any state whose name contains Dead keep that state, but their default state
        // name is still switched.
        post.fsm.defaultStateName = "Paused";

        if (!post.fsm.currentStateName.Contains("Dead")) { // Pause doesn't really work well with this state.
          post.fsm.ChangeState("Paused");
        }
      }
    }
    else { // Resume
      foreach (Player post in activePlayers) {
        post.fsm.defaultStateName = "Idle";

        if (!post.fsm.currentStateName.Contains("Dead")) { // Pause doesn't really work well with this state.
          post.fsm.ChangeState("Idle");
        }
      }
    }
  }

  /// <summary>
  /// True if at least one active player is in a Dead state, and false when there are no players.
  /// </summary>
  public static bool PlayerIsDead() {
    if (activePlayers.Length == 0) {
      return false;
    }

    foreach (Player post in activePlayers) {
      if (post.fsm.currentStateName.Contains("Dead")) {
        return true;
      }
    }

    return false;
  }

  /// <summary>
  /// With no active players this returns false rather than true, so the pause checks in Update do
  /// not treat an empty game as all dead.
  /// </summary>
  public static bool AllPlayersDead() {
    if (activePlayers.Length == 0) {
      return false;
    }
    
    foreach (Player post in activePlayers) {
      if (!post.fsm.currentStateName.Contains("Dead")) {
        return false;
      }
    }
    
    return true;
  }

  /// <summary>
  /// Counts players whose state name lacks Dead, and gives zero when there are none.
  /// </summary>
  public static int GetAlivePlayerCount() {
    int players = 0;
    
    foreach (Player player in activePlayers) {
      if (!player.fsm.currentStateName.Contains("Dead")) {
        players++;
      }
    }

    return players;
  }

  public static Vector3 GetPlayerPositionAverage() {
    Vector3 result = Vector3.zero;
    int count = 0;

    foreach (Player post in activePlayers) {
      if (post.fsm.currentStateName.Contains("Dead")) {
        continue;
      }

      count++;
      result += post.cameraLockTransform.position;
    }
    
    // Add more weight based on the number of bosses
    if (bosses.Count > 0) {
      // When bosses exist, the players' sum and count are doubled before boss positions are added,
      // so each player counts twice. Example: living players at x 0 and 4 with one boss at x 8
      // give a sum of 8 plus 8 and a count of 4 plus 1, so 16 / 5 = 3.2.
      count += count;
      result += result;

      foreach (GameObject boss in bosses) {
        // Destroyed bosses still in the list compare equal to null and are skipped.
        if (boss == null) {
          continue;
        }

        count++;
        result += boss.transform.position;
      }
    }

    // Returns zero instead of dividing by a zero count.
    return count == 0 ? Vector3.zero : result / count;
  }

  void OnApplicationFocus(bool hasFocus) {
    HandleLostFocus(hasFocus);
  }

  /// <summary>
  /// Nothing is paused while activePlayers is empty. Losing focus while unpaused pauses at once, or
  /// queues the pause for Update if the loading screen is up. Regaining focus before loading ends
  /// drops that queued pause.
  /// </summary>
  void HandleLostFocus(bool hasFocus) {
    // Do not pause if not in a level
    if (activePlayers.Length == 0) {
      return;
    }

    if (hasFocus && loadingPauseQueued) {
      loadingPauseQueued = false;
      return;
    }

    if (!hasFocus && !GameUI.pauseMenu.paused) {
      if (LoadingScreen.loading) {
        loadingPauseQueued = true;
        Debug.Log("loading queued");
      }
      else {
        GameUI.TogglePause();
      }
    }
  }

  void OnApplicationQuit() {
    // Shuts the Galaxy API down only if GOGManager initialized it.
    if (GOGManager.initialized) {
      Galaxy.Api.GalaxyInstance.Shutdown();
    }
  }

}
