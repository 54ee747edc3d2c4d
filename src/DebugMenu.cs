/*
 * Runs an in-game debug menu: a persistent single instance whose child Text labels form a vertical
 * list that is navigated with controller or keyboard input while the game is paused. Toggle opens
 * or closes the menu by freezing or restoring time, camera blur and player control; Update only
 * runs while the menu object is active, so Toggle must be called from elsewhere to open it.
 * Confirming a label dispatches on its GameObject name to a cheat or tool method, then closes the
 * menu. Most tools read and write static state on GameController, Player and GameDataManager.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using InControl;

public class DebugMenu : MonoBehaviour {
	/// <summary>
	/// Set by the first Awake and used to destroy any later copies, for example after a scene
	/// reload.
	/// </summary>
	static DebugMenu instance = null;
	
	/// <summary>
	/// Child labels in hierarchy order; their index is the navigation index and their GameObject
	/// names select the action in ConfirmOption.
	/// </summary>
	Text[] menuOptions;
	int currentIndex;
	int previousIndex;

	Color selectedColor = new Color(1,1,1,1);
	Color notSelectedColor = new Color(1,1,1,0.6f);
	
	/// <summary>
	/// True while a direction is still registering, so one press moves the selection one step until
	/// a frame with no direction resets it.
	/// </summary>
	bool inputReceived;
	int inputVal;
	int inputOffsetVal;
	int optionsCount;
	
	public bool paused; 
	bool noClipOn;
	public static bool godModeOn; 
	bool maxDiff;
	
	public static DebugMenu Instance { get { return instance; } } 
	
	/// <summary>
	/// Static dictionary declared here but not read or written in this class.
	/// </summary>
	static Dictionary<string, int> ut;
	
	void Awake () {
		if (instance != null && instance != this) {
			Destroy (gameObject);
			return;
		}
		
		instance = this;
		DontDestroyOnLoad (gameObject);
		
		menuOptions = GetComponentsInChildren<Text>();
		
		currentIndex = 0;
		previousIndex = 0;
		paused = false;
		optionsCount = menuOptions.Length;
		
		// The menu starts hidden; Toggle activates it.
		gameObject.SetActive(false);
	}
	
	public void Toggle() {
		
		// Dims every label first, then highlights the current one without the move sound, so
		// reopening shows exactly one selected option.
		foreach (Text t in menuOptions)
			t.color = notSelectedColor;
		
		SelectOption(currentIndex, false);
		
		if (!paused) {
			GameController.cameraController.blur.enabled = true;
			TimeScaleController.Pause(true);	
			
			foreach(Player p in GameController.activePlayers)
				p.enabled = false;
				
			gameObject.SetActive(true);
			paused = true;
		}
		else {
			GameController.cameraController.blur.enabled = false;
			TimeScaleController.Pause(false);
			
			foreach(Player p in GameController.activePlayers)
				p.enabled = true;
				
			gameObject.SetActive(false);
			
			paused = false;
		}
	}
	
	void Update () {
	
		if (paused) {
			HandleNavigation();
			
			// Confirm runs the option while still paused, and Toggle then closes the menu and
			// restores time and player control.
			if (InputManager.ActiveDevice.Action1.WasPressed) {
				ConfirmOption(currentIndex);
				Toggle ();
			}
			
			if (InputManager.ActiveDevice.Action2.WasPressed) {
				Toggle();
			}
		}
	}
	
	void HandleNavigation() { 
		// Down gives 1, Up gives -1 and Down wins if both are pressed.
		inputVal = (InputManager.ActiveDevice.Direction.Down.WasPressed) ? 1 : ((InputManager.ActiveDevice.Direction.Up.WasPressed) ? -1 : 0);
	
		if (inputVal == 0) {
			inputReceived = false;
			return;
		}
		
		if (!inputReceived) {
			inputReceived = true;
			// Holding the right bumper or left Shift jumps five entries instead of one.
			inputOffsetVal = inputVal * ((InputManager.ActiveDevice.RightBumper.IsPressed || Input.GetKey(KeyCode.LeftShift)) ? 5 : 1); 
			
			previousIndex = currentIndex;
			currentIndex += inputOffsetVal;
			// Out-of-range indices snap to the opposite end instead of wrapping by the remainder:
			// with 10 options, 8 plus 5 gives 13 and becomes 0, while 1 minus 5 gives -4 and
			// becomes 9.
			if (currentIndex < 0)
				currentIndex = optionsCount- 1;
			else if (currentIndex >= optionsCount)
				currentIndex = 0;
			SelectOption(currentIndex);
		}
	}
	
	public void SelectOption(int index, bool playSound = true) {
		// Unhighlights the label stored in previousIndex, which HandleNavigation sets before
		// moving, then records the new index as both previous and current.
		menuOptions[previousIndex].color= notSelectedColor;
		previousIndex = index;
		currentIndex = index;
		menuOptions[index].color = selectedColor;
		
		if (playSound)
			SoundManager.PlayAudio("MenuMove", 1f, true);
	}
	
	public void ConfirmOption(int index) {
		// Labels whose names match no case do nothing.
		switch (menuOptions[index].gameObject.name) {
			case "ReloadScene":
				ReloadScene();
				break;
			
			case "SkipStage":
				SkipStage();
				break;
			
			case "GodMode":
				GodMode();
				break;
				
			case "MaxDiff":
				MaxDiff();
				break;
				
			case "NoClip":
				NoClip();
				break;
				
			case "Money":
				Money();
				break;
			
			case "HideUI":
				HideUI();
				break;
				
			case "ForceCoop":
				ForceCoop();
				break;
				
			case "SpawnSkillMerchant":
				SpawnSkillMerchant();
				break;
				
			case "SpawnAlly":
				SpawnAlly();
				break;

			case "WrathOfTheDeveloper":
				WrathOfTheDeveloper();
				break;
				
			case "UnlockEverything":
				UnlockEverything();
				break;
				
			case "PrintGameData":
				PrintGameData ();
				break;
				
			case "ClearSettings":
				ClearSettings();
				break;
				
			case "ClearGameData":
				ClearGameData();
				break;
				
			case "ToggleCameraLock":
				ToggleCameraLock();
				break;
				
			case "DevHub":
				DevHub();
				break;
				
			case "GotoSpellStore":
				GotoSpellStore();
				break;
				
			case "GotoItemStore":
				GotoItemStore();
				break;
				
			case "SpawnWardrobe":
				SpawnWardrobe();
				break;
				
			default:
				break;
		}
	}
	
	public void WrathOfTheDeveloper() { 
		AttackInfo attackInfo = new AttackInfo(); 
		attackInfo.skillID = "WrathOfDeveloper"; 
		// Damage of 9999 is applied once to every ally and enemy.
		attackInfo.damage = 9999;  
		
		List <GameObject> AccessAllEntities = new List<GameObject>(); 
		
		AccessAllEntities.AddRange(GameController.allies); 
		AccessAllEntities.AddRange(GameController.enemies); 
		
		foreach (GameObject entity in AccessAllEntities) { 
			// Destroyed objects and ones without an Entity or health component are skipped.
			if (entity == null) continue;
			
			Entity entityObj = entity.GetComponent<Entity>(); 
			
			if (entityObj == null || entityObj.health == null) continue; 
			
			entityObj.health.TakeDamage(attackInfo, null);  
		}
		
		AccessAllEntities.Clear(); 
	} 
	
	public void ReloadScene() {
		GameController.LoadLevel (Application.loadedLevelName);
	}
	
	public void SkipStage() {
		if (NextLevelLoader.InTierScene())
			foreach (Player p in GameController.activePlayers)
				p.transform.position = (Vector3)(Level.exitPosition + Vector2.down * 3f);
	}
	
	public void GotoSpellStore() {
		GameObject skillMerchant = GameObject.Find("SkillMerchant");
		if (skillMerchant != null && NextLevelLoader.InTierScene())
			foreach (Player p in GameController.activePlayers)
				p.transform.position = skillMerchant.transform.position;
	}
	
	public void GotoItemStore() {
		GameObject itemMerchant = GameObject.Find("ItemMerchant");
		if (itemMerchant != null && NextLevelLoader.InTierScene())
			foreach (Player p in GameController.activePlayers)
				p.transform.position = itemMerchant.transform.position;
	}
	
	public void NoClip() {
		foreach (Player p in GameController.activePlayers) { 
			// The floor contact and fall state are set to the flag's old value before it flips, so
			// the first call (flag false) turns both off and the next call turns them back on.
			p.floorContact.SetActive(noClipOn);
			p.fall.enabled = noClipOn;
		}
		noClipOn = !noClipOn;
	}
	
	public void GodMode() {
		if (!godModeOn) { 
			foreach (Player p in GameController.activePlayers) {
				GameUI.BroadcastNoticeMessage("<color=red>God Mode</color> Enabled!", 3f);
				p.health.invulnerable = true; 
				// Enabling also refills health to its modified maximum; disabling only clears
				// invulnerability and leaves health as it is.
				p.health.healthStat.CurrentValue = p.health.healthStat.ModifiedValue;
				
				foreach (Player.SkillState skill in p.skillsDict.Values) {
					// Dropping the cooldown stat data and forcing a 0.1 second maximum removes
					// cooldowns; disabling puts back skillData as the stat source.
					skill.cooldownRef.statData = null;
					skill.cooldownRef.MaxTime = 0.1f;
					skill.SetEmpowered(true, EmpowerStatMods.DebugEmpowerMod);
					skill.isUltimate = true;
				}
			}
			
			godModeOn = true;
		}
		else {
			foreach (Player p in GameController.activePlayers) {
				GameUI.BroadcastNoticeMessage("<color=red>God Mode</color> Disabled!", 3f);
				p.health.invulnerable = false;
				
				foreach (Player.SkillState skill in p.skillsDict.Values) {
					skill.cooldownRef.statData = skill.skillData;
					skill.SetEmpowered(false, EmpowerStatMods.DebugEmpowerMod);
					skill.isUltimate = false;
				}
			}

			godModeOn = false;
			
		}
	}
	
	public void MaxDiff() {
		if (!maxDiff) {
			GameUI.BroadcastNoticeMessage("<color=red>Max Difficulty</color> Enabled!", 3f);
			// Sets the base difficulty to 4, and turning it off sets it back to 0.
			GameController.baseDifficulty = 4;
			maxDiff = true;
		}
		else {
			GameUI.BroadcastNoticeMessage("Difficulty Reset!", 3f);
			GameController.baseDifficulty = 0;
			maxDiff = false;
		}
	}
	
	public void Money() {
		GameUI.BroadcastNoticeMessage("Make it rain!", 3f);
		// Each wallet is filled only if it exists: 9999 gold and the platinum maximum.
		if (Player.goldWallet != null) Player.goldWallet.Deposit(9999);
		if (Player.platWallet != null) Player.platWallet.Deposit(PlatWallet.maxPlatinum);
	}
	
	public void ForceCoop() {
		GameController.coopOn = !GameController.coopOn;
		
		Debug.Log ("Coop status: " + GameController.coopOn);
		
		foreach (Player p in GameController.activePlayers)
			p.playerMarker.Activate();
	}
	
	public void HideUI() {
		GameController.hideUI = !GameController.hideUI;
		
		foreach (Image i in GameController.gameUI.GetComponentsInChildren<Image>()) {
			// The DialogBox and its direct children are left visible so dialogue still shows.
			if (i.gameObject.name == "DialogBox" ||  
					(i.transform.parent != null && i.transform.parent.gameObject.name == "DialogBox")) //account for text boxes
				continue;
			i.enabled = false;
		} 
		
		foreach (Text t in GameController.gameUI.GetComponentsInChildren<Text>()) {
			if (t.gameObject.name == "DialogBox" || 
					(t.transform.parent != null && t.transform.parent.gameObject.name == "DialogBox")) //account for text boxes 
				continue;
			
			t.enabled = false;
		}
		
		foreach (PlayerStatusBar i in GameController.playerStatusBars) {
			Canvas c = i.GetComponent<Canvas>();
			// Status bar canvases are flipped rather than forced off.
			c.enabled = !c.enabled;
		}
		
		foreach (Player p in GameController.activePlayers) {
			p.playerMarker.gameObject.SetActive(false);
		}
		
		foreach (GameObject o in GameController.bosses) {
			o.GetComponent<Boss>().healthBar.gameObject.SetActive(false);
		}
	}
	
	public void SpawnSkillMerchant() {
		// Needs at least one active player, because the merchant appears at the first player's
		// position.
		if (GameController.activePlayers.Length == 0) return;
		
		Instantiate(ChaosBundle.Get("Assets/Prefabs/Allies/DebugSkillMerchant.prefab"), 
			GameController.activePlayers[0].transform.position, Quaternion.identity); 
	} 
	
	public void SpawnAlly() {
	}
	
	public void UnlockEverything() { 
		foreach (Player p in GameController.activePlayers) {
			foreach (var pair in p.skillsDict) {  
				pair.Value.isUnlocked = true; 
				// The signature variant is unlocked only for skills that have one.
				pair.Value.signatureUnlocked = pair.Value.hasSignatureVariant;
			}
		} 
		// Skill and outfit unlocks are pushed into the game data; item flags are set directly on
		// the stored entries.
		GameDataManager.gameData.PushSkillData(); 
		
		foreach (Outfit o in Outfit.OutfitDict.Values) { 
			Outfit.UnlockOutfit(o.outfitID);
		}
		GameDataManager.gameData.PushOutfitData();
		
		foreach (GameData.StoredItemData i in GameDataManager.gameData.ItemDataDict.Values) {
			i.isUnlocked = true;
		}
	}
	
	public void PrintGameData() { 
		GameDataManager.gameData.PrintData(); 
	} 
	
	public void ClearSettings() {
		Debug.Log ("Settings cleared.");
		GameDataManager.gameSettings.Reset();	
		GameDataManager.SaveSettings(); 
	} 
	
	public void ClearGameData() {
		Debug.Log ("All Data cleared.");
		GameDataManager.ResetAllData();	 
	}

	public void ToggleCameraLock() {  
		GameController.cameraController.disablePlayerTracking = !GameController.cameraController.disablePlayerTracking; 
		GameController.cameraController.lockToSpawnPos = !GameController.cameraController.lockToSpawnPos; 
		// Each call records the camera's current position as its spawn point, so locking holds the
		// view where it is at that moment.
		GameController.cameraController.spawnPos = GameController.cameraController.transform.position;
	} 
	
	public void DevHub() { 
		GameController.LoadLevel("DevHub"); 
	}   

	/// <summary>
	/// Plays a pooled spawn portal effect at the position and creates the enemy prefab there; an
	/// unknown name throws KeyNotFoundException from the dictionary lookup.
	/// </summary>
	public static void SpawnEnemy(string enemyName, Vector3 pos) { 
		SpawnPortal spawn = PoolManager.GetPoolItem<SpawnPortal>(); 
		spawn.Spawn (pos, SpawnPortal.enemyColor); 
		Instantiate(Enemy.EnemyPrefabObjects[enemyName], pos, Quaternion.identity);  
	} 
	
	public void SpawnWardrobe() { 
		if (GameController.activePlayers.Length == 0) return;
		Instantiate(ChaosBundle.Get("Assets/Prefabs/Allies/WardrobeNpc.prefab"), 
			GameController.activePlayers[0].transform.position, Quaternion.identity); 
	}
}
