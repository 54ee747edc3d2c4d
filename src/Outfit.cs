/*
 * Defines wardrobe outfits, each an ID, a color index, an unlock flag and a list of OutfitModStat
 * entries that SetEquipStatus attaches to or detaches from a player. A lazily built static
 * catalogue, OutfitList, seeds OutfitDict, which is keyed by outfit ID and is what the lookup,
 * availability and unlock helpers read and write. Rebuilding the dictionary asks the saved game
 * data, when present, to pull outfit data. It then lets UpdateStarterOutfits swap the Hope and
 * Patience entries between base and enhanced variants, depending on the loaded level and on which
 * other outfits are unlocked.
 */
using System.Collections.Generic;


public class Outfit
{
  public string outfitID;
  public int outfitColorIndex;
  /// <summary>
  /// Applied entry by entry by SetEquipStatus and listed by Description; the first constructor
  /// keeps the caller's list itself rather than copying it.
  /// </summary>
  public List<OutfitModStat> modList;
  /// <summary>
  /// Scratch buffer only: Description clears and refills it on every read, so it holds no state
  /// between reads.
  /// </summary>
  private string description;
  public bool unlocked;

  public Outfit(string newID, int newColorIndex, List<OutfitModStat> newModList, bool isUnlocked = false)
  {
    outfitID = newID;
    outfitColorIndex = newColorIndex;
    modList = newModList;
    unlocked = isUnlocked;
  }

  /// <summary>
  /// Deep-copies the mod list through the OutfitModStat copy constructor, so the copy owns its own
  /// modifier objects; givenOutfit.modList must not be null here.
  /// </summary>
  public Outfit(Outfit givenOutfit)
  {
    outfitID = givenOutfit.outfitID;
    outfitColorIndex = givenOutfit.outfitColorIndex;
    modList = new List<OutfitModStat>();
    for(int i = 0; i < givenOutfit.modList.Count; i++){
      modList.Add(new OutfitModStat(givenOutfit.modList[i]));
    }
    unlocked = givenOutfit.unlocked;
  }

  public string Description{
    get{
      description = string.Empty;
      // A null list yields an empty string; otherwise every mod adds one line ending in a newline,
      // so two mods give two lines plus a trailing newline.
      if(modList != null){
        foreach(OutfitModStat modData in modList){
          description += modData.Description + "\n";
        }
      }
      return description;
    }
  }

  /// <summary>
  /// Built on first read and then cached; it is not in OutfitList, so OutfitDict and the ID-based
  /// helpers never see it, and it starts locked because no unlock flag is passed.
  /// </summary>
  private static Outfit _savileOutfit = null;
  public static Outfit SavileOutfit{
    get{
      if(_savileOutfit == null){
        string i = "Savile";
        int j = 0;
        List<OutfitModStat> ml = new List<OutfitModStat>(){
          new OutfitModStat(OutfitModStat.OutfitModType.Health, 0.00f, 0.05f, 0.00f),
          new OutfitModStat(OutfitModStat.OutfitModType.Speed, 0.00f, 0.12f, 0.00f),
          new OutfitModStat(OutfitModStat.OutfitModType.Evade, 0.08f, 0.00f, 0.00f),
          new OutfitModStat(OutfitModStat.OutfitModType.Cooldown, 0.00f, -0.08f, 0.00f)
        };
        _savileOutfit = new Outfit(i, j, ml);
      }
      return _savileOutfit;
    }
  }

  public void SetEquipStatus(Player p, bool status){
    for(int i = 0; i < modList.Count; i++){
      modList[i].SetModStatus(p, status);
    }
  }


  private static Dictionary<string, Outfit> outfitDict;
  public static Dictionary<string,Outfit> OutfitDict{
    get{
      if(outfitDict == null){
        UpdateOutfitDictData();
      }
      return outfitDict;
    }
  }
  /// <summary>
  /// Rebuilds from OutfitList, so the dictionary values are the same Outfit instances as the list,
  /// apart from any starter swap applied at the end.
  /// </summary>
  public static void UpdateOutfitDictData(){
    outfitDict = new Dictionary<string, Outfit>();
    // Add throws on a duplicate outfitID, so every ID in OutfitList must be unique.
    foreach(Outfit outfit in OutfitList){
      outfitDict.Add(outfit.outfitID, outfit);
    }
    // outfitDict is already assigned here, so OutfitDict reads during the pull see this dictionary
    // instead of starting another rebuild.
    if(GameDataManager.gameData != null){
      GameDataManager.gameData.PullOutfitData();
    }
    UpdateStarterOutfits(UnityEngine.Application.loadedLevelName);
  }

  public static Outfit GetAvailableOutfit(string givenID){
    // Returns null both for an unknown ID and for a known but locked one.
    return OutfitIsAvailable(givenID) ? OutfitDict[givenID] : null;
  }

  public static bool OutfitIsAvailable(string givenID){
    return OutfitDict.ContainsKey(givenID) && OutfitDict[givenID].unlocked;
  }

  /// <summary>
  /// True only when an active player other than givenPlayerID has givenID saved as their outfit;
  /// null player slots are skipped, and GameDataManager.gameData must be loaded.
  /// </summary>
  public static bool OutfitIsInUse(string givenID, int givenPlayerID){
    foreach(Player player in GameController.activePlayers){
      if(player == null || player.playerID == givenPlayerID){
        continue;
      }
      if(GameDataManager.gameData.playerData[player.playerID].outfitName == givenID){
        return true;
      }
    }
    return false;
  }

  /// <summary>
  /// Unknown names are ignored without error; passing pushData as false lets callers set several
  /// flags and push once afterwards.
  /// </summary>
  public static void UnlockOutfit(string givenName, bool pushData = true){
    if(!OutfitDict.ContainsKey(givenName)){
      return;
    }
    OutfitDict[givenName].unlocked = true;
    if(pushData){
      GameDataManager.gameData.PushOutfitData();
    }
  }

  private static List<Outfit> outfitList;
  public static List<Outfit> OutfitList{
    get{
      // Filled on first read; baseHope and basePatience are declared below, but static
      // initializers run before any static member is first used, so they are set by then.
      if(outfitList == null){
        outfitList = new List<Outfit>(){
          baseHope,
          basePatience,
          new Outfit("Vigor", 20, new List<OutfitModStat>(){
            new OutfitModStat(OutfitModStat.OutfitModType.Health, 0.00f, 0.10f, 0.00f),
            new OutfitModStat(OutfitModStat.OutfitModType.Defense, 1f, 0.00f, 0.00f),
          }),
          new Outfit("Pace", 3, new List<OutfitModStat>(){
            new OutfitModStat(OutfitModStat.OutfitModType.Speed, 0.00f, 0.16f, 0.00f),
            new OutfitModStat(OutfitModStat.OutfitModType.Evade, 0.05f, 0.00f, 0.00f),
          }),
          new Outfit("Grit", 17, new List<OutfitModStat>(){
            new OutfitModStat(OutfitModStat.OutfitModType.Armor, 0.08f, 0.00f, 0.00f),
            new OutfitModStat(OutfitModStat.OutfitModType.Defense, 1f, 0.00f, 0.00f),
          }),
          new Outfit("Switch", 4, new List<OutfitModStat>(){
            new OutfitModStat(OutfitModStat.OutfitModType.Evade, 0.10f, 0.00f, 0.00f),
            new OutfitModStat(OutfitModStat.OutfitModType.CritChance, 0.06f, 0.00f, 0.00f),
          }),
          new Outfit("Tempo", 5, new List<OutfitModStat>(){
            new OutfitModStat(OutfitModStat.OutfitModType.Cooldown, 0.00f, -0.12f, 0.00f),
            new OutfitModStat(OutfitModStat.OutfitModType.Speed, 0.00f, 0.08f, 0.00f),
          }),
          new Outfit("Awe", 6, new List<OutfitModStat>(){
            new OutfitModStat(OutfitModStat.OutfitModType.CritChance, 0.12f, 0.00f, 0.00f),
            new OutfitModStat(OutfitModStat.OutfitModType.CritDamage, 0.20f, 0.00f, 0.00f),
          }),
          new Outfit("Rule", 19, new List<OutfitModStat>(){
            new OutfitModStat(OutfitModStat.OutfitModType.Damage, 0.00f, 0.10f, 0.00f),
            new OutfitModStat(OutfitModStat.OutfitModType.Armor, 0.04f, 0.00f, 0.00f),
          }),
          new Outfit("Venture", 2, new List<OutfitModStat>(){
            new OutfitModStat(OutfitModStat.OutfitModType.Health, 0.00f, -0.40f, 0.00f),
            new OutfitModStat(OutfitModStat.OutfitModType.Speed, 0.00f, 0.16f, 0.00f),
            new OutfitModStat(OutfitModStat.OutfitModType.Cooldown, 0.00f, -0.12f, 0.00f),
            new OutfitModStat(OutfitModStat.OutfitModType.Damage, 0.00f, 0.10f, 0.00f),
          }),
          new Outfit("Pride", 15, new List<OutfitModStat>(){
            new OutfitModStat(OutfitModStat.OutfitModType.Health, 0.00f, 0.00f, -9999f),
          })
        };
      }
      return outfitList;
    }
  }

  /// <summary>
  /// Base starters carry one None mod, which changes no stat when equipped; base and enhanced
  /// variants share ID and color index and all start unlocked, so only one of each pair can sit in
  /// OutfitDict.
  /// </summary>
  public static Outfit baseHope = new Outfit("Hope", 0, new List<OutfitModStat>(){
    new OutfitModStat(), 
  }, true);
  public static Outfit basePatience = new Outfit("Patience", 11, new List<OutfitModStat>(){
    new OutfitModStat(),
  }, true);
  public static Outfit enhancedHope = new Outfit("Hope", 0, new List<OutfitModStat>(){
    new OutfitModStat(OutfitModStat.OutfitModType.Health, 0.00f, 0.05f, 0.00f),
    new OutfitModStat(OutfitModStat.OutfitModType.Speed, 0.00f, 0.08f, 0.00f),
    new OutfitModStat(OutfitModStat.OutfitModType.Damage, 0.00f, 0.05f, 0.00f),
    new OutfitModStat(OutfitModStat.OutfitModType.CritChance, 0.06f, 0.00f, 0.00f),
  }, true);
  public static Outfit enhancedPatience = new Outfit("Patience", 11, new List<OutfitModStat>(){
    new OutfitModStat(OutfitModStat.OutfitModType.Health, 0.00f, 0.05f, 0.00f),
    new OutfitModStat(OutfitModStat.OutfitModType.Speed, 0.00f, 0.08f, 0.00f),
    new OutfitModStat(OutfitModStat.OutfitModType.Armor, 0.04f, 0.00f, 0.00f),
    new OutfitModStat(OutfitModStat.OutfitModType.Evade, 0.05f, 0.00f, 0.00f),
  }, true);

  /// <summary>
  /// Swaps the starter outfits between base and enhanced versions based on player's outfit unlock status.
  /// </summary>
  /// <param name="levelName">Name of the current level to ensure its a scenario where starter outfits change.</param>
  public static void UpdateStarterOutfits(string levelName){
    // Tutorial, Epilogue and any PvP level, or Vigor or Venture still locked, force the base
    // variants. Otherwise each starter upgrades on its own: with Pace, Awe and Rule unlocked but
    // Tempo locked, Hope becomes enhancedHope while Patience keeps whatever entry it already had.
    // Indexers throw if any listed ID is absent.
    if(levelName == "Tutorial" || levelName == "Epilogue" || levelName.Contains("PvP") || !OutfitDict["Vigor"].unlocked || !OutfitDict["Venture"].unlocked){
      OutfitDict["Hope"] = baseHope;
      OutfitDict["Patience"] = basePatience;
      return;
    }
    if(OutfitDict["Pace"].unlocked && OutfitDict["Awe"].unlocked && OutfitDict["Rule"].unlocked){
      OutfitDict["Hope"] = enhancedHope;
    }
    if(OutfitDict["Grit"].unlocked && OutfitDict["Switch"].unlocked && OutfitDict["Tempo"].unlocked){
      OutfitDict["Patience"] = enhancedPatience;
    }
  }

}
