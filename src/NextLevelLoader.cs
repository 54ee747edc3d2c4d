/*
 * Serves as a level exit trigger. An available player who stays inside it gets an Interact prompt
 * and readies the parent ExitPortal; leaving the trigger, dying or moving more than 2 units away
 * hides the prompt again. Pressing Interact moves every active player onto the loader, makes them
 * ignore falling and disables their hurt boxes, then either closes the portal or loads the next
 * level directly. Static helpers classify scene names, pick the current tier scene and set the
 * tile set and element for a level.
 */
using UnityEngine;
using System.Linq;

public class NextLevelLoader : MonoBehaviour {
	public string nextLevelName;
	public bool showLevelSummary;
	public ExitPortal exitPortal;
	private bool portalEntered;
	public bool forceTriggerExit;
	private Player player;
	private OverheadPrompt overHeadPrompt;
	private float overheadPromptHeight = 2.5f;

	/// <summary>
	/// The getter pulls a prompt from the pool on first use. Setting null hides the prompt and
	/// drops it, and any other assigned value is ignored.
	/// </summary>
	public OverheadPrompt CurrentOverheadPrompt {
		get {
			return overHeadPrompt ?? (overHeadPrompt = PoolManager.GetPoolItem<OverheadPrompt>());
		}
		set {
			if (value == null && overHeadPrompt != null) {
				overHeadPrompt.HidePrompt(string.Empty);
				overHeadPrompt = null;
			}
		}
	}

	public void Awake() {
		// When there is a parent, its ExitPortal (or null) replaces whatever value was assigned in
		// the inspector.
		if (transform.parent != null) {
			exitPortal = transform.parent.GetComponent<ExitPortal>();
		}
	}

	public virtual void Update() {
		if (player == null || portalEntered) {
			return;
		}
		// Covers a player who dies or is moved away without a trigger exit being reported.
		if (player.IsDead || Vector2.Distance(player.transform.position, transform.position) > 2f) {
			player = null;
			CurrentOverheadPrompt = null;
			if (exitPortal != null) {
				exitPortal.Deactivate();
			}
			return;
		}
		if (player.IsAvailable && player.inputDevice.GetButtonDown("Interact")) {
			CurrentOverheadPrompt = null;
			foreach (Player p in GameController.activePlayers) {
				p.transform.position = transform.position;
				p.fall.ignoreFall.AddMod(new BoolVarStatMod("LevelLoad", true));
				p.hurtBoxObj.SetActive(false);
			}
			if (exitPortal != null) {
				exitPortal.Deactivate();
				exitPortal.Close();
			}
			else {
				LoadNextLevel();
			}
			// Once set, Update returns early at once and OnTriggerStay2D no longer picks up
			// players, so the interaction can happen only once.
			portalEntered = true;
		}
	}

	public virtual void OnTriggerStay2D(Collider2D col) {
		// Blocks new prompts until a player leaves the trigger, because OnTriggerExit2D clears the
		// flag.
		if (forceTriggerExit) {
			return;
		}
		if (!portalEntered && player == null) {
			player = Player.CheckForPlayer(col);
			if (player != null && player.IsAvailable) {
				CurrentOverheadPrompt.Initialize(transform, player.inputDevice.inputScheme, overheadPromptHeight);
				CurrentOverheadPrompt.DisplayPrompt("Interact");
				if (exitPortal != null) {
					exitPortal.Prepare();
				}
			}
		}
	}

	public virtual void OnTriggerExit2D(Collider2D col) {
		// True when the exiting collider belongs to a player.
		bool playerTriggerExit = Player.CheckForPlayer(col);
		if (forceTriggerExit && playerTriggerExit) {
			forceTriggerExit = false;
		}
		if (playerTriggerExit && player != null && player.IsAvailable) {
			CurrentOverheadPrompt = null;
			player = null;
			if (exitPortal != null) {
				exitPortal.Deactivate();
			}
		}
	}

	/// <summary>
	/// An empty name means the loaded scene; it counts as a boss scene if it is FinalBossLevel or
	/// any value in bossLevelNameDict.
	/// </summary>
	public static bool InBossScene(string levelName = "") {
		if (levelName == string.Empty) {
			levelName = Application.loadedLevelName;
		}
		if (levelName == "FinalBossLevel") {
			return true;
		}
		foreach (string boss in GameController.bossLevelNameDict.Values) {
			if (levelName == boss) {
				return true;
			}
		}
		return false;
	}

	public static bool InTierScene(string levelName = "") {
		if (levelName == string.Empty) {
			levelName = Application.loadedLevelName;
		}
		return GameController.levelNameList.Contains(levelName);
	}

	/// <summary>
	/// -1 means the current tier, and out-of-range values are clamped; for example, tier 7 with
	/// three names gives index 2.
	/// </summary>
	public static string GetCurrentTierScene(int tierCount = -1) {
		if (tierCount == -1) {
			tierCount = GameController.tierCount;
		}
		tierCount = Mathf.Clamp(tierCount, 0, GameController.levelNameList.Count - 1);
		return GameController.levelNameList[tierCount];
	}

	/// <summary>
	/// Any other name, including the empty default, falls back to the castle tile set with a
	/// neutral element.
	/// </summary>
	public static void SetLevelInfo(string nextLevelName = "") {
		string tileSetName = string.Empty;
		ElementType element = ElementType.Neutral;
		switch (nextLevelName) {
			case "Forest": {
				tileSetName = "ForestTileSet";
				element = ElementType.Earth;
				break;
			}
			case "Earth": {
				tileSetName = "EarthTileSet";
				element = ElementType.Earth;
				break;
			}
			case "Ice": {
				tileSetName = "IceTileSet";
				element = ElementType.Water;
				break;
			}
			case "Fire": {
				tileSetName = "FireTileSet";
				element = ElementType.Fire;
				break;
			}
			case "PlayerRoom": {
				tileSetName = "HomeTileSet";
				element = ElementType.Neutral;
				break;
			}
			default: {
				tileSetName = "CastleBaseTileSet";
				element = ElementType.Neutral;
				break;
			}
		}
		Level.tileSetName = tileSetName;
		Level.element = element;
	}

	public virtual void LoadNextLevel() {
		// The chosen name is stored in the field, so later calls reuse it instead of recomputing
		// it.
		if (nextLevelName == string.Empty) {
			nextLevelName = GetCurrentTierScene();
			// In a tier scene after the first stage, the exit leads to the boss level mapped from
			// this scene's name.
			if (InTierScene() && GameController.stageCount > 1) {
				nextLevelName = GameController.bossLevelNameDict[Application.loadedLevelName];
			}
			else if (Application.loadedLevelName.Contains("BossLevel")) {
				// After a boss, the stage count resets and the tier advances. Example: tier 1
				// becomes 2 and loads levelNameList[2], tier 3 loads FinalBossLevel, and tier 4
				// loads Ending.
				GameController.stageCount = 0;
				GameController.tierCount++;
				switch (GameController.tierCount) {
					case (3): {
						nextLevelName = "FinalBossLevel";
						break;
					}
					case (4): {
						nextLevelName = "Ending";
						break;
					}
					default: {
						nextLevelName = GetCurrentTierScene();
						break;
					}
				}
			}
		}
		if (showLevelSummary) {
			GameController.levelSummary.Activate(nextLevelName);
		}
		else {
			GameController.LoadLevel(nextLevelName);
		}
	}
}
