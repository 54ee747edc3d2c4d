/*
 * Runs the title screen as a three-state machine. Standby waits for any button, Menu moves a
 * highlighted option and acts on it, and Options hands input to the options menu until it gives
 * control back. Start pins the camera, switches the audio snapshot and clears leftover UI from a
 * previous session; StartGame undoes the camera lock and loads the next level. Update dispatches
 * to HandleNavigation or HandleMenuStates, and keeps the two-player and versus entries greyed
 * while fewer than two input devices are connected.
 */
using Chaos;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public class TitleScreen : MonoBehaviour {
    public enum TitleScreenState { Standby, Menu, Options }

    private Animator anim;
    public AudioMixer masterMixer;
    private Text[] menuTextOpts;
    public int currentMenuIndex;
    public int disabledFontSize;
    public int enabledFontSize;
    private GameObject titleMenu;
    private Image overlayImage;
    private Image logoImage;
    private int frameSkip;
    private Graphic[] graphicComps;
    private float contestantSpawnInterval;
    private int contestantStopwatchID;
    private GameObject enemyPortalPrefab;
    private Contestant p1Contestant;
    private Contestant p2Contestant;
    private float[] menuOptionYVal;

    public TitleScreenState currentState;

    // can use these to reliably move things around if more menu options are added
    public int multiplayerOptIndex;
    public int versusOptIndex;

    /// <summary>
    /// Set at the end of Start; SelectMenuIndex plays the move sound only after this is true.
    /// </summary>
    private bool startCompleted;

    private void Awake(){
        this.currentState = TitleScreenState.Standby;
        this.frameSkip = 2;
        this.currentMenuIndex = 0;

        TextManager.AddUIRef("titleScreen-startPrompt", transform.Find("BGImage/StartPrompt/Text").GetComponent<Text>());

        // Array position is the menu index: ConfirmMenuOption's cases and multiplayerOptIndex and
        // versusOptIndex below rely on this order.
        this.menuTextOpts = new Text[6];
        this.menuTextOpts[0] = transform.Find("TitleMenu/SinglePlayer").GetComponent<Text>();
        TextManager.AddUIRef("titleScreen-onePlayer", this.menuTextOpts[0]);
        this.menuTextOpts[1] = transform.Find("TitleMenu/TwoPlayers").GetComponent<Text>();
        TextManager.AddUIRef("titleScreen-twoPlayers", this.menuTextOpts[1]);
        this.menuTextOpts[2] = transform.Find("TitleMenu/Versus").GetComponent<Text>();
        TextManager.AddUIRef("titleScreen-versus", this.menuTextOpts[2]);
        this.menuTextOpts[3] = transform.Find("TitleMenu/Options").GetComponent<Text>();
        TextManager.AddUIRef("titleScreen-options", this.menuTextOpts[3]);
        this.menuTextOpts[4] = transform.Find("TitleMenu/Credits").GetComponent<Text>();
        TextManager.AddUIRef("titleScreen-credits", this.menuTextOpts[4]);
        this.menuTextOpts[5] = transform.Find("TitleMenu/Exit").GetComponent<Text>();
        TextManager.AddUIRef("titleScreen-exit", this.menuTextOpts[5]);

        // Must match the TwoPlayers and Versus positions in menuTextOpts; Update and
        // SelectMenuIndex use these indexes to grey those entries.
        this.multiplayerOptIndex = 1;
        this.versusOptIndex = 2;

        this.overlayImage = transform.Find("BGImage/Overlay").GetComponent<Image>();
        this.logoImage = transform.Find("Logo").GetComponent<Image>();
        transform.Find("BGImage/ExtraInfo/Version").GetComponent<Text>().text = "V1.01";
        this.graphicComps = this.GetComponentsInChildren<Graphic>();
        this.titleMenu = transform.Find("TitleMenu").gameObject;
        this.anim = GetComponent<Animator>();
    }

    private void Start() {
        // The camera is held at this spot with player tracking off until StartGame releases the
        // lock.
        Vector3 menuPos = new Vector3(0, 0, -10);
        masterMixer.FindSnapshot("TitleScreen").TransitionTo(0f);
        Camera.main.transform.position = menuPos;
        GameController.cameraController.spawnPos = menuPos;
        GameController.cameraController.disablePlayerTracking = true;
        GameController.cameraController.lockToSpawnPos = true;
        
        // these UI pieces are clearing thenmselves, but this is a safety
        if (CharacterSelectUI.P1CharacterSelectUI != null)
            CharacterSelectUI.P1CharacterSelectUI.Disable(true);
        
        if (CharacterSelectUI.P2CharacterSelectUI != null)
            CharacterSelectUI.P2CharacterSelectUI.Disable(true);

        GameController.coopOn = false;
        GameController.TogglePvpMode(false);
        GameUI.BroadcastNoticeMessage(" ", 3);
        if (GameController.stageTitleUI != null) {
            GameController.stageTitleUI.StopAnnounce();
        }

        GameUI.SetMoneyStatus(false);

        SelectMenuIndex(currentMenuIndex);
        startCompleted = true;
    }
    
    private void Update(){
        if (this.currentState == TitleScreenState.Menu) {
            HandleNavigation();
        } else {
            HandleMenuStates();
        }
        
        // Rechecked every frame, so plugging in or removing a controller while two-player or
        // versus is highlighted switches it between the greyed and selected colors. The color
        // comparison restyles the entry only when its look must change.
        if (currentMenuIndex == multiplayerOptIndex || currentMenuIndex == versusOptIndex) {
            if (!AllowMultiplayer() && this.menuTextOpts[this.currentMenuIndex].color != Globals.uiNotSelectedColor) {
                ToggleMenuOption(this.menuTextOpts[this.currentMenuIndex], true, true);
            } else if (AllowMultiplayer() && this.menuTextOpts[this.currentMenuIndex].color != Globals.uiSelectedColor) {
                ToggleMenuOption(this.menuTextOpts[this.currentMenuIndex], true, false);
            }
        }
    }

    /// <summary>
    /// Handles the non-Menu states; input for the Menu state is handled in HandleNavigation.
    /// </summary>
    public void HandleMenuStates() {
        bool menuCompleted = false;
        switch (this.currentState) {
            case TitleScreenState.Standby:
                // When a button is pressed, enter the Menu
                if (InputController.GetAnyDeviceButtonDown("Confirm") != null
                 || InputController.GetAnyDeviceButtonDown("Skill0") != null
                 || InputController.GetAnyDeviceButtonDown("Skill1") != null
                 || InputController.GetAnyDeviceButtonDown("Skill2") != null
                 || InputController.GetAnyDeviceButtonDown("Skill3") != null
                 || InputController.GetAnyDeviceButtonDown("Skill4") != null
                 || InputController.GetAnyDeviceButtonDown("Skill5") != null
                 || InputController.GetAnyDeviceButtonDown("EquipMenu") != null
                 || InputController.GetAnyDeviceButtonDown("Overdrive") != null
                 || InputController.GetAnyDeviceButtonDown("Map") != null
                 || InputController.GetAnyDeviceButtonDown("Cancel") != null
                 || InputController.GetAnyDeviceButtonDown("Interact") != null
                 || InputController.GetAnyDeviceButtonDown("Menu") != null) {
                    // Reached when any listed button is pressed on any device; from the next
                    // frame, Update routes input to HandleNavigation.
                    this.anim.Play("Menu", -1, 0f);
                    SoundManager.PlayConfirmAudio();
                    this.currentState = TitleScreenState.Menu;
                }
                break;

            case TitleScreenState.Options:
                // Waits until the options menu sets releaseControlToParent, then hides it,
                // restores the title menu and unpauses the music.
                if (GameController.optionsMenu.releaseControlToParent == true) {
                    GameController.optionsMenu.gameObject.SetActive(false);
                    this.Show();
                    SoundManager.BGMPaused = false;
                    menuCompleted = true;

                    // A queued data reset loads InitialLoad instead of staying on the title.
                    if (GameController.resetGameDataQueued) {
                        GameController.LoadLevel("InitialLoad");
                    }
                }
                break;

            default:
                // none
                break;
        }

        if (menuCompleted == true) {
            this.currentState = TitleScreenState.Menu;
        }
    }

    /// <summary>
    /// Down raises the index and Up lowers it, and SelectMenuIndex wraps it. From Exit (5), Down
    /// gives 6, which becomes 0; from 0, Up gives -1, which becomes 5. dirInput is true, so the
    /// hidden-cursor check does not block the move.
    /// </summary>
    public void HandleNavigation() {
        // Menu Selection
        if (InControl.InputManager.ActiveDevice.Direction.Down.WasPressed) {
            this.currentMenuIndex++;
            SelectMenuIndex(this.currentMenuIndex, true);
        } else if (InControl.InputManager.ActiveDevice.Direction.Up.WasPressed) {
            this.currentMenuIndex--;
            SelectMenuIndex(this.currentMenuIndex, true);
        }

        // Menu Action Choice
        if (InputController.GetAnyDeviceButtonDown("Confirm") != null) {
            this.ConfirmMenuOption();
        } else if (InputController.GetAnyDeviceButtonDown("Cancel") != null) {
            this.anim.Play("CancelMenu", -1, 0f);
            this.currentState = TitleScreenState.Standby;
        }

    }

    /// <summary>
    /// Fades the logo and options back in over 0.5 seconds after the options menu closes.
    /// </summary>
    public void Show(){
        this.titleMenu.SetActive(true);
        this.logoImage.CrossFadeAlpha(1f, 0.5f, false);

        foreach (Text t in this.menuTextOpts){
            t.CrossFadeAlpha(1, 0.5f, false);
        }
    }

    /// <summary>
    /// The counterpart of Show, fading over 0.3 seconds; it is called when Options opens.
    /// </summary>
    public void Hide(){
        this.logoImage.CrossFadeAlpha(0f, 0.3f, false);

        foreach (Text t in this.menuTextOpts){
            t.CrossFadeAlpha(0f, 0.3f, false);
        }

        this.titleMenu.SetActive(false);
    }

    public void SelectMenuIndex(int newIndex) {
        SelectMenuIndex(newIndex, false);
    }

    /// <summary>
    /// Ignored outside the Menu state, and also ignored while the mouse cursor is hidden unless the
    /// call comes from directional input.
    /// </summary>
    public void SelectMenuIndex(int newIndex, bool dirInput = false) {
        if (GameController.mouseCursor.Hidden && !dirInput) {
            return;
        }

        if (this.currentState != TitleScreenState.Menu) {
            return;
        }

        this.currentMenuIndex = newIndex;
        if (this.currentMenuIndex >= this.menuTextOpts.Length) {
            this.currentMenuIndex = 0;
        } else if (this.currentMenuIndex < 0) {
            this.currentMenuIndex = this.menuTextOpts.Length - 1;
        }

        // Exactly one entry gets the enlarged selected style, and all others are reset to the
        // small not-selected style.
        for (int i = 0; i < this.menuTextOpts.Length; ++i) {
            if (this.currentMenuIndex == i) {
                // A selected two-player or versus entry keeps the enlarged size but takes the
                // not-selected color when only one device is connected.
                if (this.currentMenuIndex == multiplayerOptIndex && !AllowMultiplayer()) {
                    ToggleMenuOption(this.menuTextOpts[i], true, true);
                } else if (this.currentMenuIndex == versusOptIndex && !AllowMultiplayer()) {
                    ToggleMenuOption(this.menuTextOpts[i], true, true);
                } else {
                    ToggleMenuOption(this.menuTextOpts[i], true);
                }
            } else {
                ToggleMenuOption(this.menuTextOpts[i], false);
            }
        }
        
        if (startCompleted) {
            SoundManager.PlayAudio("MenuMove");
        }
    }

    /// <summary>
    /// Selected entries use enabledFontSize and the selected color, and disableSelected keeps that
    /// size but overrides the color. Unselected entries use disabledFontSize. All sizes go through
    /// GetAdjustedFontSize.
    /// </summary>
    public void ToggleMenuOption(Text menuOpt, bool enable = true, bool disableSelected = false) {
        if (enable) {
            menuOpt.color = Globals.uiSelectedColor;
            menuOpt.fontSize = TextManager.GetAdjustedFontSize(enabledFontSize);
            if (disableSelected) menuOpt.color = Globals.uiNotSelectedColor;
        } else {
            menuOpt.color = Globals.uiNotSelectedColor;
            menuOpt.fontSize = TextManager.GetAdjustedFontSize(disabledFontSize);
        }
    }

    /// <summary>
    /// True only when InControl reports two or more devices.
    /// </summary>
    public bool AllowMultiplayer() {
        return (InControl.InputManager.Devices.Count > 1);
    }

    /// <summary>
    /// Only acts in the Menu state. When AllowMultiplayer is false, the two multiplayer options
    /// play an error sound and show a dialog instead of starting a game.
    /// </summary>
    public void ConfirmMenuOption() {
        if (this.currentState != TitleScreenState.Menu) {
            return;
        }

        switch (this.currentMenuIndex) {
            case 0: // Single Player
                SoundManager.PlayConfirmAudio();
                this.StartGame();
                break;

            case 1: // Two Player
                if (!AllowMultiplayer()) {
                    SoundManager.PlayAudio("MenuError");
                    GlobalDialog.Display("titleScreen-connect2ndController");
                } else {
                    SoundManager.PlayConfirmAudio();
                    this.StartGame();
                    // coopOn is set after StartGame returns, replacing the false value that Start
                    // assigned.
                    GameController.coopOn = true;
                }
                break;
            case 2: // PvP
                if (!AllowMultiplayer()) {
                    SoundManager.PlayAudio("MenuError");
                    GlobalDialog.Display("titleScreen-connect2ndController");
                } else {
                    SoundManager.PlayConfirmAudio();
                    // Versus loads the PvP level and also marks co-op as on.
                    this.StartGame(true);
                    GameController.coopOn = true;
                }
                break;
            case 3: // Options
                // releaseControlToParent is reset so that HandleMenuStates stays in Options until
                // the options menu sets it again.
                this.currentState = TitleScreenState.Options;
                GameController.optionsMenu.gameObject.SetActive(true);
                GameController.optionsMenu.releaseControlToParent = false;
                this.Hide();
                SoundManager.PlayConfirmAudio();
                break;
            case 4: // Credits
                // Set before LoadLevel so the value is in place when Credits loads.
                Credits.transitionToTitle = true;
                GameController.LoadLevel("Credits");
                SoundManager.PlayConfirmAudio();
                break;
            case 5: // Exit
                SoundManager.PlayConfirmAudio();
                GameController.Quit();
                break;
        }
    }

    /// <summary>
    /// Reverses Start's camera setup, clears level stats and turns the money status on except in
    /// PvP. PvP goes straight to its level; otherwise the tutorial loads until
    /// gameData.tutorialCleared is set, and PlayerRoom loads after that.
    /// </summary>
    public void StartGame(bool loadPvP = false) {
        masterMixer.FindSnapshot("Default").TransitionTo(0.3f);
        GameController.cameraController.disablePlayerTracking = false;
        GameController.cameraController.spawnPos = new Vector3(0, 0, -10);
        GameController.cameraController.lockToSpawnPos = false;
        GameController.ClearLevelStats(true);
        GameUI.SetMoneyStatus(!loadPvP);
        if (loadPvP) {
            GameController.LoadLevel("PvP");
            return;
        }

        if (!GameDataManager.gameData.tutorialCleared) {
            GameController.LoadLevel("Tutorial");
        } else {
            GameController.LoadLevel("PlayerRoom");
        }
    }
}
