/*
 * Shows a two-portrait dialog box for scripted conversations. At startup it loads portrait
 * sprites, speaker definitions and dialog entries into static dictionaries. DisplayDialog copies
 * the next message of an entry, substitutes player speakers and bracketed speaker tags with
 * colored names, and hands the result to Activate to lay out portraits and text. GhostWrite then
 * reveals the text one character per short delay, after which ShowOptions fades in either
 * confirm/cancel choices or a continue prompt. HandleDialog wraps this in input handling: its
 * first call opens a dialog, and later calls skip typing, advance or close it. DialogMessage and
 * DialogSpeakerInfo resolve speakers, sprites and colors lazily from the static dictionaries, so
 * those must be filled before their properties are read.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// Component on the dialog box root; it expects the child objects named in InitObjReferences to
/// exist under it.
/// </summary>
public class DialogManager : MonoBehaviour
{
    /// <summary>
    /// Static and shared by every DialogManager, keyed by entry ID; it is cleared and refilled each
    /// time InitDialogDicts runs for a known language.
    /// </summary>
    public static Dictionary<string, DialogEntry> dialogDict;
    /// <summary>
    /// Keyed by speakerID from the speakers file, plus one entry per active player keyed by
    /// skillCategory; DialogMessage and ParseMessage look speakers up here.
    /// </summary>
    public static Dictionary<string, DialogSpeakerInfo> speakerDict;
    /// <summary>
    /// Filled once per run, because InitPortraitSprites returns early when it is already set, so
    /// later instances reuse the same sprites.
    /// </summary>
    public static Dictionary<string, Sprite> portraitSprites;
    
    /// <summary>
    /// Set by DisplayDialog on success and cleared by Deactivate.
    /// </summary>
    public static bool dialogInProgress;
    public static string currentDialogID;

    /// <summary>
    /// One cached wait reused for every typed character, so a 100-character line takes about 2
    /// seconds (100 × 0.02 s) unless it is skipped.
    /// </summary>
    static WaitForSeconds waitForDialogDelay = new WaitForSeconds(0.02f);

    Image dialogBoxBGImage;
    Image leftPortraitFillImage;
    Image rightPortraitFillImage;
    Image leftBackgroundImage;
    Image rightBackgroundImage;
    Image leftPortraitImage;
    Image rightPortraitImage;
    Image leftPlayerImage;
    Image rightPlayerImage;
    Image leftPortraitBorderImage;
    Image rightPortraitBorderImage;
    Text nameText;
    Text messageText;

    GameObject options;
    Image continuePrompt;
    Image optionsConfirmButtonImage;
    Image optionsCancelButtonImage;
    Text optionsConfirmText;
    Text optionsCancelText;

    /// <summary>
    /// endGhostWriter tells a running GhostWrite to finish without waits; ghostWriterActive is true
    /// only while GhostWrite's loop runs. OnDisable clears both.
    /// </summary>
    bool endGhostWriter;
    bool ghostWriterActive;
    /// <summary>
    /// A rich-text color with zero alpha, so everything after it is laid out but invisible and
    /// unrevealed text already takes its final place.
    /// </summary>
    const string startColorStr = "<color=#00000000>";
    const string endColorStr = "</color>";
    /// <summary>
    /// textToWrite holds the message plus the closing tag, while textLength is the message length
    /// before the tag is added, so the loop never steps into the tag.
    /// </summary>
    string textToWrite;
    int textLength;
    
    public bool GhostWriterActive { get { return ghostWriterActive; } }
    public bool IsActive { get { return gameObject.activeSelf; } }

    /// <summary>
    /// The focused side is drawn at full color; the unfocused side is multiplied down to 30%
    /// brightness.
    /// </summary>
    public static Color solid = new Color(1, 1, 1, 1);
    public static Color darkened = new Color(0.3f, 0.3f, 0.3f, 1);
    /// <summary>
    /// A negative X mirrors a sprite horizontally; multiplied by outOfFocusScale it gives (-0.8,
    /// 0.8, 0.8) for the right portrait.
    /// </summary>
    public static Vector3 reversed = new Vector3(-1, 1, 1);
    float outOfFocusScale = 0.8f;

    /// <summary>
    /// Placeholders in message text that ParseMessage replaces with the colored display name of the
    /// left or right speaker.
    /// </summary>
    string leftSpeakerString = "[leftSpeaker]";
    string rightSpeakerString = "[rightSpeaker]";

    /// <summary>
    /// Reused buffer of (start, length) pairs for bracketed tags; Key is the index after '[' and
    /// Value is the number of characters before the matching ']'.
    /// </summary>
    List<KeyValuePair<int, int>> subStringIndexList = new List<KeyValuePair<int, int>>();
    /// <summary>
    /// Holds the ID returned by ChaosStopwatch.Begin in HandleDialog; it is -1 until the first
    /// dialog opens.
    /// </summary>
    int handleDialogDelayStopwatchID = -1;

    /// <summary>
    /// Runs while the object is still active, before Start hides it. A second instance clears and
    /// reloads speakers and entries for the current language but keeps the shared portrait sprites.
    /// </summary>
    void Awake ()
    {
        InitObjReferences();
        InitPortraitSprites();
        InitDialogDicts(GameDataManager.gameSettings.chaosLang);

        dialogInProgress = false;
        currentDialogID = string.Empty;
    }

    /// <summary>
    /// Looks up children by fixed paths, and every image starts disabled so nothing shows until
    /// Activate enables the parts a message needs.
    /// </summary>
    void InitObjReferences()
    {
        dialogBoxBGImage = GetComponent<Image>();
        dialogBoxBGImage.enabled = false;
        leftPortraitFillImage = transform.Find("LeftPortraitFill").GetComponent<Image>();
        rightPortraitFillImage = transform.Find("RightPortraitFill").GetComponent<Image>();
        leftPortraitFillImage.enabled = false;
        rightPortraitFillImage.enabled = false;
        leftBackgroundImage = transform.Find("LeftBackground").GetComponent<Image>();
        rightBackgroundImage = transform.Find("RightBackground").GetComponent<Image>();
        leftBackgroundImage.enabled = false;
        rightBackgroundImage.enabled = false;
        leftPortraitImage = transform.Find("LeftPortrait").GetComponent<Image>();
        rightPortraitImage = transform.Find("RightPortrait").GetComponent<Image>();
        leftPortraitImage.enabled = false;
        rightPortraitImage.enabled = false;
        leftPlayerImage = transform.Find("LeftPlayerPortrait").GetComponent<Image>();
        // Each player image gets its own copy of its material, so setting _PaletteIndex for one
        // side in Activate does not change the shared asset or the other side.
        leftPlayerImage.material = Instantiate(leftPlayerImage.material);
        rightPlayerImage = transform.Find("RightPlayerPortrait").GetComponent<Image>();
        rightPlayerImage.material = Instantiate(rightPlayerImage.material);
        leftPlayerImage.enabled = false;
        rightPlayerImage.enabled = false;
        leftPortraitBorderImage = transform.Find("LeftPortraitBorder").GetComponent<Image>();
        rightPortraitBorderImage = transform.Find("RightPortraitBorder").GetComponent<Image>();
        leftPortraitBorderImage.enabled = false;
        rightPortraitBorderImage.enabled = false;

        nameText = transform.Find("DialogArea/Name").GetComponent<Text>();
        messageText = transform.Find("DialogArea/Message").GetComponent<Text>();
        continuePrompt = transform.Find("DialogArea/ContinuePrompt").GetComponent<Image>();
        options = transform.Find("DialogArea/Options").gameObject;
        optionsConfirmButtonImage = options.transform.Find("ConfirmButton").GetComponent<Image>();
        optionsCancelButtonImage = options.transform.Find("CancelButton").GetComponent<Image>();
        optionsConfirmText = options.transform.Find("ConfirmText").GetComponent<Text>();
        optionsCancelText = options.transform.Find("CancelText").GetComponent<Text>();

        // Registers the four dialog texts with TextManager under an empty key, then adds their
        // references from GetUITextRef to TextManager's DialogUITextRefs.
        TextManager.AddUIRef(string.Empty, nameText, true);
        TextManager.AddUIRef(string.Empty, messageText, true);
        TextManager.AddUIRef(string.Empty, optionsConfirmText, true);
        TextManager.AddUIRef(string.Empty, optionsCancelText, true);
        TextManager.DialogUITextRefs.Add(TextManager.GetUITextRef(nameText));
        TextManager.DialogUITextRefs.Add(TextManager.GetUITextRef(messageText));
        TextManager.DialogUITextRefs.Add(TextManager.GetUITextRef(optionsConfirmText));
        TextManager.DialogUITextRefs.Add(TextManager.GetUITextRef(optionsCancelText));
    }

    /// <summary>
    /// An unknown language returns before anything is touched, leaving the previous dictionaries in
    /// place, or null ones if none were built yet. Otherwise both file paths get the same language
    /// suffix, and speakers load before dialog entries.
    /// </summary>
    public void InitDialogDicts(ChaosLang givenLang)
    {
        if (!Globals.langSubStrDict.ContainsKey(givenLang))
        {
            return;
        }

        // Init speaker dictionary
        InitSpeakerDictionary("Assets/Data/Dialog/Speakers" + Globals.langSubStrDict[givenLang]);

        // Init dialog dictionary
        InitDialogDictionary("Assets/Data/Dialog/Dialog" + Globals.langSubStrDict[givenLang]);
    }

    /// <summary>
    /// Builds one name-keyed table from three sheets: every sprite of the portrait sheet under its
    /// own name, only the "Portrait" sprite of the player sheet stored as "Player", and each
    /// cooldown UI sprite whose name contains "Panel". A later sheet overwrites an equal name from
    /// an earlier one.
    /// </summary>
    void InitPortraitSprites()
    {
        if (portraitSprites != null)
        {
            return;
        }

        portraitSprites = new Dictionary<string, Sprite>();

        Sprite[] loadedSprites = ChaosBundle.GetWithSubAssets<Sprite>("Assets/Sprites/UI/Portraits.png");
        foreach (Sprite sprite in loadedSprites)
        {
            portraitSprites[sprite.name] = sprite;
        }

        loadedSprites = ChaosBundle.GetWithSubAssets<Sprite>("Assets/Sprites/Player/NewWizard.png");
        foreach (Sprite sprite in loadedSprites)
        {
            if (sprite.name == "Portrait")
            {
                portraitSprites["Player"] = sprite;
                break;
            }
        }

        loadedSprites = ChaosBundle.GetWithSubAssets<Sprite>("Assets/Sprites/UI/CooldownUI.png");
        foreach (Sprite sprite in loadedSprites)
        {
            if (sprite.name.Contains("Panel"))
            {
                portraitSprites[sprite.name] = sprite;
            }
        }
    }

    void InitSpeakerDictionary(string givenFilePath)
    {
        if (speakerDict == null)
        {
            speakerDict = new Dictionary<string, DialogSpeakerInfo>();
        }
        speakerDict.Clear();

        string jsonText = ChaosBundle.Get<TextAsset>(givenFilePath).text;
        DialogSpeakers newList = JsonUtility.FromJson<DialogSpeakers>(jsonText);

        int speakerListCount = newList.speakers.Length;
        for (int i = 0; i < speakerListCount; i++)
        {
            // Add throws if two speakers share an ID, so IDs in the speakers file must be unique.
            speakerDict.Add(newList.speakers[i].speakerID, newList.speakers[i]);
        }

        // Add generic player speaker based on skillCategory
        foreach (Player player in GameController.activePlayers)
        {
            if (player == null)
            {
                continue;
            }

            // The indexer, unlike Add, lets a player entry replace a file speaker with the same
            // key instead of throwing. Player entries get white names, the "Player" portrait,
            // default fill and message-box colors via empty hexes, and the outfit index as
            // palette.
            speakerDict[player.skillCategory] = new DialogSpeakerInfo(player.skillCategory, player.playerData.name, "#FFFFFF", null, "Player",string.Empty, null, "GrayPanelUnfilled", string.Empty, null, player.outfitColorIndex);
        }
    }

    /// <summary>
    /// Each entry is initialized before it is stored; a duplicate ID makes Add throw.
    /// </summary>
    void InitDialogDictionary(string givenFilePath)
    {
        if (dialogDict == null)
        {
            dialogDict = new Dictionary<string, DialogEntry>();
        }
        dialogDict.Clear();

        string jsonText = ChaosBundle.Get<TextAsset>(givenFilePath).text;
        DialogEntries newList = JsonUtility.FromJson<DialogEntries>(jsonText);

        foreach (DialogEntry entry in newList.entries)
        {
            entry.Initialize();
            dialogDict.Add(entry.ID, entry);
        }
    }

    /// <summary>
    /// Hidden only after Awake has built references and dictionaries, so the box is ready the first
    /// time Activate enables it.
    /// </summary>
    void Start()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Disabling the GameObject stops its coroutines, so a GhostWrite cut off by Deactivate would
    /// otherwise leave ghostWriterActive true and make EndGhostWrite keep reporting typing.
    /// </summary>
    void OnDisable()
    {
        ghostWriterActive = false;
        endGhostWriter = false;
    }

    /// <summary>
    /// Returns false without showing anything when the ID is unknown, when the entry reports
    /// ScriptEnd (after resetting it), or when a "Player" speaker can't be resolved; returns true
    /// after Activate. HandleDialog treats false as the signal to close the dialog.
    /// </summary>
    public bool DisplayDialog(string dialogID, int overrideIndex = -1, string playerIDOverride = "", string leftIDOverride = "", string rightIDOverride = "", bool isSign = false, bool skipGhostWriter = false)
    {
        if (!dialogDict.ContainsKey(dialogID))
        {
            return false;
        }

        // Get the current message info
        dialogDict[dialogID].CurrentIndex = overrideIndex;
        // ScriptEnd is read only after CurrentIndex has been assigned overrideIndex, which
        // defaults to -1.
        if (dialogDict[dialogID].ScriptEnd)
        {
            dialogDict[dialogID].Reset();
            return false;
        }
        // Works on a copy, so the overrides and parsed text below change only this object and
        // never the message stored in the entry.
        DialogMessage newMessageInfo = new DialogMessage(dialogDict[dialogID].GetMessage());

        // Overwrite speakers if applicable
        if (speakerDict.ContainsKey(leftIDOverride))
        {
            // An override applies only when its ID is a speakerDict key, so the empty default IDs
            // change nothing unless some speaker uses that ID.
            newMessageInfo.OverwriteSpeaker(leftIDOverride);
        }
        if (speakerDict.ContainsKey(rightIDOverride))
        {
            newMessageInfo.OverwriteSpeaker(rightIDOverride, false);
        }

        // Handle player speaker overwrite
        if (newMessageInfo.leftSpeakerID != null && newMessageInfo.leftSpeakerID.Contains("Player"))
        {
            // A left speaker whose ID contains "Player" becomes playerIDOverride if that is known,
            // otherwise the first active player's entry; with no first player the message is not
            // shown.
            if (speakerDict.ContainsKey(playerIDOverride))
            {
                newMessageInfo.OverwriteSpeaker(playerIDOverride);
            }
            else if (GameController.activePlayers != null && GameController.activePlayers[0] != null)
            {
                // The nested assignment also writes leftSpeakerID, and OverwriteSpeaker then
                // stores the same ID and clears the cached speaker. Player entries use their
                // skillCategory as speakerID, so the result is that skillCategory.
                newMessageInfo.OverwriteSpeaker(newMessageInfo.leftSpeakerID = speakerDict[GameController.activePlayers[0].skillCategory].speakerID);
            }
            else
            {
                return false;
            }
        }
        if (newMessageInfo.rightSpeakerID != null && newMessageInfo.rightSpeakerID.Contains("Player"))
        {
            if (speakerDict.ContainsKey(playerIDOverride))
            {
                // This assigns rightSpeakerID directly and skips OverwriteSpeaker's cache reset.
                // It still takes effect only because RightSpeaker has not been read on this fresh
                // copy yet; reading it earlier in this method would pin the old speaker.
                newMessageInfo.rightSpeakerID = playerIDOverride;
            }
            else if (GameController.activePlayers != null && GameController.activePlayers[0] != null)
            {
                newMessageInfo.rightSpeakerID = speakerDict[GameController.activePlayers[0].skillCategory].speakerID;
            }
            else
            {
                return false;
            }
        }

        // Acticate with message info
        newMessageInfo.message = ParseMessage(newMessageInfo);
        // Parsing runs after all speaker substitutions, so the placeholders resolve to the final
        // speakers.
        Activate(newMessageInfo, isSign, skipGhostWriter);

        dialogInProgress = true;
        currentDialogID = dialogID;
        return true;
    }

    /// <summary>
    /// Example: with a left speaker "Ann" colored #FF0000, "Hi [leftSpeaker], ask [Bob]" becomes
    /// "Hi &lt;color=#FF0000&gt;Ann&lt;/color&gt;, ask [Bob]". The scan then records
    /// "leftSpeaker"'s replacement-free text and "Bob", and [Bob] is colored only if "Bob" is a
    /// speakerDict key; unknown tags stay literal.
    /// </summary>
    string ParseMessage(DialogMessage msg)
    {
        if (msg == null || msg.message == string.Empty)
        {
            return string.Empty;
        }

        // Handle left/right tags
        string retVal = msg.message;
        string name;
        if (msg.LeftSpeaker != null)
        {
            name = "<color=" + msg.LeftSpeaker.nameColorHex + ">" + msg.LeftSpeaker.displayName + endColorStr;
            retVal = retVal.Replace(leftSpeakerString, name);
        }
        if (msg.RightSpeaker != null)
        {
            name = "<color=" + msg.RightSpeaker.nameColorHex + ">" + msg.RightSpeaker.displayName + endColorStr;
            retVal = retVal.Replace(rightSpeakerString, name);
        }

        subStringIndexList.Clear();
        int endIndex;
        // A '[' with no later ']' is skipped. Each new search starts one past the previous '[', so
        // "[a[b]" records both "a[b" as (1, 3) and "b" as (3, 1).
        int startIndex = retVal.IndexOf('[');
        while (startIndex > -1)
        {
            endIndex = retVal.IndexOf(']', startIndex + 1);
            if (endIndex > -1)
            {
                subStringIndexList.Add(new KeyValuePair<int, int>(startIndex + 1, endIndex - startIndex - 1));
            }
            startIndex = retVal.IndexOf('[', startIndex + 1);
        }

        string parsedSubStr;
        // All indexes were taken before any replacement, so the tags are read from the text as it
        // was then; replacing one tag with longer color markup does not move the next one.
        string taggedStr = retVal;
        for (int i = 0; i < subStringIndexList.Count; i++)
        {
            parsedSubStr = taggedStr.Substring(subStringIndexList[i].Key, subStringIndexList[i].Value);
            if (speakerDict.ContainsKey(parsedSubStr))
            {
                name = "<color=" + speakerDict[parsedSubStr].nameColorHex + ">" + speakerDict[parsedSubStr].displayName + endColorStr;
                // Replace swaps every occurrence of the tag at once, so a repeated tag later in
                // the list finds nothing left to replace.
                retVal = retVal.Replace("[" + parsedSubStr + "]", name);
            }
        }

        return retVal;
    }

    /// <summary>
    /// Unknown IDs are ignored; otherwise the entry is moved to overrideIndex, which defaults to 0.
    /// </summary>
    public void ResetDialog(string dialogID, int overrideIndex = 0)
    {
        if (dialogDict.ContainsKey(dialogID))
        {
            dialogDict[dialogID].ResetToIndex(overrideIndex);
        }
    }

    /// <summary>
    /// Always presents the left side as the focused speaker and the right side dimmed, shrunk and
    /// mirrored, then fills in the text either at once or through GhostWrite.
    /// </summary>
    void Activate(DialogMessage message, bool isSign, bool skipGhostWriter)
    {
        options.SetActive(false);
        continuePrompt.enabled = false;
        gameObject.SetActive(true);

        // rightBackgroundImage is switched off for every message, so only the left speaker's box
        // color is ever shown.
        leftBackgroundImage.enabled = message.leftActive;
        rightBackgroundImage.enabled = false;

        // Left front-facing
        leftBackgroundImage.color = message.LeftSpeaker?.messageBoxColor ?? leftBackgroundImage.color;

        // Every left piece is reset to full color and unit scale each time, undoing state left
        // from an earlier message.
        leftPortraitImage.color = solid;
        leftPortraitImage.transform.localScale = Vector3.one;

        leftPlayerImage.color = solid;
        leftPlayerImage.transform.localScale = Vector3.one;

        leftPortraitFillImage.color = solid;
        leftPortraitFillImage.transform.localScale = Vector3.one;

        leftPortraitBorderImage.color = solid;
        leftPortraitBorderImage.transform.localScale = Vector3.one;

        // Right back-facing
        rightPortraitImage.color = darkened;
        // The right portrait and player images are mirrored and shrunk; the fill and border are
        // only shrunk, with no mirroring.
        rightPortraitImage.transform.localScale = reversed * outOfFocusScale;

        rightPlayerImage.color = darkened;
        rightPlayerImage.transform.localScale = reversed * outOfFocusScale;

        rightPortraitFillImage.color = darkened;
        rightPortraitFillImage.transform.localScale = Vector3.one * outOfFocusScale;

        rightPortraitBorderImage.color = darkened;
        rightPortraitBorderImage.transform.localScale = Vector3.one * outOfFocusScale;

        // Changes that happen regardless of active states
        nameText.text = message.LeftSpeaker?.displayName ?? nameText.text; // Always use left speaker for the name
        // With no left speaker, the previous name text and color are kept.
        nameText.color = message.LeftSpeaker?.nameColor ?? nameText.color;

        // Left side
        leftPortraitFillImage.enabled = message.leftActive;
        leftPortraitBorderImage.enabled = message.leftActive;
        leftPortraitImage.enabled = message.leftActive;
        leftPlayerImage.enabled = message.leftActive;

        // After all four images are enabled by leftActive, one of the two portrait images is
        // switched off again. IDs containing "Player" use the player image tinted by paletteIndex
        // through its material copy; other IDs use the plain portrait.
        if (message.LeftSpeaker != null)
        {
            if (message.LeftSpeaker.speakerID.Contains("Player"))
            {
                leftPortraitImage.enabled = false;
                leftPlayerImage.material.SetFloat("_PaletteIndex", message.LeftSpeaker.paletteIndex);
            }
            else
            {
                leftPlayerImage.enabled = false;
            }

            // Fill and sprites change only for an active side, and a speaker with no sprite keeps
            // the one shown before.
            if (message.leftActive)
            {
                leftPortraitFillImage.color = message.LeftSpeaker.fillColor;
                leftPortraitImage.sprite = message.LeftSpeaker.portraitSprite ?? leftPortraitImage.sprite;
                leftPlayerImage.sprite = message.LeftSpeaker.portraitSprite ?? leftPlayerImage.sprite;
                leftPortraitBorderImage.sprite = message.LeftSpeaker.borderSprite ?? leftPortraitBorderImage.sprite;
            }
        }

        // Right Side
        rightPortraitFillImage.enabled = message.rightActive;
        rightPortraitBorderImage.enabled = message.rightActive;
        rightPortraitImage.enabled = message.rightActive;
        rightPlayerImage.enabled = message.rightActive;

        // Applies the same rules as the left side to the dimmed right images.
        if (message.RightSpeaker != null)
        {
            if (message.RightSpeaker.speakerID.Contains("Player"))
            {
                rightPortraitImage.enabled = false;
                rightPlayerImage.material.SetFloat("_PaletteIndex", message.RightSpeaker.paletteIndex);
            }
            else
            {
                rightPlayerImage.enabled = false;
            }

            if (message.rightActive)
            {
                rightPortraitFillImage.color = message.RightSpeaker.fillColor;
                rightPortraitImage.sprite = message.RightSpeaker.portraitSprite ?? rightPortraitImage.sprite;
                rightPlayerImage.sprite = message.RightSpeaker.portraitSprite ?? rightPlayerImage.sprite;
                rightPortraitBorderImage.sprite = message.RightSpeaker.borderSprite ?? rightPortraitBorderImage.sprite;
            }
        }

        // The background box appears only when both sides are active.
        dialogBoxBGImage.enabled = (message.leftActive && message.rightActive);

        // Signs show the whole text centered at once, with no typing coroutine and no options or
        // continue prompt.
        if (isSign)
        {
            messageText.text = message.message;
            messageText.alignment = TextAnchor.MiddleCenter;
        }
        else
        {
            if (skipGhostWriter)
            {
                messageText.text = message.message;
                // Marking the writer as ended makes ShowOptions use the short 0.1 s fades.
                endGhostWriter = true;
                HandleShowOptions(message);
            }
            else
            {
                // GhostWrite calls HandleShowOptions itself once the text is complete.
                StartCoroutine(GhostWrite(message, messageText));
            }

            messageText.alignment = TextAnchor.UpperLeft;
        }
        messageText.color = Color.white;
    }

    void HandleShowOptions(DialogMessage message)
    {
        StartCoroutine(ShowOptions(message));
    }

    /// <summary>
    /// showOptions == 1 fades in the confirm and cancel choices; any other value, including the
    /// default -1, fades in the continue prompt. Button icons come from the first active player's
    /// input scheme. Fades ignore time scale, so they run while the game is paused, and the
    /// coroutine has no waits, so it finishes as soon as it starts.
    /// </summary>
    IEnumerator ShowOptions(DialogMessage message)
    {
        if (message.showOptions == 1)
        {
            optionsConfirmText.text = message.confirmText;
            optionsCancelText.text = message.cancelText;
            optionsConfirmButtonImage.sprite = GameUI.GetInputSprite(GameController.activePlayers[0].inputDevice.inputScheme, "Confirm");
            optionsCancelButtonImage.sprite = GameUI.GetInputSprite(GameController.activePlayers[0].inputDevice.inputScheme, "Cancel");

            float minAlpha = 0.01f;
            float maxAlpha = 1.0f;
            float fadeTime = 0.5f;
            // Used instead of fadeTime when typing was skipped or bypassed: 0.1 s rather than 0.5
            // s.
            float remainingFadeTime = 0.1f;

            options.SetActive(true);
            optionsConfirmText.canvasRenderer.SetAlpha(minAlpha);
            optionsCancelText.canvasRenderer.SetAlpha(minAlpha);
            optionsConfirmButtonImage.canvasRenderer.SetAlpha(minAlpha);
            optionsCancelButtonImage.canvasRenderer.SetAlpha(minAlpha);
            optionsConfirmText.CrossFadeAlpha(maxAlpha, endGhostWriter ? remainingFadeTime : fadeTime, true);
            optionsCancelText.CrossFadeAlpha(maxAlpha, endGhostWriter ? remainingFadeTime : fadeTime, true);
            optionsConfirmButtonImage.CrossFadeAlpha(maxAlpha, endGhostWriter ? remainingFadeTime : fadeTime, true);
            optionsCancelButtonImage.CrossFadeAlpha(maxAlpha, endGhostWriter ? remainingFadeTime : fadeTime, true);
        }
        else
        {
            continuePrompt.sprite = GameUI.GetInputSprite(GameController.activePlayers[0].inputDevice.inputScheme, "Confirm");
            continuePrompt.enabled = true;
            continuePrompt.canvasRenderer.SetAlpha(0.01f);
            // The prompt fades in over 1 s normally, or 0.1 s when typing was skipped.
            continuePrompt.CrossFadeAlpha(1, endGhostWriter ? 0.1f : 1f, true);
        }
        yield break;
    }

    /// <summary>
    /// Does nothing when the box is hidden and no dialog is in progress.
    /// </summary>
    public void Deactivate(bool resetDialog = false)
    {
        if (!IsActive && !dialogInProgress)
        {
            return;   
        }

        if (resetDialog)
        {
            // Resets before currentDialogID is cleared below, because ResetDialog needs the ID.
            ResetDialog(currentDialogID);
        }

        dialogInProgress = false;
        currentDialogID = string.Empty;

        // SetActive(false) then stops any coroutine, and OnDisable clears both writer flags.
        EndGhostWrite();

        gameObject.SetActive(false);
    }

    /// <summary>
    /// Returns true only while typing runs; GhostWrite then stops waiting and playing sound and
    /// completes the text when it next resumes. When no typing is running it stores false and
    /// returns false, which lets HandleDialog advance.
    /// </summary>
    public bool EndGhostWrite()
    {
        endGhostWriter = ghostWriterActive;
        return endGhostWriter;
    }

    /// <summary>
    /// Example with "Hi": textToWrite is "Hi&lt;/color&gt;". Step 0 shows
    /// "&lt;color=#00000000&gt;Hi&lt;/color&gt;" and step 1 shows
    /// "H&lt;color=#00000000&gt;i&lt;/color&gt;", and after the loop the plain "Hi" is shown.
    /// </summary>
    IEnumerator GhostWrite(DialogMessage message, Text textField)
    {
        textField.text = string.Empty;
        endGhostWriter = false;
        ghostWriterActive = true;

        textToWrite = message.message;
        textLength = textToWrite.Length;
        textToWrite += endColorStr; // Don't allow player to inespect text that'll be appended as we're using style tags like color

        for (int i = 0; i < textLength; i++)
        {
            // A backslash followed by 'n' in the data becomes a newline. The appended closing tag
            // guarantees textToWrite[i + 1] exists even when the backslash is the last message
            // character.
            if (textToWrite[i] == '\\' && textToWrite[i + 1] == 'n')
            {
                textField.text += "\n";
                i++; // Extra increment accounts for skipping the 'n'
            }
            else
            {
                textField.text = textToWrite.Substring(0, i) + startColorStr + textToWrite.Substring(i);

                // Once endGhostWriter is set, the remaining steps run without sound or waits, so
                // the rest appears at once.
                if (!endGhostWriter)
                {
                    SoundManager.PlayAudio("Dialog", 1.0f);
                    yield return waitForDialogDelay;
                }
            }
        }
        // Replaces the last step with the message free of the invisible-color markup.
        textField.text = message.message;

        ghostWriterActive = false;

        // ghostWriterActive is already false here, so a press during the options fade advances the
        // dialog instead of ending typing.
        HandleShowOptions(message);
        if (!endGhostWriter)
        {
            yield return new WaitForSeconds(0.25f);
        }
    }

    /// <summary>
    /// Pauses all players on every call. The first call while hidden opens the dialog and returns
    /// false; later calls react to input and return true only on the call that closes it.
    /// </summary>
    public bool HandleDialog(string dialogID, bool resetOnExit = true, bool unpauseOnComplete = false, float initDelay = 0.0f)
    {
        GameController.PauseAllPlayers(true);
        if (!gameObject.activeSelf)
        {
            // The result is ignored; for an unknown ID the object stays inactive, so the next call
            // tries to open it again.
            DisplayDialog(dialogID);

            // Blocking newly activated dialog so we don't skip the text anim tick
            handleDialogDelayStopwatchID = ChaosStopwatch.Begin(initDelay);

            return false;
        }

        // Ignore input if we're still waiting for a newly activated dialog
        if (!ChaosStopwatch.Check(handleDialogDelayStopwatchID))
        {
            // Presses are ignored until the stopwatch started with initDelay on the opening call
            // passes its check.
            return false;
        }

        // Cancel from any player closes at once. Interact or Confirm first ends typing if it is
        // running, and nothing else happens; otherwise it advances through DisplayDialog and
        // closes only when that returns false. The order of the && terms matters because
        // short-circuiting stops at the first one that fails.
        foreach (Player player in GameController.activePlayers)
        {
            if (player.inputDevice.GetButtonDown("Cancel") ||
                ((player.inputDevice.GetButtonDown("Interact") ||
                player.inputDevice.GetButtonDown("Confirm")) &&
                !EndGhostWrite() && !DisplayDialog(dialogID)))
            {
                // resetOnExit, which defaults to true, moves the entry back to index 0 so the
                // conversation starts over next time.
                if (resetOnExit)
                {
                    ResetDialog(dialogID);
                }
                Deactivate();

                // Players stay paused after closing unless unpauseOnComplete is set.
                if (unpauseOnComplete)
                {
                    GameController.PauseAllPlayers(false);
                }

                return true;
            }
        }

        return false;
    }
}

/// <summary>
/// Data for one message. [Serializable] lets Unity serialize its public fields, while the private
/// speaker caches are not serialized.
/// </summary>
[System.Serializable]
public class DialogMessage
{
    public string leftSpeakerID = "UndefinedSpeakerID";
    public bool leftActive;
    private bool leftSpeakerInitialized;
    private DialogSpeakerInfo _leftSpeaker;

    public string rightSpeakerID = "UndefinedSpeakerID";
    public bool rightActive;
    private bool rightSpeakerInitialized;
    private DialogSpeakerInfo _rightSpeaker;

    public string message = "Undefined message.";

    /// <summary>
    /// 1 shows the confirm and cancel options; any other value shows the continue prompt.
    /// </summary>
    public int showOptions = -1;
    public string confirmText = "Yes";
    public string cancelText = "No";

    /// <summary>
    /// Copies only the data fields; the cached speakers and their flags start empty, so the copy
    /// resolves its own speakers.
    /// </summary>
    public DialogMessage(DialogMessage givenMsg)
    {
        leftActive = givenMsg.leftActive;
        leftSpeakerID = givenMsg.leftSpeakerID;
        rightActive = givenMsg.rightActive;
        rightSpeakerID = givenMsg.rightSpeakerID;
        message = givenMsg.message;
        showOptions = givenMsg.showOptions;
        confirmText = givenMsg.confirmText;
        cancelText = givenMsg.cancelText;
    }

    /// <summary>
    /// Looks up speakerDict once and caches the result, even when it is null, so an unknown ID
    /// costs a single lookup and a null ID stays null.
    /// </summary>
    public DialogSpeakerInfo LeftSpeaker
    {
        get
        {
            if (!leftSpeakerInitialized)
            {
                if (leftSpeakerID != null)
                {
                    _leftSpeaker = DialogManager.speakerDict.ContainsKey(leftSpeakerID) ? DialogManager.speakerDict[leftSpeakerID] : null;
                }
                leftSpeakerInitialized = true;
            }
            return _leftSpeaker;
        }
    }

    public DialogSpeakerInfo RightSpeaker
    {
        get
        {
            if (!rightSpeakerInitialized)
            {
                if (rightSpeakerID != null)
                {
                    _rightSpeaker = DialogManager.speakerDict.ContainsKey(rightSpeakerID) ? DialogManager.speakerDict[rightSpeakerID] : null;
                }
                rightSpeakerInitialized = true;
            }
            return _rightSpeaker;
        }
    }

    /// <summary>
    /// Clearing the cache and its flag forces the next read to look up the new ID.
    /// </summary>
    public void OverwriteSpeaker(string speakerID, bool left = true)
    {
        if (left)
        {
            leftSpeakerID = speakerID;
            _leftSpeaker = null;
            leftSpeakerInitialized = false;
        }
        else
        {
            rightSpeakerID = speakerID;
            _rightSpeaker = null;
            rightSpeakerInitialized = false;
        }
    }
}

/// <summary>
/// Public string fields come from the speakers file; colors and sprites are derived from them on
/// first read.
/// </summary>
[System.Serializable]
public class DialogSpeakerInfo
{
    public int paletteIndex;

    public string speakerID = "UndefinedSpeakerID";

    public string displayName = string.Empty;

    private Color _nameColor;
    public string nameColorHex = string.Empty;

    private Sprite _portraitSprite;
    public string portraitSpriteID = string.Empty;

    private Color _fillColor;
    public string fillColorHex = string.Empty;

    private Sprite _borderSprite;
    public string borderSpriteID = string.Empty;

    private Color _messageBoxColor;
    public string messageBoxColorHex = string.Empty;

    /// <summary>
    /// Fallback hexes used when the matching field is empty or null.
    /// </summary>
    private static string defaultNameColorHex = "#FFFFFF";

    private static string defaultFillColorHex = "#606060";

    private static string defaultMsgColorHex = "#777777";

    /// <summary>
    /// Colors passed here are kept only if they differ from default(Color); otherwise the getters
    /// parse the hex fields.
    /// </summary>
    public DialogSpeakerInfo(string speakerID, string displayName = "", string nameColorHex = "", Color? nameColor = null,
        string portraitSpriteID = "", string fillColorHex = "", Color? fillColor = null,
        string borderSpriteID = "", string messageBoxColorHex = "", Color? messageBoxColor = null, int paletteIndex = 0)
    {
        this.speakerID = speakerID;
        this.displayName = displayName;

        this.nameColorHex = nameColorHex;
        this.portraitSpriteID = portraitSpriteID;
        this.fillColorHex = fillColorHex;
        this.borderSpriteID = borderSpriteID;
        this.messageBoxColorHex = messageBoxColorHex;
        this.paletteIndex = paletteIndex;

        if (nameColor != null)
        {
            _nameColor = nameColor.Value;
        }
        if (fillColor != null)
        {
            _fillColor = fillColor.Value;
        }
        if (messageBoxColor != null)
        {
            _messageBoxColor = messageBoxColor.Value;
        }
    }

    /// <summary>
    /// default(Color), with all channels 0, marks the value as not yet computed, so a color that
    /// parses to transparent black is parsed again on every read.
    /// </summary>
    public Color nameColor
    {
        get
        {
            if (_nameColor == default(Color))
            {
                _nameColor = GetColorVal(nameColorHex, defaultNameColorHex);
            }
            return _nameColor;
        }
    }

    /// <summary>
    /// A lookup that fails is not cached, so it is retried on every read; portraitSprites must
    /// already be built.
    /// </summary>
    public Sprite portraitSprite
    {
        get
        {
            if (_portraitSprite == null && portraitSpriteID != null && portraitSpriteID != string.Empty)
            {
                _portraitSprite = DialogManager.portraitSprites.ContainsKey(portraitSpriteID) ? DialogManager.portraitSprites[portraitSpriteID] : null;
            }
            return _portraitSprite;
        }
    }

    public Color fillColor
    {
        get
        {
            if (_fillColor == default(Color))
            {
                _fillColor = GetColorVal(fillColorHex, defaultFillColorHex);
            }
            return _fillColor;
        }
    }

    public Sprite borderSprite
    {
        get
        {
            if (_borderSprite == null && borderSpriteID != null && borderSpriteID != string.Empty)
            {
                _borderSprite = DialogManager.portraitSprites.ContainsKey(borderSpriteID) ? DialogManager.portraitSprites[borderSpriteID] : null;
            }
            return _borderSprite;
        }
    }

    public Color messageBoxColor
    {
        get
        {
            if (_messageBoxColor == default(Color))
            {
                _messageBoxColor = GetColorVal(messageBoxColorHex, defaultMsgColorHex);
            }
            return _messageBoxColor;
        }
    }

    /// <summary>
    /// An empty or null hex falls back to the default; for example, a fillColorHex of "" yields the
    /// color parsed from "#606060".
    /// </summary>
    private Color GetColorVal(string hexVal, string defaultHexVal)
    {
        return Globals.TryParseColor(hexVal == null || hexVal == string.Empty ? defaultHexVal : hexVal).Value;
    }

    /// <summary>
    /// Reading the color properties here fills their caches as a side effect.
    /// </summary>
    public override string ToString()
    {
        return "speakerID: " + speakerID +
            "\ndisplayName: " + displayName +
            "\nnameColorHex: " + nameColorHex +
            "\nnameColor: " + nameColor +
            "\nportraitSpriteID: " + portraitSpriteID +
            "\nfillColorHex: " + fillColorHex +
            "\nfillColor: " + fillColor +
            "\nborderSpriteID: " + borderSpriteID +
            "\nmessageBoxColorHex: " + messageBoxColorHex +
            "\nmessageBoxColor: " + messageBoxColor +
            "\npaletteIndex: " + paletteIndex + "\n";
    }
}

/// <summary>
/// JsonUtility cannot parse a top-level array, so the speakers file is read as an object with a
/// "speakers" array field.
/// </summary>
[System.Serializable]
public class DialogSpeakers
{
    public DialogSpeakerInfo[] speakers;
}
