/*
 * Persistent singleton HUD canvas that wires its child widgets by path in Awake and exposes them
 * through static fields: notice box, money counter, two lower HUDs, pause menu, dialog box and
 * death summary. It also keeps a lookup of button-prompt sprites keyed by action name plus a
 * scheme suffix (KB, XBox, PS or Switch). The lookup is built on first use from two sprite sheets,
 * and its keyboard entries follow the saved key bindings. Each frame, Update clears an expired
 * notice, pushes the notice text, updates both lower HUDs and shows or hides the money counter.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class GameUI : MonoBehaviour
{
    #region Static dependencies
    /// <summary>
    /// Set by the first Awake; any later copy destroys its own GameObject.
    /// </summary>
    private static GameUI instance;
    #endregion

    #region Public dependencies
    //notice box
    public static string noticeText = string.Empty;
    private Text notice;
    /// <summary>
    /// ID of the ChaosStopwatch that times the current notice; Update checks it to clear the text.
    /// </summary>
    public static int noticeStopwatchID;

    //money counter
    public static GameObject money;
    /// <summary>
    /// Changed only through SetMoneyStatus; Update shows the money counter only while this is true
    /// and both wallets exist.
    /// </summary>
    private static bool moneyStatus = false;
    public static Text goldText;
    public static Image goldIcon;
    public static Text platinumText;

    //Player HUDs
    public static LowerHUD P1Hud;
    public static LowerHUD P2Hud;

    //pause menu
    public static PauseMenuUI pauseMenu;

    //Dialog Manager
    public static DialogManager dialogManager;

    //Death Summary UI
    public static DeathSummaryUI deathSummary;
    #endregion

    //Gamepad-based sprites
    public static bool psGamepad = false, switchGamepad = true;
    /// <summary>
    /// These three dictionaries are keyed by sprite name. The properties below fill them on first
    /// read.
    /// </summary>
    public static Dictionary<string, Sprite> _uiButtonIcons;
    public static Dictionary<string, Sprite> _KeyboardKeyIcons;
    public static Dictionary<string, Sprite> _inputButtonSprites;

    #region Static interface
    public static GameUI Instance
    {
        get { return instance; }
    }

    /// <summary>
    /// The setters discard their value, so assignment has to go through the public backing fields.
    /// </summary>
    public static Dictionary<string, Sprite> UIButtonIcons
    {
        get
        {
            if(_uiButtonIcons == null)
                LoadUIButtonIcons();
            return _uiButtonIcons;
        }
        set {}
    }

    public static Dictionary<string, Sprite> KeyboardKeyIcons
    {
        get 
        {
            if(_KeyboardKeyIcons == null)
                LoadKeyboardKeyIcons();
            return _KeyboardKeyIcons;
        }
        set {}
    }

    public static Dictionary<string, Sprite> InputButtonSprites
    {
        get
        {
            if(_inputButtonSprites == null)
                LoadInputButtonSprites();
            return _inputButtonSprites;
        }
        set {}
    }

    /// <summary>
    /// Returns early if already loaded. Sprites sharing a name overwrite each other, so the last
    /// one wins.
    /// </summary>
    public static void LoadUIButtonIcons()
    {
        if(_uiButtonIcons != null)
            return;

        _uiButtonIcons = new Dictionary<string, Sprite>();
        Sprite[] uiSet = ChaosBundle.GetWithSubAssets<Sprite>("Assets/Sprites/UI/Gamepad.png");
        foreach (Sprite sprite in uiSet)
            _uiButtonIcons[sprite.name] = sprite;
    }

    public static void LoadKeyboardKeyIcons()
    {
        if(_KeyboardKeyIcons != null)
            return;
        
        _KeyboardKeyIcons = new Dictionary<string, Sprite>();
        Sprite[] kbSet = ChaosBundle.GetWithSubAssets<Sprite>("Assets/Sprites/UI/KeyboardKeys.png");
        foreach (Sprite sprite in kbSet)
            _KeyboardKeyIcons[sprite.name] = sprite;
    }

    /// <summary>
    /// Turns a key name into a sprite name: "Mouse0" becomes "M0", "Alpha1" becomes "1" and
    /// "Keypad5" becomes "5". Names with no matching sprite map to "KeyNotFound", which must exist
    /// on the keyboard sheet.
    /// </summary>
    private static void LoadKeyboardSprite(string inputKey, string iconKey)
    {
        if(iconKey.Contains("Mouse"))
            iconKey = "M" + iconKey.Substring(5);
        else if(iconKey.Contains("Alpha"))
            iconKey = iconKey.Substring(5);
        else if(iconKey.Contains("Keypad"))
            iconKey = iconKey.Substring(6);

        InputButtonSprites[inputKey] = 
            KeyboardKeyIcons.ContainsKey(iconKey) ? KeyboardKeyIcons[iconKey] : KeyboardKeyIcons["KeyNotFound"];
    }

    /// <summary>
    /// Requires Skill0–Skill5, Interact, LeftTrigger and Map, exactly the names
    /// LoadInputButtonSprites reads.
    /// </summary>
    private static bool IsValidInputKeyDict(Dictionary<string, KeyCode> givenDict)
    {
        if(givenDict == null)
            return false;

        for(int i = 0; i < 6; i++)
        {
	        if(!givenDict.ContainsKey("Skill" + i))
                return false;
        }
        
        if(!givenDict.ContainsKey("Interact")
        || !givenDict.ContainsKey("LeftTrigger")
        || !givenDict.ContainsKey("Map"))
            return false;
        
        return true;
    }

    /// <summary>
    /// Clears the existing dictionary rather than making a new one, because every entry below uses
    /// Add, which throws on a duplicate key.
    /// </summary>
    public static void LoadInputButtonSprites()
    {
        //NOTE: Technically we can now load existing input sprites from PlayerInput's stored input settings
        //However, having a bunch of places store control references makes may lead to inconsistencies
        if(_inputButtonSprites == null)
            _inputButtonSprites = new Dictionary<string, Sprite>();
        else
            _inputButtonSprites.Clear();

        if(GameDataManager.gameSettings != null && GameDataManager.gameSettings.inputSettings != null)
        {//Load player customized controls
            InputSettings playerInputSetting = GameDataManager.gameSettings.inputSettings;
            // Bad or incomplete saved bindings are reset before any key name is read from them.
            if(!IsValidInputKeyDict(playerInputSetting.inputKeyDict))
                playerInputSetting.Reset();

            LoadKeyboardSprite("Slot0KB", playerInputSetting.GetKeyStr("Skill0"));
            LoadKeyboardSprite("Slot1KB", playerInputSetting.GetKeyStr("Skill1"));
            LoadKeyboardSprite("Slot2KB", playerInputSetting.GetKeyStr("Skill2"));
            LoadKeyboardSprite("Slot3KB", playerInputSetting.GetKeyStr("Skill3"));
            LoadKeyboardSprite("Slot4KB", playerInputSetting.GetKeyStr("Skill4"));
            LoadKeyboardSprite("Slot5KB", playerInputSetting.GetKeyStr("Skill5"));

            LoadKeyboardSprite("InteractKB", playerInputSetting.GetKeyStr("Interact"));
            // The equip-menu prompt follows the binding stored under "LeftTrigger".
            LoadKeyboardSprite("EquipMenuKB", playerInputSetting.GetKeyStr("LeftTrigger"));
            LoadKeyboardSprite("MapKB", playerInputSetting.GetKeyStr("Map"));
        }
        else
        {//Load defaults
            // These defaults apply only when no input settings are loaded.
            InputButtonSprites.Add("Slot0KB", KeyboardKeyIcons["M0"]);
            InputButtonSprites.Add("Slot1KB", KeyboardKeyIcons["Space"]);
            InputButtonSprites.Add("Slot2KB", KeyboardKeyIcons["M1"]);
            InputButtonSprites.Add("Slot3KB", KeyboardKeyIcons["Q"]);
            InputButtonSprites.Add("Slot4KB", KeyboardKeyIcons["E"]);
            InputButtonSprites.Add("Slot5KB", KeyboardKeyIcons["R"]);
            InputButtonSprites.Add("InteractKB", KeyboardKeyIcons["F"]);
            InputButtonSprites.Add("EquipMenuKB", KeyboardKeyIcons["Tab"]);
            InputButtonSprites.Add("MapKB", KeyboardKeyIcons["M"]);
        }
        // Overdrive, confirm and cancel keyboard prompts are fixed whatever the saved bindings
        // say.
        InputButtonSprites.Add("OverdriveKB", KeyboardKeyIcons["Shift"]);
		InputButtonSprites.Add("ConfirmKB", KeyboardKeyIcons["Space"]);
		InputButtonSprites.Add("CancelKB", KeyboardKeyIcons["Escape"]);

		// Gamepad prompts are fixed, and several actions share one sprite; for example, Slot1 and
		// Confirm both use the green button.
		InputButtonSprites.Add("Slot0XBox", UIButtonIcons["GamepadButtonBlue"]);
        InputButtonSprites.Add("Slot1XBox", UIButtonIcons["GamepadButtonGreen"]);
        InputButtonSprites.Add("Slot2XBox", UIButtonIcons["GamepadButtonYellow"]);
        InputButtonSprites.Add("Slot3XBox", UIButtonIcons["GamepadButtonRed"]);
        InputButtonSprites.Add("Slot4XBox", UIButtonIcons["LeftButton"]);
        InputButtonSprites.Add("Slot5XBox", UIButtonIcons["RightButton"]);

        InputButtonSprites.Add("OverdriveXBox", UIButtonIcons["RightTrigger"]);
        InputButtonSprites.Add("EquipMenuXBox", UIButtonIcons["LeftTrigger"]);
		InputButtonSprites.Add("ConfirmXBox", UIButtonIcons["GamepadButtonGreen"]);
		InputButtonSprites.Add("CancelXBox", UIButtonIcons["GamepadButtonRed"]);
		InputButtonSprites.Add("InteractXBox", UIButtonIcons["GamepadButtonBlue"]);
        InputButtonSprites.Add("MapXBox", UIButtonIcons["R3"]);

        InputButtonSprites.Add("Slot0PS", UIButtonIcons["PSSquare"]);
        InputButtonSprites.Add("Slot1PS", UIButtonIcons["PSX"]);
        InputButtonSprites.Add("Slot2PS", UIButtonIcons["PSTriangle"]);
        InputButtonSprites.Add("Slot3PS", UIButtonIcons["PSCircle"]);
        InputButtonSprites.Add("Slot4PS", UIButtonIcons["PSL1"]);
        InputButtonSprites.Add("Slot5PS", UIButtonIcons["PSR1"]);

        InputButtonSprites.Add("OverdrivePS", UIButtonIcons["PSR2"]);
        InputButtonSprites.Add("EquipMenuPS", UIButtonIcons["PSL2"]);
		InputButtonSprites.Add("ConfirmPS", UIButtonIcons["PSX"]);
		InputButtonSprites.Add("CancelPS", UIButtonIcons["PSCircle"]);
		InputButtonSprites.Add("InteractPS", UIButtonIcons["PSSquare"]);
		InputButtonSprites.Add("MapPS", UIButtonIcons["R3"]);

        // The Switch set swaps the sheet's A/B and X/Y sprites, so Confirm uses SwitchB and Cancel
        // uses SwitchA.
        InputButtonSprites.Add("Slot0Switch", UIButtonIcons["SwitchY"]);
        InputButtonSprites.Add("Slot1Switch", UIButtonIcons["SwitchB"]);
        InputButtonSprites.Add("Slot2Switch", UIButtonIcons["SwitchX"]);
        InputButtonSprites.Add("Slot3Switch", UIButtonIcons["SwitchA"]);
        InputButtonSprites.Add("Slot4Switch", UIButtonIcons["SwitchL"]);
        InputButtonSprites.Add("Slot5Switch", UIButtonIcons["SwitchR"]);

        InputButtonSprites.Add("OverdriveSwitch", UIButtonIcons["SwitchZR"]);
        InputButtonSprites.Add("EquipMenuSwitch", UIButtonIcons["SwitchZL"]);
		InputButtonSprites.Add("ConfirmSwitch", UIButtonIcons["SwitchB"]);
		InputButtonSprites.Add("CancelSwitch", UIButtonIcons["SwitchA"]);
		InputButtonSprites.Add("InteractSwitch", UIButtonIcons["SwitchY"]);
		InputButtonSprites.Add("MapSwitch", UIButtonIcons["R3"]);
	}

    /// <summary>
    /// An empty name falls back to "Confirm". For a gamepad, switchGamepad outranks psGamepad, so
    /// with both true, Confirm resolves to "ConfirmSwitch". A key missing from the table makes the
    /// indexer throw KeyNotFoundException.
    /// </summary>
    public static Sprite GetInputSprite(ChaosInputDevice.InputScheme inputScheme, string inputName = "Confirm")
    {
        if(inputName == string.Empty)
            inputName = "Confirm";
        
        string scheme = "KB";
        if(inputScheme != ChaosInputDevice.InputScheme.Keyboard)
        {
            scheme = (psGamepad ? "PS" : "XBox");
            if(switchGamepad)
                scheme = "Switch";
        }

        return InputButtonSprites[inputName + scheme];
    }
    #endregion

    #region MonoBehaviour hooks
    /// <summary>
    /// Each child path looked up below must exist under this object, or the Find call returns null
    /// and the following access fails.
    /// </summary>
    public void Awake()
    {
        //singleton setup
        if(instance != null && instance != this)
        {
            Destroy(this.gameObject);
            return;
        }
        instance = this;
        // Keeps the HUD alive across scene loads, which is why a second copy from a later scene
        // destroys itself above.
        DontDestroyOnLoad(gameObject);

        //money counter set-up
        money = transform.Find("MoneyCount").gameObject;
        goldText = transform.Find("MoneyCount/GoldText").GetComponent <Text>();
        goldIcon = transform.Find("MoneyCount/GoldIcon").GetComponent<Image>();
        platinumText = transform.Find("MoneyCount/PlatinumText").GetComponent<Text>();

        //pause menu set-up
        pauseMenu = transform.Find("PauseMenu").GetComponent<PauseMenuUI>();
        pauseMenu.gameObject.SetActive(false);

        //notice box
        notice = transform.Find("NoticeBox/Text").GetComponent<Text>();
        notice.gameObject.SetActive(false);
        TextManager.AddUIRef(string.Empty, notice, true);

        //Player Lower HUd
        P1Hud = new LowerHUD(transform.Find("P1LowerHUD"));
        P2Hud = new LowerHUD(transform.Find("P2LowerHUD"));

        //dialog manager
        dialogManager = transform.Find("DialogBox").GetComponent<DialogManager>();
        deathSummary = transform.Find("DeathSummary").GetComponent<DeathSummaryUI>();
    }

    /// <summary>
    /// The notice is pushed every frame, so changing noticeText alone is enough to show or hide it.
    /// </summary>
    void Update()
    {
        if(noticeText != string.Empty && ChaosStopwatch.Check(noticeStopwatchID))
            noticeText = string.Empty;
        
        SetNoticeText(noticeText);
        
        P1Hud.Update();
        P2Hud.Update();

        // The counter is refreshed every frame while allowed, and hidden whenever the status is
        // off or either wallet is missing.
        if(moneyStatus && Player.platWallet != null && Player.goldWallet != null)
        {//do once to disable shen player variables are unit
            if(!money.activeSelf)
                money.SetActive(true);

            platinumText.text = Player.platWallet.balance.ToString();
            goldText.text = Player.goldWallet.balance.ToString();
        }
        else if(money.activeSelf)
	        money.SetActive(false);
    }
    #endregion

    #region Public interface
    public static void SetMoneyStatus(bool givenStatus = true)
    {
	    moneyStatus = givenStatus;
    }

    /// <summary>
    /// An ID of -1 targets both HUDs, 0 targets P1, and any other value targets P2.
    /// </summary>
    public static void ToggleLowerHud(bool enable = true, int playerID = -1)
    {
        if(playerID == -1)
        {//Both
            if(enable)
            {
                P1Hud.Show();
                P2Hud.Show();
            }
            else
            {
                P1Hud.Hide();
                P2Hud.Hide();
            }
        }
        else if(playerID == 0)
        {
            if(enable)
                P1Hud.Show();
            else
                P1Hud.Hide();
        }
        else
        {
            if(enable)
                P2Hud.Show();
            else
                P2Hud.Hide();
        }
    }

    /// <summary>
    /// Writes the balances at once, without waiting for Update; both wallets must already exist.
    /// </summary>
    public static void UpdateWalletCount()
    {
        goldText.text = Player.goldWallet.balance.ToString();
        platinumText.text = Player.platWallet.balance.ToString();
    }

    /// <summary>
    /// Each call replaces the current message and starts a new timer, 3 seconds by default.
    /// </summary>
    public static void BroadcastNoticeMessage(string givenMsg, float givenTime = 3.0f)
    {
        noticeText = givenMsg;
        noticeStopwatchID = ChaosStopwatch.Begin(givenTime, false);
    }

    private void SetNoticeText(string msg = "")
    {
        if(msg == string.Empty)
            notice.gameObject.SetActive(false);
        else
        {
            notice.text = msg;
            notice.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Claims a lowerHUD for the given player and passes a reference back.
    /// </summary>
    /// <param name="newPlayer">The player claiming the lowerHUD</param>
    /// <returns>The reference to the recently claimed lowerHUD</returns>
    public static LowerHUD ClaimLowerHUD(Player newPlayer)
    {
        // IDs other than 0 and 1 claim nothing and get null.
        if(newPlayer.playerID == 0)
        {
            P1Hud.Claim(newPlayer);
            return P1Hud;
        }
        else if(newPlayer.playerID == 1)
        {
            P2Hud.Claim(newPlayer);
            return P2Hud;
        }
        else
            return null;
    }

    /// <summary>
    /// Closing happens only while the menu has focus, and the menu's own TogglePause runs before it
    /// is deactivated. Opening activates the menu first so that TogglePause runs on an active
    /// object.
    /// </summary>
    public static void TogglePause()
    {
	    if(pauseMenu.gameObject.activeSelf)
	    {
	    	if(pauseMenu.hasFocus)
	    	{
		        pauseMenu.TogglePause();
		        pauseMenu.gameObject.SetActive(false);
	    	}
	    }
	    else
	    {
	        pauseMenu.gameObject.SetActive(true);
	        pauseMenu.TogglePause();
	    }
    }

    /// <summary>
    /// Counts as leaving when Cancel is released or the player's state machine has moved to any
    /// state other than Idle, Run or Paused.
    /// </summary>
    public static bool PlayerLeftMenu(Player p)
    {
        return (p.inputDevice.GetButtonUp("Cancel") ||
		   (p.fsm.currentStateName != "Idle" &&
            p.fsm.currentStateName != "Run" &&
            p.fsm.currentStateName != "Paused"));
    }
    #endregion

    /// <summary>
    /// Skips a HUD that Awake has not created yet.
    /// </summary>
    public static void RefreshCDUI()
    {
        if (P1Hud != null)
            P1Hud.cooldownUI.RefreshEntries();
        if (P2Hud != null)
            P2Hud.cooldownUI.RefreshEntries();
    }
}
