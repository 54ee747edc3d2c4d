/*
 * Static localization store for UI, skill, item and outfit text. SetLanguage builds
 * language-specific asset paths, reloads four JSON text assets into dictionaries through
 * JsonUtility, and then repaints every registered Text component. Components register through
 * AddUIRef with a lookup key, and the entry keeps their original font size and line spacing. Every
 * later repaint therefore scales from those originals instead of from already scaled values. Font
 * and size multipliers come from fontDict per language, and texts also listed in the dialog, spell
 * book, relic chest or options lists can get their own multiplier. Lookup getters return the ID
 * plus a not-found suffix when the ID is missing.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;


public static class TextManager
{
  // This class is used to decouple UI text data from some of the UI scripts.


  #region General Fields

  private static string uiAssetPath = "Assets/Data/UI/UITexts";
  private static string skillAssetPath = "Assets/Data/UI/SkillsInfo";
  private static string itemAssetPath = "Assets/Data/UI/ItemsInfo";
  private static string outfitAssetPath = "Assets/Data/UI/OutfitsInfo";

  /// <summary>
  /// Read by every font and size lookup; in this class only SetLanguage changes it, and only to a
  /// language found in Globals.langSubStrDict.
  /// </summary>
  public static ChaosLang currentLanguage = ChaosLang.English;
  /// <summary>
  /// Shared scratch field holding the language being applied inside SetUITextFromDict.
  /// </summary>
  private static ChaosLang tempLang;

  [System.Serializable]
  private struct UITextContainer
  {
    public UITextInfo[] uiTexts;
  }

  [System.Serializable]
  private struct UITextInfo
  {
    public string uiTextID;
    public string displayText;
  }

  [System.Serializable]
  private struct SkillInfoContainer
  {
    public SkillInfo[] skillInfos;
  }

  [System.Serializable]
  private struct SkillInfo
  {
    public string skillID;
    public string displayName;
    public string description;
    public string empowered;
  }

  [System.Serializable]
  private struct ItemInfoContainer
  {
    public ItemInfo[] itemInfos;
  }

  [System.Serializable]
  private struct ItemInfo
  {
    public string itemID;
    public string displayName;
    public string description;
  }

  /// <summary>
  /// Because scaling always multiplies these stored values, switching languages several times does
  /// not compound the size changes.
  /// </summary>
  public class UITextRef
  {
    public Text text;
    public string key;
    public int fontSize;               // The font size that's to be used in English. Other languages may adjust up/down from here.
    public float lineSpacing;
    public bool useSizing;          // Depending on the language, some texts may be sized differently from others (we still want to simulate a perfect fit across languages).
                                    //   This flag serves to turn that off for special or decorative text (like the Chaotic Score, or med flask button).

    public UITextRef(Text givenText, string givenKey, int givenSize, float givenLineSpacing, bool givenUseSizing)
    {
      text = givenText;
      key = givenKey;
      fontSize = givenSize;
      lineSpacing = givenLineSpacing;
      useSizing = givenUseSizing;
    }
  }

  private static List<UITextRef> _dialogUITextRefs;
  private static List<UITextRef> _spellBookUITextRefs;
  private static List<UITextRef> _relicChestUITextRefs;
  private static List<UITextRef> _optionsUITextRefs;

  /// <summary>
  /// Membership in these lists selects a section-specific size multiplier in SetUITextFromDict; the
  /// lists are created on first access and filled only by callers.
  /// </summary>
  public static List<UITextRef> DialogUITextRefs
  {
    get
    {
      if ( _dialogUITextRefs == null )
        _dialogUITextRefs = new List<UITextRef>();
      return _dialogUITextRefs;
    }
  }

  public static List<UITextRef> SpellBookUITextRefs
  {
    get
    {
      if ( _spellBookUITextRefs == null )
        _spellBookUITextRefs = new List<UITextRef>();
      return _spellBookUITextRefs;
    }
  }

  public static List<UITextRef> RelicChestUITextRefs
  {
    get
    {
      if ( _relicChestUITextRefs == null )
        _relicChestUITextRefs = new List<UITextRef>();
      return _relicChestUITextRefs;
    }
  }

  public static List<UITextRef> optionsUITextRefs
  {
    get
    {
      if ( _optionsUITextRefs == null )
        _optionsUITextRefs = new List<UITextRef>();
      return _optionsUITextRefs;
    }
  }

  #endregion


  #region Font Fields

  /// <summary>
  /// English defaults, used until SetLanguage rebuilds them from the base paths above plus a
  /// language suffix.
  /// </summary>
  private static string uiInfoPath = "Assets/Data/UI/UITexts_eng.json";
  private static string skillsInfoPath = "Assets/Data/UI/SkillsInfo_eng.json";
  private static string itemsInfoPath = "Assets/Data/UI/ItemsInfo_eng.json";
  private static string outfitInfoPath = "Assets/Data/UI/OutfitsInfo_eng.json";

  /// <summary>
  /// A section multiplier of 0 means the section has no override, and SetUITextFromDict falls back
  /// to the general multiplier.
  /// </summary>
  private class FontOptions
  {
    public Font font;
    public float multiplier;
    public float lineSpacingMultiplier;
    public float overheadMultiplier;
    public float dialogMultiplier;
    public float spellBookMultiplier;
    public float relicChestMultiplier;
    public float optionsMultiplier;

    public FontOptions( Font givenFont, float givenMultiplier = 1f, float givenLineSpacingMultiplier = 1f, float givenOverheadMultiplier = 1f, float givenDialogMultiplier = 0f, float givenSpellBookMultiplier = 0f, float givenRelicChestMultiplier = 0f, float givenOptionsMultiplier = 0f )
    {
      font = givenFont;
      // Point filtering with no anisotropy on the font texture, so each font registered in
      // fontDict is drawn without smoothing.
      font.material.mainTexture.filterMode = FilterMode.Point;
      font.material.mainTexture.anisoLevel = 0;

      multiplier = givenMultiplier;
      lineSpacingMultiplier = givenLineSpacingMultiplier;
      overheadMultiplier = givenOverheadMultiplier;

      dialogMultiplier = givenDialogMultiplier;
      spellBookMultiplier = givenSpellBookMultiplier;
      relicChestMultiplier = givenRelicChestMultiplier;
      optionsMultiplier = givenOptionsMultiplier;
    }
  }

  /// <summary>
  /// Built in the static initializer, so every font is fetched when the class is first used.
  /// Positional order is general size, line spacing, overhead, dialog, spell book, relic chest,
  /// options; Spanish sets spell book and relic chest to 0, so those texts use 0.70. Lookups index
  /// this directly, so every language used needs an entry.
  /// </summary>
  private static Dictionary<ChaosLang, FontOptions> fontDict = new Dictionary<ChaosLang, FontOptions>()
  {
    { ChaosLang.English,    new FontOptions( ChaosBundle.Get<Font>( "Assets/Fonts/MunroSmall.ttf" ) ) },
    { ChaosLang.Japanese,   new FontOptions( ChaosBundle.Get<Font>( "Assets/Fonts/NotoSansCJKsc-Medium.otf" ), 0.75f, 0.90f, 0.65f, 0.73f, 0.85f, 0.80f ) },
    { ChaosLang.Chinese,    new FontOptions( ChaosBundle.Get<Font>( "Assets/Fonts/NotoSansCJKsc-Medium.otf" ), 0.75f, 0.90f, 0.65f, 0.73f, 0.85f, 0.80f ) },
    { ChaosLang.Spanish,     new FontOptions( ChaosBundle.Get<Font>( "Assets/Fonts/slkscr.ttf" ), 0.70f, 1.10f, 0.8f, 0.65f, 0f, 0f, 0.60f ) },
    { ChaosLang.Korean,     new FontOptions( ChaosBundle.Get<Font>( "Assets/Fonts/NotoSansCJKkr-Medium.otf" ), 0.75f, 1.00f, 0.65f, 0.73f, 0.85f, 0.80f ) },
    { ChaosLang.Zzyzx,      new FontOptions( ChaosBundle.Get<Font>( "Assets/Fonts/MunroSmall.ttf" ), 2f, 2f ) },
};



/// <summary>
/// The cast truncates: 13 in Japanese is 13 * 0.75 = 9.75, returned as 9.
/// </summary>
public static int GetAdjustedFontSize(int givenValue)
  {
    return (int)(givenValue * fontDict[currentLanguage].multiplier);
  }

  public static float CurrentFontSizeMultiplier { get { return fontDict[currentLanguage].multiplier; } }
  public static float CurrentFontLineSpacing { get { return fontDict[currentLanguage].lineSpacingMultiplier; } }
  #endregion


  #region Initialization

  /// <summary>
  /// An unknown language leaves all state untouched. Paths must be rebuilt before LoadText(true)
  /// reads them, and the text must be reloaded before SetAllUITexts repaints the components.
  /// </summary>
  public static void SetLanguage(ChaosLang givenLang)
  {
    if (!Globals.langSubStrDict.ContainsKey(givenLang))
      return;

    string langSubStr = Globals.langSubStrDict[givenLang];

    currentLanguage = givenLang;

    uiInfoPath = uiAssetPath + langSubStr;
    skillsInfoPath = skillAssetPath + langSubStr;
    itemsInfoPath = itemAssetPath + langSubStr;
    outfitInfoPath = outfitAssetPath + langSubStr;

    LoadText(true);
    SetAllUITexts();

    SetAnnounceLineSpacing( givenLang );
    OverheadNumber.globalScaleMultiplier = fontDict[givenLang].overheadMultiplier;
  }

  /// <summary>
  /// Korean gets a larger stage title line offset; every other language uses 20.
  /// </summary>
  public static void SetAnnounceLineSpacing( ChaosLang givenLang )
  {
    switch ( givenLang )
    {
      case ChaosLang.Korean:
        StageTitleUI.largeFontLineOffset = 24;
        break;
      default:
        StageTitleUI.largeFontLineOffset = 20;
        break;
    }
  }

  #endregion


  #region Functionality

  private static bool jsonInfoLoaded = false;

  /// <summary>
  /// Loads only once unless forced; SetLanguage always forces, so a language switch replaces all
  /// four dictionaries.
  /// </summary>
  public static void LoadText( bool forceOverride = false )
  {
    if ( jsonInfoLoaded && !forceOverride )
      return;

    LoadUIJSON();
    LoadSkillJSON();
    LoadItemJSON();
    LoadOutfitJSON();

    jsonInfoLoaded = true;
  }

  public static void SetAllUITexts()
  {
    if (uiTextRefDict == null)
      return;

    foreach ( var UITextRef in uiTextRefDict.Values )
      SetUITextFromDict( UITextRef );
  }

  #endregion



  #region UI Text Refs

  public static Dictionary<Text, UITextRef> uiTextRefDict = new Dictionary<Text, UITextRef>();
  /// <summary>
  /// The first registration captures the component's current fontSize and lineSpacing as its
  /// baseline; registering the same component again only changes the key, so that baseline
  /// survives. A null component is logged and skipped.
  /// </summary>
  public static void AddUIRef(string givenKey, Text givenRef, bool useSizing = true)
  {
    if ( givenRef == null )
    {
      Debug.Log("Text ref missing! KEY: " + givenKey);
      return;
    }

    if( !uiTextRefDict.ContainsKey( givenRef ) )
    {
      uiTextRefDict[givenRef] = new UITextRef( givenRef, givenKey, givenRef.fontSize, givenRef.lineSpacing, useSizing );
    }
    else
    {
      uiTextRefDict[givenRef].key = givenKey;
    }

    SetUITextFromDict( uiTextRefDict[givenRef] );
  }

  /// <summary>
  /// Ignores null or unregistered components; givenLang renders in a language other than
  /// currentLanguage without changing it.
  /// </summary>
  public static void SetUITextFromDict( Text givenRef, ChaosLang? givenLang = null )
  {
    if ( givenRef != null && uiTextRefDict.ContainsKey( givenRef ) )
      SetUITextFromDict( uiTextRefDict[givenRef], givenLang );
  }

  /// <summary>
  /// Returns without changes until text has been loaded. The text is cleared first, so an unknown
  /// key leaves the component empty. Section multipliers are checked in a fixed order, starting
  /// with dialog, and apply only when above 0. Example: a 16 px dialog text in Japanese becomes
  /// (int)(16 * 0.73) = 11. With useSizing false only the font changes.
  /// </summary>
  private static void SetUITextFromDict( UITextRef givenUITextRef, ChaosLang? givenLang = null)
  {
    if ( uiTextDict == null || givenUITextRef == null || givenUITextRef.text == null )
      return;

    givenUITextRef.text.text = string.Empty;
    tempLang = givenLang == null ? currentLanguage : givenLang.Value;
    givenUITextRef.text.font = fontDict[tempLang].font;

    if ( givenUITextRef.useSizing )
    {
      if ( fontDict[tempLang].dialogMultiplier > 0 && DialogUITextRefs.Contains(givenUITextRef) )
        givenUITextRef.text.fontSize = (int)(givenUITextRef.fontSize * fontDict[tempLang].dialogMultiplier);
      else if ( fontDict[tempLang].spellBookMultiplier > 0 && SpellBookUITextRefs.Contains( givenUITextRef ) )
        givenUITextRef.text.fontSize = (int)(givenUITextRef.fontSize * fontDict[tempLang].spellBookMultiplier);
      else if ( fontDict[tempLang].relicChestMultiplier > 0 && RelicChestUITextRefs.Contains( givenUITextRef ) )
        givenUITextRef.text.fontSize = (int)(givenUITextRef.fontSize * fontDict[tempLang].relicChestMultiplier);
      else if ( fontDict[tempLang].optionsMultiplier > 0 && optionsUITextRefs.Contains( givenUITextRef ) )
        givenUITextRef.text.fontSize = (int)(givenUITextRef.fontSize * fontDict[tempLang].optionsMultiplier);
      else
        givenUITextRef.text.fontSize = (int)(givenUITextRef.fontSize * fontDict[tempLang].multiplier);
      givenUITextRef.text.lineSpacing = givenUITextRef.lineSpacing * fontDict[tempLang].lineSpacingMultiplier;
    }

    if ( uiTextDict.ContainsKey( givenUITextRef.key ) )
      givenUITextRef.text.text = uiTextDict[givenUITextRef.key];
  }

  /// <summary>
  /// Only for unregistered components. It multiplies the transform's current scale, so a second
  /// call on the same object scales again: 1 becomes 0.75, then 0.5625 in Japanese.
  /// </summary>
  public static void SetUITextByScale(Text givenText)       // Applies no size adjusting, but just scales sizings up with similar aspect ratios.
  {
    if ( givenText == null || uiTextRefDict.ContainsKey( givenText ) )
      return;

    givenText.text = string.Empty;
    givenText.font = fontDict[currentLanguage].font;
    givenText.transform.localScale *= CurrentFontSizeMultiplier;
  }

  public static UITextRef GetUITextRef( Text textRef )
  {
    if ( uiTextRefDict.ContainsKey( textRef ) )
      return uiTextRefDict[textRef];

    return null;
  }

  #endregion


  #region API

  /// <summary>
  /// Null until the first LoadText, so the getters below require text to be loaded first.
  /// </summary>
  private static Dictionary<string, string> uiTextDict;
  private static Dictionary<string, SkillInfo> skillInfoDict;
  private static Dictionary<string, ItemInfo> itemInfoDict;
  private static Dictionary<string, string> outfitInfoDict;

  /// <summary>
  /// Example: a missing ID "sword" yields "sword: ID Not Found".
  /// </summary>
  private const string notFoundStr = ": ID Not Found";
    /// <summary>
    /// Shared scratch field written by GetEmpoweredDescription.
    /// </summary>
    private static string empDesc;

    /// <summary>
    /// Reads the asset at the current path and rebuilds the dictionary from scratch; if an ID
    /// repeats, the later entry in the file wins.
    /// </summary>
    private static void LoadUIJSON()
    {
        uiTextDict = new Dictionary<string, string>();
        string uiJSON = ChaosBundle.Get<TextAsset>(uiInfoPath).text;

        UITextContainer uiTexts = JsonUtility.FromJson<UITextContainer>(uiJSON);
        foreach(var uiText in uiTexts.uiTexts)
        {
            uiTextDict[uiText.uiTextID] = uiText.displayText;
        }
    }

    private static void LoadSkillJSON()
    {
        skillInfoDict = new Dictionary<string, SkillInfo>();
        string skillJSON = ChaosBundle.Get<TextAsset>(skillsInfoPath).text;

        SkillInfoContainer skillInfos = JsonUtility.FromJson<SkillInfoContainer>(skillJSON);
        foreach (var skillInfo in skillInfos.skillInfos)
        {
            skillInfoDict[skillInfo.skillID] = skillInfo;
        }
    }

    private static void LoadItemJSON()
    {
        itemInfoDict = new Dictionary<string, ItemInfo>();
        string itemJSON = ChaosBundle.Get<TextAsset>(itemsInfoPath).text;

        ItemInfoContainer items = JsonUtility.FromJson<ItemInfoContainer>(itemJSON);
        foreach (var item in items.itemInfos)
        {
            itemInfoDict[item.itemID] = item;
        }
    }

    /// <summary>
    /// Outfit files use the same uiTexts / uiTextID / displayText layout as UI text, so only names
    /// are stored.
    /// </summary>
    private static void LoadOutfitJSON()
    {
        outfitInfoDict = new Dictionary<string, string>();
        string itemJSON = ChaosBundle.Get<TextAsset>(outfitInfoPath).text;

        UITextContainer items = JsonUtility.FromJson<UITextContainer>(itemJSON);
        foreach (var item in items.uiTexts)
        {
            outfitInfoDict[item.uiTextID] = item.displayText;
        }
    }

    // Below methods return ID strings if text not found.
    public static string GetUIText(string givenID)
  {
    return uiTextDict.ContainsKey(givenID) ? uiTextDict[givenID] : givenID + notFoundStr;
  }

  public static string GetSkillName(string givenID)
  {
    return skillInfoDict.ContainsKey(givenID) ? skillInfoDict[givenID].displayName : givenID + notFoundStr;
  }

  public static string GetSkillDescription(string givenID, bool empowered = false, bool isChaos = false)
  {
    // Appends the empowered section only when the skill exists; a missing ID returns the not-found
    // string before GetEmpoweredDescription indexes the dictionary.
    return skillInfoDict.ContainsKey(givenID) ? skillInfoDict[givenID].description + GetEmpoweredDescription(givenID, empowered, isChaos) : givenID + notFoundStr;
  }

  private static string GetEmpoweredDescription(string givenID, bool empowered = false, bool isChaos = false)
  {
    empDesc = skillInfoDict[givenID].empowered;
    // Chaos skills and skills with no empowered text get nothing appended.
    if (isChaos || empDesc == null || empDesc == string.Empty)
      return string.Empty;

    // When empowered, only the label is cyan and the text after it is plain; otherwise the label
    // and the text are both grey.
    return empowered ? "\n<color=#00ffff>" + GetUIText("playerMenu-empowered") + "</color>" + empDesc : "\n<color=#606060>" + GetUIText("playerMenu-empowered") + empDesc + "</color>";
  }

  public static string GetItemName(string givenID)
  {
    return itemInfoDict.ContainsKey(givenID) ? itemInfoDict[givenID].displayName : givenID + notFoundStr;
  }

  public static string GetItemDescription(string givenID)
  {
    return itemInfoDict.ContainsKey(givenID) ? itemInfoDict[givenID].description : givenID + notFoundStr;
  }

  public static string GetOutfitName(string givenID)
  {
    return outfitInfoDict.ContainsKey(givenID) ? outfitInfoDict[givenID] : givenID + notFoundStr;
  }

  #endregion
}
