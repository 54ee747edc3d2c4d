/*
 * Runs a stick-and-button options screen for video, audio, gameplay and system settings. Awake
 * finds every widget by its path in the hierarchy and registers the labels with TextManager.
 * OnEnable loads GameDataManager.gameSettings into the widgets and applies them, and OnDisable
 * writes the widgets back and saves. Each Update reads Confirm and Cancel, lets HandleValueUpdates
 * act on the selected row and reapply all live values, and then moves the selection through
 * HandleNavigation. A pending confirmation dialog, polled by HandleConfirmationProgress, freezes
 * navigation, selection, clicks and value handling until it resolves.
 */
using InControl;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;

public class OptionsMenu : MonoBehaviour
{
    /// <summary>
    /// When true, Update returns at once and the menu ignores input. It is set by Cancel, by the
    /// Back row, by a confirmed language change and by a finished data reset. Nothing in this class
    /// sets it back to false, so whatever owns the menu has to clear it to return control.
    /// </summary>
    public bool releaseControlToParent;

    // input handling
    private bool inputReceived;
    /// <summary>
    /// A stick or d-pad direction counts as pressed only above this value. Navigation unlocks only
    /// when both directions on an axis are at or below it.
    /// </summary>
    private float minDeadRange = 0.3f;
    /// <summary>
    /// Each frame that left or right is held past minDeadRange on a slider row moves the slider by
    /// this amount, so 100 held frames move it by 1.0.
    /// </summary>
    private float sliderIncrementAmount = 0.01f;

    // input approval
    private bool confirmationRequired;    

    // navigation
    private int currentIndex = 0;
    /// <summary>
    /// Set after one vertical step so that a held direction moves the selection by only one row. It
    /// is cleared once up and down are both released.
    /// </summary>
    private bool vertNavLocked;
    /// <summary>
    /// The horizontal version of vertNavLocked, for the resolution, gamepad and language rows.
    /// HandleValueUpdates clears it after its switch.
    /// </summary>
    private bool horiNavLocked;
    
    //option text list in order from top to bottom
    List<Text> settingsTextList;

    // resolution stuffs
    Text currentResolutionText;
    /// <summary>
    /// Rebuilt from Screen.resolutions on each OnEnable.
    /// </summary>
    List<Resolution> supportedResolutions;
    Resolution originalResolution;
    bool originalFullScreenSetting;
    /// <summary>
    /// The resolution being browsed with left and right. It reaches the screen only when Confirm is
    /// pressed on row 0.
    /// </summary>
    Resolution tempResolution;
    /// <summary>
    /// Index into supportedResolutions for tempResolution. It wraps at both ends.
    /// </summary>
    int resolutionSelectionIndex;
    
    // video stuffs
    GameObject fullScreenFill;
    GameObject vSyncFill;

    // camera settings stuffs
    GameObject systemCursorFill;

    // video settings stuffs
    Slider brightnessIntensity;

    // audio mixing stuffs
    Slider bgmVolume;
    Slider sfxVolume;
    /// <summary>
    /// Both mixers are resolved in OnEnable from groups under the sound manager's master mixer.
    /// </summary>
    AudioMixer bgmMixer;
    AudioMixer sfxMixer;

    // gameplay settings stuffs
    Slider cameraShakeIntensity;    
    Slider minimapSize;
    /// <summary>
    /// Records whether the minimap was active when the menu opened. HandleValueUpdates activates
    /// the minimap whenever its size is above zero, and OnDisable uses this flag to turn it off
    /// again.
    /// </summary>
    bool minimapWasEnabled;
    GameObject numbersFill;

    /// <summary>
    /// The gamepad setting is 0 to 2 and is shown as 1 to 3. The temp value is browsed, and the
    /// current value is the one applied and saved.
    /// </summary>
    Text currentGamepadText;
    int currentGamepadValue;
    int tempGamepadValue;

    // chaos language
    Text currentLanguageText;
    /// <summary>
    /// The saved and applied language. tempChaosLang is only a preview while row 11 is selected.
    /// </summary>
    ChaosLang currentChaosLang;
    ChaosLang tempChaosLang;
    int languageSelectionIndex;

    bool requestConfirmation;
    ConfigMenu configMenu;
    bool hasFocus;

    /// <summary>
    /// True from the moment a confirmation request is submitted until HandleConfirmationProgress
    /// sees that ConfirmHandlerUI has finished with it.
    /// </summary>
    bool confirmationRequested;
    /// <summary>
    /// The last result polled from ConfirmHandlerUI. Once it is true, HandleConfirmationRequest
    /// lets the guarded action through until ResetConfirmation clears it.
    /// </summary>
    bool confirmationStatus;
    
    /// <summary>
    /// Counts accepted dialogs for the reset-data row. The reset runs only when it reaches
    /// resetConfirmReq, and any refusal sets it back to 0.
    /// </summary>
    int confirmCount;
    int resetConfirmReq = 3;

    // Use this for initialization
    void Awake()
    {
        //assign options text
        Text resolutionText = transform.Find("VideoSettings/Resolution/Text").GetComponent<Text>();
        // The order of settingsTextList below sets the row indices: 0 resolution, 1 fullscreen, 2
        // brightness, 3 vsync, 4 system cursor, 5 music, 6 sfx, 7 camera shake, 8 minimap, 9
        // numbers, 10 gamepad, 11 language, 12 config, 13 reset data, 14 defaults, 15 back.
        Text fullScreenText = transform.Find("VideoSettings/FullScreen/Text").GetComponent<Text>();
        Text brightnessText = transform.Find("VideoSettings/Brightness/Text").GetComponent<Text>();
        Text vSyncText = transform.Find("VideoSettings/VSync/Text").GetComponent<Text>();
        Text systemCursorText = transform.Find("VideoSettings/SystemCursor/Text").GetComponent<Text>();

        Text musicText = transform.Find("AudioSettings/Music/Text").GetComponent<Text>();
        Text sfxText = transform.Find("AudioSettings/SFX/Text").GetComponent<Text>();

        Text cameraShakeText = transform.Find("GameplaySettings/CameraShake/Text").GetComponent<Text>();
        Text minimapSizeText = transform.Find("GameplaySettings/MinimapSize/Text").GetComponent<Text>();
        Text numbersText = transform.Find("GameplaySettings/Numbers/Text").GetComponent<Text>();
        Text gamepadText = transform.Find("GameplaySettings/Gamepad/Text").GetComponent<Text>();

        Text languageText = transform.Find("SystemSettings/Language/Text").GetComponent<Text>();
        Text configText = transform.Find("SystemSettings/ConfigText").GetComponent<Text>();
        Text resetDataText = transform.Find("SystemSettings/ResetData").GetComponent<Text>();

        Text setToDefaultsText = transform.Find("ResetText").GetComponent<Text>();
        Text goBackText = transform.Find("BackText").GetComponent<Text>();

        // The switch cases in HandleValueUpdates and the row-6 check in PlayMenuMoveSound use
        // these positions. Inserting or reordering an entry means renumbering those cases.
        settingsTextList = new List<Text>()
        {
                resolutionText, fullScreenText, brightnessText, vSyncText, systemCursorText,
                musicText, sfxText, cameraShakeText, minimapSizeText, numbersText, gamepadText,
                languageText, configText, resetDataText, setToDefaultsText, goBackText
        };

        // The banner and title texts are localized like the rows but are not selectable, so they
        // stay out of settingsTextList.
        Text optionsMenuText = transform.Find("VideoSettings/TitleText").GetComponent<Text>();
        Text optionsMenuText1 = transform.Find("Title").GetComponent<Text>();
        Text optionsMenuText2 = transform.Find("AudioSettings/TitleText").GetComponent<Text>();
        Text optionsMenuText3 = transform.Find("GameplaySettings/TitleText").GetComponent<Text>();
        Text optionsMenuText4 = transform.Find("SystemSettings/TitleText").GetComponent<Text>();
        
        // ui banners and titles
        TextManager.AddUIRef("optionsMenu-title", optionsMenuText1);
        // Pairs each banner and row label with its key in TextManager.
        TextManager.AddUIRef("optionsMenu-videoBanner", optionsMenuText);

        TextManager.AddUIRef("optionsMenu-resolution", resolutionText);
        TextManager.AddUIRef("optionsMenu-fullscreen", fullScreenText);
        TextManager.AddUIRef("optionsMenu-brightness", brightnessText);
        TextManager.AddUIRef("optionsMenu-vsync", vSyncText);
        TextManager.AddUIRef("optionsMenu-systemCursor", systemCursorText);

        TextManager.AddUIRef("optionsMenu-audioBanner", optionsMenuText2);
        TextManager.AddUIRef("optionsMenu-music", musicText);
        TextManager.AddUIRef("optionsMenu-sfx", sfxText);

        TextManager.AddUIRef("optionsMenu-gameplayBanner", optionsMenuText3);
        TextManager.AddUIRef("optionsMenu-cameraShake", cameraShakeText);
        TextManager.AddUIRef("optionsMenu-minimapSize", minimapSizeText);       
        TextManager.AddUIRef("optionsMenu-numbers", numbersText);
        TextManager.AddUIRef("optionsMenu-gamepad", gamepadText);

        TextManager.AddUIRef("optionsMenu-systemBanner", optionsMenuText4);
        TextManager.AddUIRef("optionsMenu-language", languageText);
        TextManager.AddUIRef("optionsMenu-buttonConfig", configText);
        TextManager.AddUIRef("optionsMenu-resetData", resetDataText);

        TextManager.AddUIRef("optionsMenu-setDefaults", setToDefaultsText);
        TextManager.AddUIRef("optionsMenu-goBack", goBackText);
        
        // Collects the TextManager reference for each of the same Texts into optionsUITextRefs, in
        // the same order as above: title, then each banner followed by its rows, then defaults and
        // back.
        TextManager.optionsUITextRefs.Add(TextManager.GetUITextRef(optionsMenuText1));
        TextManager.optionsUITextRefs.Add(TextManager.GetUITextRef(optionsMenuText));

        TextManager.optionsUITextRefs.Add(TextManager.GetUITextRef(resolutionText));
        TextManager.optionsUITextRefs.Add(TextManager.GetUITextRef(fullScreenText));
        TextManager.optionsUITextRefs.Add(TextManager.GetUITextRef(brightnessText));
        TextManager.optionsUITextRefs.Add(TextManager.GetUITextRef(vSyncText));
        TextManager.optionsUITextRefs.Add(TextManager.GetUITextRef(systemCursorText));

        TextManager.optionsUITextRefs.Add(TextManager.GetUITextRef(optionsMenuText2));
        TextManager.optionsUITextRefs.Add(TextManager.GetUITextRef(musicText));
        TextManager.optionsUITextRefs.Add(TextManager.GetUITextRef(sfxText));

        TextManager.optionsUITextRefs.Add(TextManager.GetUITextRef(optionsMenuText3));
        TextManager.optionsUITextRefs.Add(TextManager.GetUITextRef(cameraShakeText));
        TextManager.optionsUITextRefs.Add(TextManager.GetUITextRef(minimapSizeText));
        TextManager.optionsUITextRefs.Add(TextManager.GetUITextRef(numbersText));
        TextManager.optionsUITextRefs.Add(TextManager.GetUITextRef(gamepadText));

        TextManager.optionsUITextRefs.Add(TextManager.GetUITextRef(optionsMenuText4));
        TextManager.optionsUITextRefs.Add(TextManager.GetUITextRef(languageText));
        TextManager.optionsUITextRefs.Add(TextManager.GetUITextRef(configText));
        TextManager.optionsUITextRefs.Add(TextManager.GetUITextRef(resetDataText));

        TextManager.optionsUITextRefs.Add(TextManager.GetUITextRef(setToDefaultsText));
        TextManager.optionsUITextRefs.Add(TextManager.GetUITextRef(goBackText));

        // A snapshot of the window size and fullscreen mode at the time of Awake.
        originalResolution = new Resolution();
        originalResolution.width = Screen.width;
        originalResolution.height = Screen.height;
        originalFullScreenSetting = Screen.fullScreen;

        currentResolutionText = transform.Find("VideoSettings/Resolution/ValueText").GetComponent<Text>();
        fullScreenFill = transform.Find("VideoSettings/FullScreen/ButtonToggle/Fill").gameObject;
        // The fullscreen toggle fill mirrors Screen.fullScreen. HandleValueUpdates sets it again
        // on every call.
        fullScreenFill.SetActive(Screen.fullScreen);

        vSyncFill = transform.Find("VideoSettings/VSync/ButtonToggle/Fill").gameObject;

        systemCursorFill = transform.Find("VideoSettings/SystemCursor/ButtonToggle/Fill").gameObject;

        brightnessIntensity = transform.Find("VideoSettings/Brightness/Slider").GetComponent<Slider>();
        
        bgmVolume = transform.Find("AudioSettings/Music/Slider").GetComponent<Slider>();
        sfxVolume = transform.Find("AudioSettings/SFX/Slider").GetComponent<Slider>();

        cameraShakeIntensity = transform.Find("GameplaySettings/CameraShake/Slider").GetComponent<Slider>();
        minimapSize = transform.Find("GameplaySettings/MinimapSize/Slider").GetComponent<Slider>();
        numbersFill = transform.Find("GameplaySettings/Numbers/ButtonToggle/Fill").gameObject;
        currentGamepadText = transform.Find("GameplaySettings/Gamepad/ValueText").GetComponent<Text>();

        currentLanguageText = transform.Find("SystemSettings/Language/ValueText").GetComponent<Text>();
        configMenu = transform.Find("ConfigMenu").GetComponent<ConfigMenu>();
        // The config submenu is exited once here. While configMenu.isActive is true, Update,
        // HandleNavigation, SelectOption and OptionClicked all return early and leave input to it.
        configMenu.ExitMenu(false);

        // The three value texts are registered with an empty key. Their text is written directly
        // in OnEnable and HandleValueUpdates.
        TextManager.AddUIRef(string.Empty, currentResolutionText);
        TextManager.AddUIRef(string.Empty, currentGamepadText);
        TextManager.AddUIRef(string.Empty, currentLanguageText);
    }

    // Use this for initialization
    void Start()
    {
        // run these methods on load in case the values have been predetermined
        Update();
        // OnEnable has already loaded the settings by this point, so this Update applies them
        // once. Deactivating the object here then runs OnDisable, which saves them. Each later
        // activation runs OnEnable again.
        gameObject.SetActive(false);
    }

    private void OnEnable()
    {
        // any time you enable the options menu, the last selected resolution of the game is now this one
        currentResolutionText.text = Screen.width + "-" + Screen.height;
        // Searches for the entry that matches both the current width and height. If none matches,
        // the index stays 0 and browsing starts at the first supported entry. For example, with
        // [1280x720, 1920x1080] and a 1920x1080 screen, the index becomes 1.
        supportedResolutions = GetSupportedResolutions();
        // i know this is annoying, but what happens when the stored resolution values are at the very start?
        // set it manually
        resolutionSelectionIndex = 0;
        for (int i = 0; i < supportedResolutions.Count; i++)
        {
            if (supportedResolutions[i].width == Screen.width)
            {
                if (supportedResolutions[i].height == Screen.height)
                {
                    resolutionSelectionIndex = i;
                    break;
                }
            }
        }

        tempResolution = supportedResolutions[resolutionSelectionIndex];

        fullScreenFill.SetActive(Screen.fullScreen);
        vSyncFill.SetActive(GameDataManager.gameSettings.vSync);
        // A vSyncCount of 1 waits for every vertical blank, and 0 turns vsync off.
        QualitySettings.vSyncCount = GameDataManager.gameSettings.vSync ? 1 : 0;

        systemCursorFill.SetActive(GameDataManager.gameSettings.systemCursor);
        // The game's own cursor gets the opposite flag to the systemCursor setting.
        GameController.mouseCursor.Toggle(!GameDataManager.gameSettings.systemCursor);
        
        brightnessIntensity.value = GameDataManager.gameSettings.brightness;
        // Color multiplication scales every channel, so a brightness of 0.5 gives an ambient color
        // of (0.5, 0.5, 0.5, 0.5).
        RenderSettings.ambientLight = brightnessIntensity.value * Color.white;

        // Takes the first group that matches "Master/BGM" and keeps the AudioMixer that owns it.
        // The SFX lookup below follows the same pattern.
        bgmMixer = GameController.soundManager.masterMixer.FindMatchingGroups("Master/BGM")[0].audioMixer;
        bgmVolume.value = GameDataManager.gameSettings.bgmVolume;
        // Pushes the loaded volume into the mixer now instead of waiting for the next
        // HandleValueUpdates.
        HandleAudioMixerValue(bgmVolume, bgmMixer, "bgmVolume");
        sfxMixer = GameController.soundManager.masterMixer.FindMatchingGroups("Master/SFX")[0].audioMixer;
        sfxVolume.value = GameDataManager.gameSettings.sfxVolume;
        HandleAudioMixerValue(sfxVolume, sfxMixer, "sfxVolume");
        
        cameraShakeIntensity.value = GameDataManager.gameSettings.cameraShakeIntensity;
        minimapSize.value = GameDataManager.gameSettings.miniMapSize;

        // if we have the minimap, remember whether it was previously active
        if (GameController.minimap != null)
        {
            // Read before the first HandleValueUpdates can call Activate on the minimap.
            minimapWasEnabled = GameController.minimap.IsActive();
        }
        OverheadNumberPool.showNumbers = GameDataManager.gameSettings.numbers;
        numbersFill.SetActive(OverheadNumberPool.showNumbers);

        currentGamepadValue = GameDataManager.gameSettings.gamepadType;
        SetGamepadType(currentGamepadValue);
        // The label shows the value plus one, so a stored 0 reads as 1.
        currentGamepadText.text = TextManager.GetUIText("optionsMenu-gamepadValue") + (currentGamepadValue + 1).ToString();
        tempGamepadValue = currentGamepadValue;

        currentChaosLang = GameDataManager.gameSettings.chaosLang;
        currentLanguageText.text = TextManager.GetUIText("language-" + currentChaosLang);
        // The saved language's position in Globals.availableLangList, which is where left and
        // right browsing starts.
        languageSelectionIndex = Globals.availableLangList.IndexOf(currentChaosLang);
        tempChaosLang = currentChaosLang;

        configMenu.LoadSettings();

        // Every opening starts on the top row with no pending confirmation and confirmCount at
        // zero.
        currentIndex = 0;
        SelectOption(currentIndex);
        ResetConfirmation();
    }

    void OnDisable()
    {
        // Saves before the minimap is switched off, so the minimap size slider value is stored as
        // it was.
        SaveSettings();
        // If the minimap was off when the menu opened, it is turned off again, because
        // HandleValueUpdates activates it whenever the size is above zero.
        if (!minimapWasEnabled && GameController.minimap != null)
        {
            GameController.minimap.Disable();
        }

        // Interrupt any confirmations in progress.
        ConfirmHandlerUI.ForceQuitConfirmation();
    }

    /// <summary>
    /// Copies widget state back into gameSettings and then calls GameDataManager.SaveSettings. The
    /// vsync and cursor toggles keep their state only in their fill objects, so their activeSelf
    /// values are saved. Fullscreen comes from the Screen. Gamepad and language save only the
    /// applied values, never the values being browsed.
    /// </summary>
    private void SaveSettings()
    {
        GameDataManager.gameSettings.fullScreen = Screen.fullScreen;
        GameDataManager.gameSettings.brightness = brightnessIntensity.value;
        GameDataManager.gameSettings.bgmVolume = bgmVolume.value;
        GameDataManager.gameSettings.sfxVolume = sfxVolume.value;

        GameDataManager.gameSettings.cameraShakeIntensity = cameraShakeIntensity.value;
        GameDataManager.gameSettings.miniMapSize = minimapSize.value;
        GameDataManager.gameSettings.numbers = OverheadNumberPool.showNumbers;
        GameDataManager.gameSettings.gamepadType = currentGamepadValue;

        GameDataManager.gameSettings.vSync = vSyncFill.activeSelf;
        GameDataManager.gameSettings.systemCursor = systemCursorFill.activeSelf;

        GameDataManager.gameSettings.chaosLang = currentChaosLang;

        // pull from references to save out
        GameDataManager.SaveSettings();
    }

    /// <summary>
    /// The guards run in order: control released, submenu open, then a pending confirmation. Any
    /// one of them skips the whole frame.
    /// </summary>
    void Update()
    {
        if (releaseControlToParent)
        {
            return;
        }

        if (configMenu.isActive)
        {
            return;
        }

        // Returns false while a confirmation dialog is still in progress.
        if (!HandleConfirmationProgress())
        {
            return;
        }

        // A Confirm press on any device marks the selected row for action. HandleValueUpdates
        // clears the mark at its end.
        if (InputController.GetAnyDeviceButtonDown("Confirm") != null)
        {
            inputReceived = true;
        }
        else if (InputController.GetAnyDeviceButtonUp("Cancel") != null)
        {
            // Cancel is checked only when Confirm was not pressed this frame, and it acts on
            // release.
            releaseControlToParent = true;
            return;
        }
        
        //apply input received change, if there is one
        HandleValueUpdates(currentIndex);
        
        // Values are handled before navigation, so a Confirm acts on the row that was selected at
        // the start of the frame.
        HandleNavigation();
    }

    //arrow navigation
    public void HandleNavigation(int forcedIndex = -1)
    {
        // Public callers get the same guards as Update, so a click cannot move the selection under
        // the submenu or an open dialog.
        if (configMenu.isActive || !HandleConfirmationProgress())
        {
            return;
        }

        // A caller can pass a row index to jump straight to it. Passing -1 or the current row
        // falls through to the stick handling.
        if (forcedIndex != -1 && forcedIndex != currentIndex)
        {
            currentIndex = forcedIndex;
            SelectOption(currentIndex);
            SoundManager.PlayAudio("MenuMove");
            return;
        }

        //vertical movement
        if (!vertNavLocked)
        {
            if (InputManager.ActiveDevice.Direction.Down.Value > minDeadRange)
            {
                // Moving down wraps from the last row, 15, to row 0.
                currentIndex++;
                if (currentIndex >= settingsTextList.Count)
                {
                   currentIndex = 0;
                }
                SelectOption(currentIndex);
                vertNavLocked = true;
                SoundManager.PlayAudio("MenuMove");
            }
            else if (InputManager.ActiveDevice.Direction.Up.Value > minDeadRange)
            {
                // Moving up wraps from row 0 to the last row.
                currentIndex--;
                if (currentIndex < 0)
                {
                    currentIndex = settingsTextList.Count - 1;
                }
                SelectOption(currentIndex);
                vertNavLocked = true;
                SoundManager.PlayAudio("MenuMove");
            }
        }
        else
        {
            // Unlocks only after both up and down are released, so one push moves one row.
            if (InputManager.ActiveDevice.Direction.Down.Value <= minDeadRange && InputManager.ActiveDevice.Direction.Up.Value <= minDeadRange)
            {
                vertNavLocked = false;
            }
        }
    }

    public void SelectOption(int index)
    {
        // Highlights only the row at index and does not change currentIndex. An index outside 0 to
        // 15 leaves every row unselected.
        if (configMenu.isActive || !HandleConfirmationProgress())
        {
            return;
        }
        //we can use a passed in value to unilaterally set a new selected value
        for (int i = 0; i < settingsTextList.Count; i++)
        {
            settingsTextList[i].color = i == index ? Globals.uiSelectedColor : Globals.uiNotSelectedColor;
        }
    }

    IEnumerator SetCursorLock()
    {
        // we need to wait 2 frames before allowing input, for reasons?
        yield return null;
        // Resumes after two frames and then confines the cursor to the game window.
        yield return null;
        Cursor.lockState = UnityEngine.CursorLockMode.Confined;
    }

    //contains options where we received inputGiven declared true on the frame of post update
    //all values are set and unset so it doesn't matter if button is held
    void HandleValueUpdates(int index)
    {
        // Each case handles one row of settingsTextList. The returns inside the language,
        // reset-data and back cases skip everything after the switch, including the final clearing
        // of inputReceived.
        switch (index)
        {
            case 0:
                if (!horiNavLocked)
                {
                    if (InputManager.ActiveDevice.Direction.Left.Value > minDeadRange)
                    {
                        resolutionSelectionIndex--;
                        if (resolutionSelectionIndex < 0)
                        {
                            resolutionSelectionIndex = supportedResolutions.Count - 1;
                        }
                        horiNavLocked = true;
                    }
                    else if (InputManager.ActiveDevice.Direction.Right.Value > minDeadRange)
                    {
                        resolutionSelectionIndex++;
                        if (resolutionSelectionIndex >= supportedResolutions.Count)
                        {
                            resolutionSelectionIndex = 0;
                        }
                        horiNavLocked = true;
                    }

                    // The preview follows the index on every unlocked frame, even with no new
                    // input.
                    tempResolution = supportedResolutions[resolutionSelectionIndex];
                }

                if (inputReceived)
                {
                    // Applies the previewed size and keeps the current fullscreen mode.
                    Screen.SetResolution(tempResolution.width, tempResolution.height, Screen.fullScreen);
                    SoundManager.PlayConfirmAudio();
                    // NOTE: HACK
                    // This lets us grab the mouse after changing resolutions.
                    StartCoroutine(SetCursorLock());
                }
                break;
            case 1:
                if (inputReceived)
                {
                    // Flips fullscreen and keeps the current size.
                    Screen.SetResolution(Screen.width, Screen.height, !Screen.fullScreen);
                    SoundManager.PlayConfirmAudio();
                    // NOTE: HACK
                    // This lets us grab the mouse after switching between fullscreen and windowed.
                    StartCoroutine(SetCursorLock());
                }
                break;
            case 2:
                HandleSlider(brightnessIntensity);
                break;
            case 3:
                if (inputReceived)
                {
                    // The fill object holds the vsync state. The quality setting is derived from
                    // it right after the flip.
                    vSyncFill.SetActive(!vSyncFill.activeSelf);
                    QualitySettings.vSyncCount = vSyncFill.activeSelf ? 1 : 0;
                    SoundManager.PlayConfirmAudio();
                }

                break;
            case 4:
                if (inputReceived)
                {
                    systemCursorFill.SetActive(!systemCursorFill.activeSelf);
                    GameController.mouseCursor.Toggle(!systemCursorFill.activeSelf);
                    SoundManager.PlayConfirmAudio();
                }

                break;
            case 5:
                // we need to force un-pausing for a slider
                // because a non-sfx SFX could be paused
                if (SoundManager.BGMPaused)
                {
                    // BGM is unpaused while the music row is selected. The check after the switch
                    // pauses it again as soon as any other row is handled.
                    SoundManager.BGMPaused = false;
                }

                HandleSlider(bgmVolume);
                break;
            case 6:
                HandleSlider(sfxVolume);
                break;
            case 7:
                HandleSlider(cameraShakeIntensity);
                break;
            case 8:
                HandleSlider(minimapSize);
                break;
            case 9:
                if (inputReceived) //toggle
                {
                    OverheadNumberPool.showNumbers = !OverheadNumberPool.showNumbers;
                    SoundManager.PlayConfirmAudio();
                }
                
                break;
            case 10:
                if (!horiNavLocked)
                {
                    if (InputManager.ActiveDevice.Direction.Left.Value > minDeadRange)
                    {
                        tempGamepadValue--;
                        horiNavLocked = true;
                    }
                    else if (InputManager.ActiveDevice.Direction.Right.Value > minDeadRange)
                    {
                        tempGamepadValue++;
                        horiNavLocked = true;
                    }
                    // Wraps the value into 0 to 2. For example, 0 - 1 gives (-1 + 3) % 3 = 2, and
                    // 2 + 1 gives (3 + 3) % 3 = 0.
                    tempGamepadValue = Mathf.Clamp((tempGamepadValue + 3) % 3, 0, 2);
                }
                if (inputReceived)
                {
                    currentGamepadValue = tempGamepadValue;
                    SetGamepadType(currentGamepadValue);
                }
                break;
            case 11:                
                if (!horiNavLocked)
                {
                    if (InputManager.ActiveDevice.Direction.Left.Value > minDeadRange)
                    {
                        languageSelectionIndex--;
                        if (languageSelectionIndex < 0)
                        {
                            languageSelectionIndex = Globals.availableLangList.Count - 1;
                        }
                        horiNavLocked = true;
                    }
                    else if (InputManager.ActiveDevice.Direction.Right.Value > minDeadRange)
                    {
                        languageSelectionIndex++;
                        if (languageSelectionIndex >= Globals.availableLangList.Count)
                        {
                            languageSelectionIndex = 0;
                        }
                        horiNavLocked = true;
                    }

                    // The language preview follows the index on every unlocked frame.
                    tempChaosLang = Globals.availableLangList[languageSelectionIndex];
                }

                // Acts only when the previewed language differs from the applied one.
                if (inputReceived && currentChaosLang != tempChaosLang)
                {
                    // Require the user to confirm the change, because we have to reload the game.
                    if (!HandleConfirmationRequest(3))
                    {
                        // The first press submits a request with the argument 3. After an accept,
                        // HandleConfirmationProgress sets inputReceived, this case runs again, and
                        // the request passes because confirmationStatus is true.
                        return;
                    }

                    currentChaosLang = tempChaosLang;
                    TextManager.SetLanguage(currentChaosLang);
                    GameUI.dialogManager.InitDialogDicts(currentChaosLang);
                    SoundManager.PlayConfirmAudio();
                    releaseControlToParent = true;
                    // The new language is applied to TextManager and the dialog dictionaries
                    // before the title screen is loaded.
                    GameController.LoadLevel("TitleScreen");
                }
                break;
            case 12:
                if (inputReceived)
                {
                    configMenu.LoadMenu();
                    SoundManager.PlayConfirmAudio();
                }
                break;
            case 13:
                if (inputReceived)
                {
                    // Handle confirmation.
                    if (!HandleConfirmationRequest())
                    {
                        // The first Confirm only submits a request, passing confirmCount as its
                        // argument.
                        return;
                    }

                    confirmCount++;

                    if (confirmCount < resetConfirmReq)
                    {
                        // This is the reset-data sequence. Each accept raises confirmCount and,
                        // below 3, clears the status but keeps the count and submits the next
                        // request at once. The dialogs receive 0, 1 and 2, and only the third
                        // accept queues the reset. A refusal at any step resets the count through
                        // HandleConfirmationProgress.
                        ResetConfirmation(false);
                        inputReceived = true;
                        HandleConfirmationRequest();
                        // Locks vertical navigation so that a direction still held when the dialog
                        // closes does not move the selection.
                        vertNavLocked = true;
                        return;
                    }

                    GameController.resetGameDataQueued = true;
                    releaseControlToParent = true;
                }
                break;
            case 14:
                if (inputReceived)
                {
                    // Resets only the sliders and the numbers toggle. Resolution, vsync, cursor,
                    // gamepad and language keep their values. The shared refresh below applies the
                    // new values in the same frame.
                    ResetAllValuesToDefault();
                    SoundManager.PlayConfirmAudio();
                }
                break;
            case 15:
                if (inputReceived)
                {
                    releaseControlToParent = true;
                    return;
                }
                break;
            default:
                break;
        }

        // Everything from here to the end reapplies on every call, whichever row is selected.
        if (index != 5 && !SoundManager.BGMPaused)
        {
            SoundManager.BGMPaused = true;
        }

        if (InputManager.ActiveDevice.Direction.Left.Value <= minDeadRange && InputManager.ActiveDevice.Direction.Right.Value <= minDeadRange)
        {
            // Horizontal browsing unlocks only once left and right are both released.
            horiNavLocked = false;
        }

        //set the resolution text
        currentResolutionText.text = index == 0 ? tempResolution.width + "-" + tempResolution.height :
                                                    Screen.width + "-" + Screen.height;

        //set the fill for fullscreen regardless, idk if I care that much
        fullScreenFill.gameObject.SetActive(Screen.fullScreen);

        // The same mapping as in OnEnable: brightness times white.
        RenderSettings.ambientLight = brightnessIntensity.value * Color.white;

        // handle audio. at -80 the slider will completely cut off the sound of the mixer channel
        HandleAudioMixerValue(bgmVolume, bgmMixer, "bgmVolume");
        // See HandleAudioMixerValue for how the slider values become mixer levels.
        HandleAudioMixerValue(sfxVolume, sfxMixer, "sfxVolume");

        // camera shake
        CameraController.shakeIntensityMultiplier = cameraShakeIntensity.value * 2;

        // minimap size
        if (GameController.minimap != null && minimapSize.value <= 0)
        {
            // A size of zero or less hides the minimap. Any other size activates it, sets its size
            // percentage and fixes the camera's orthographic size at 30.
            GameController.minimap.Disable();
        }
        else if (GameController.minimap != null)
        {
            GameController.minimap.Activate();
            GameController.minimap.SetSizePercentage(minimapSize.value);
            GameController.minimap.minimapCamera.orthographicSize = 30f; 
        }

        numbersFill.gameObject.SetActive(OverheadNumberPool.showNumbers);

        // Shows the browsed gamepad value while row 10 is selected and the applied value
        // elsewhere, both plus one.
        currentGamepadText.text = TextManager.GetUIText("optionsMenu-gamepadValue") + ((index == 10 ? tempGamepadValue : currentGamepadValue) + 1).ToString();

        // language text
        if (index == 11)
        {
            // Previews the browsed language name while row 11 is selected. Elsewhere the applied
            // language is shown.
            TextManager.SetUITextFromDict(currentLanguageText, tempChaosLang);
            currentLanguageText.text = TextManager.GetUIText("language-" + tempChaosLang);
        }
        else
        {
            TextManager.SetUITextFromDict(currentLanguageText, currentChaosLang);
            currentLanguageText.text = TextManager.GetUIText("language-" + currentChaosLang);
        }
        // Clearing the flag makes one Confirm act once, even if the button is held.
        inputReceived = false;
    }

    List<Resolution> GetSupportedResolutions()
    {
        // Copies Screen.resolutions into a list in the order Unity returns them.
        List<Resolution> returnList = new List<Resolution>();
        //add our list
        foreach (Resolution resolution in Screen.resolutions)
        {
            returnList.Add(resolution);
        }

        return returnList;
    }

    void HandleSlider(Slider slider)
    {
        // There is no lock here, so a held direction keeps changing the slider each frame. The
        // Slider clamps the value to its own range.
        if (InputManager.ActiveDevice.Direction.Left.Value > minDeadRange)
        {
            slider.value = slider.value - sliderIncrementAmount;
        } 
        else if (InputManager.ActiveDevice.Direction.Right.Value > minDeadRange)
        {
            slider.value = slider.value + sliderIncrementAmount;
        }
    }

    void HandleAudioMixerValue(Slider slider, AudioMixer mixer, string volParamString)
    {
        // A slider value of 0 sends -80, which the comment above treats as silence. Otherwise the
        // level is (v - 0.5) * 30 - 5, so 0.5 gives -5, 1.0 gives 10 and 0.01 gives -19.7.
        mixer.SetFloat(volParamString, slider.value == 0 ? -80 : ((slider.value - 0.5f) * 30) - 5);
    }

    private void SetGamepadType(int givenValue)
    {
        // A value of 1 sets psGamepad, 2 sets switchGamepad, and any other value clears both.
        switch (givenValue)
        {
            case 1:
                GameUI.psGamepad = true;
                GameUI.switchGamepad = false;
                break;
            case 2:
                GameUI.psGamepad = false;
                GameUI.switchGamepad = true;
                break;
            default:
                GameUI.psGamepad = false;
                GameUI.switchGamepad = false;
                break;
        }
        // Called after the flags are set so the refresh sees the new type.
        GameUI.RefreshCDUI();
    }

    void ResetAllValuesToDefault()
    {
        //set to whatever below... ok
        brightnessIntensity.value = 0.5f;
        bgmVolume.value = 0.5f;
        sfxVolume.value = 0.5f;
        cameraShakeIntensity.value = 0.5f;
        minimapSize.value = 0.5f;
        OverheadNumberPool.showNumbers = true;
        SaveSettings();
    }

    public void OptionClicked()
    {
        // Pointer input for the selected row. It sets the same flag as Confirm, which the next
        // HandleValueUpdates consumes, and it is blocked by the same guards.
        if (configMenu.isActive || !HandleConfirmationProgress())
        {
            return;
        }
        
        inputReceived = true;
    }

    public void PlayMenuMoveSound()
    {
        // Plays the move sound only when the sfx row, index 6, is selected.
        if (currentIndex == 6)
        {
            SoundManager.PlayAudio("MenuMove");
        }
    }

    #region Confirmation Handling
    /// <summary>
    /// Returns true once a confirmation has been accepted. Otherwise it submits a request, passing
    /// overrideValue when it is 0 or more and confirmCount otherwise. It then drops the pending
    /// Confirm so nothing acts until the dialog answers, and returns false.
    /// </summary>
    bool HandleConfirmationRequest(int overrideValue = -1)
    {
        if (confirmationStatus)
        {
            return true;
        }

        // Submit a confirmation request.
        ConfirmHandlerUI.RequestConfirmation(overrideValue > -1 ? overrideValue : confirmCount);
        confirmationRequested = true;
        inputReceived = false;

        // Remove UI focus.
        hasFocus = false;

        return false;
    }

    /// <summary>
    /// Returns false while ConfirmHandlerUI reports a request in progress, storing the polled
    /// result each frame. On the first frame it is no longer in progress, the last stored result
    /// decides the outcome. An accept re-arms inputReceived so the row acts, and a refusal discards
    /// the input and clears the whole confirmation state, including confirmCount.
    /// </summary>
    bool HandleConfirmationProgress()
    {
        if (confirmationRequested)
        {
            // If the handler is still working, don't do anything.
            if (ConfirmHandlerUI.RequestInProgress)
            {
                confirmationStatus = ConfirmHandlerUI.RequestConfirmation();
                return false;
            }
            else
            {
                // Otherwise, take the confirmation result.
                confirmationRequested = false;

                // Take input if we confirmed.
                if (confirmationStatus)
                {
                    inputReceived = true;
                }
                else
                {
                    inputReceived = false;

                    // Reset confirmation state.
                    ResetConfirmation();
                }
            }
            hasFocus = true;
        }
        return true;
    }

    /// <summary>
    /// Clears the request and its result. Passing false keeps confirmCount, which the reset-data
    /// sequence uses to chain its dialogs.
    /// </summary>
    void ResetConfirmation(bool resetCount = true)
    {
        hasFocus = true;
        confirmationRequested = false;
        confirmationStatus = false;
        if (resetCount)
        {
            confirmCount = 0;
        }
    }
    #endregion
}
