/*
 * Represents one stat change an outfit grants, held as three NumVarStatMod modifiers (additive,
 * multiplicative, override) built once at construction. Initialize derives flags and modifier IDs
 * from the mod type through SetInitialVars. SetModStatus resolves the player's target stats
 * through SetTargetNumVarStatList, then adds or removes only the modifiers whose value is nonzero.
 * Health, Speed, Evade, Defense and Armor each target one stat on the player, while the other
 * typed mods target a named field across the player's skill stat data.
 */
using System.Collections.Generic;


public class OutfitModStat{
  public enum OutfitModType{ None, Health, Speed, Evade, Defense, Armor, CritChance, CritDamage, Damage, Cooldown }

  public OutfitModType modType;
  protected string modIDPrefix = "OutfitModifier";
  protected string modifierID = string.Empty;
  protected string statDescription = string.Empty;
  protected string statDataFieldKey = string.Empty;
  /// <summary>
  /// Set only for Health, so only Health mods copy ModifiedValue into CurrentValue after applying
  /// or removing.
  /// </summary>
  protected bool updateValue;
  protected bool isIncrease;

  protected bool hasAddValue;
  public NumVarStatMod addModifier;
  protected bool hasMultiValue;
  public NumVarStatMod multiModifier;
  protected bool hasOverrideValue;
  public NumVarStatMod overrideModifier;
  protected List<NumVarStat> targetNumVarStatList;

  public OutfitModStat(OutfitModType givenType = OutfitModType.None, float addValue = 0.00f, float multiValue = 0.00f, float overrideValue = 0.00f){
    Initialize(givenType, addValue, multiValue, overrideValue);
  }

  /// <summary>
  /// Rebuilds from the source's modifier values, giving the copy fresh modifier objects that carry
  /// the same IDs.
  /// </summary>
  public OutfitModStat(OutfitModStat givenOM){
    Initialize(givenOM.modType, givenOM.addModifier.modValue, givenOM.multiModifier.modValue, givenOM.overrideModifier.modValue);
  }

  public virtual string Description{
    get{
      // None mods, such as those on the base starters, report the statNone text instead of an
      // increase or decrease.
      if(modType == OutfitModType.None){
        return TextManager.GetUIText("wardrobeUI-statNone");
      }
      return (isIncrease ? TextManager.GetUIText("wardrobeUI-increaseStat") : TextManager.GetUIText("wardrobeUI-decreaseStat")) + TextManager.GetUIText(statDescription);
    }
  }


  private void Initialize(OutfitModType givenType, float givenAdd, float givenMulti, float givenOver){
    modType = givenType;
    // The override is ignored here: Venture's Health multiplier of -0.40 reads as a decrease, and
    // Pride's Health mod, with only a -9999 override, sums to 0 and also reads as a decrease.
    isIncrease = givenAdd + givenMulti > 0.00f;
    hasAddValue = givenAdd != 0.00f;
    hasMultiValue = givenMulti != 0.00f;
    hasOverrideValue = givenOver != 0.00f;
    // Must run before the modifiers are created because it sets modifierID; for Speed the
    // multiplicative ID becomes OutfitModifierMultiMoveSpeed.
    SetInitialVars();
    // All three modifiers are created even when their value is zero, so the copy constructor can
    // always read them; the has flags decide which get attached.
    addModifier = new NumVarStatMod(modIDPrefix + "Add" + modifierID, givenAdd, 10, VarStatModType.Additive);
    multiModifier = new NumVarStatMod(modIDPrefix + "Multi" + modifierID, givenMulti, 10, VarStatModType.Multiplicative);
    overrideModifier = new NumVarStatMod(modIDPrefix + "Override" + modifierID, givenOver, 10, VarStatModType.Override);
    targetNumVarStatList = new List<NumVarStat>();
  }

  private void SetInitialVars(){
    switch(modType){
      case OutfitModType.Health:
        modifierID = "Health";
        statDescription = "wardrobeUI-statHealth";
        updateValue = true;
        break;
      case OutfitModType.Speed:
        modifierID = "MoveSpeed";
        statDescription = "wardrobeUI-statSpeed";
        break;
      case OutfitModType.Evade:
        modifierID = "Evade";
        statDescription = "wardrobeUI-statEvade";
        break;
      case OutfitModType.Defense:
        modifierID = "Defense";
        statDescription = "wardrobeUI-statDefense";
        break;
      case OutfitModType.Armor:
        modifierID = "Armor";
        statDescription = "wardrobeUI-statArmor";
        break;
      case OutfitModType.CritChance:
        modifierID = "CritChance";
        statDescription = "wardrobeUI-statCritChance";
        statDataFieldKey = "criticalHitChance";
        break;
      case OutfitModType.CritDamage:
        modifierID = "CritDamage";
        statDescription = "wardrobeUI-statCritDamage";
        statDataFieldKey = "criticalDamageModifier";
        break;
      case OutfitModType.Damage:
        modifierID = "Damage";
        statDescription = "wardrobeUI-statDamage";
        statDataFieldKey = "damage";
        break;
      case OutfitModType.Cooldown:
        modifierID = "Cooldown";
        statDescription = "wardrobeUI-statCooldown";
        statDataFieldKey = "cooldown";
        break;
      default:
        modifierID = string.Empty;
        statDescription = string.Empty;
        statDataFieldKey = string.Empty;
        updateValue = false;
        break;
    }
  }

  private void SetTargetNumVarStatList(Player p){
    // Cleared first because the same list is reused on every SetModStatus call.
    targetNumVarStatList.Clear();
    switch(modType){
      case OutfitModType.Health:
        targetNumVarStatList.Add(p.health.healthStat);
        break;
      case OutfitModType.Speed:
        targetNumVarStatList.Add(p.movement.moveSpeedStat);
        break;
      case OutfitModType.Evade:
        targetNumVarStatList.Add(p.health.evadeStat);
        break;
      case OutfitModType.Defense:
        targetNumVarStatList.Add(p.health.defenseStat);
        break;
      case OutfitModType.Armor:
        targetNumVarStatList.Add(p.health.armorStat);
        break;
      // CritChance, CritDamage, Damage and Cooldown arrive here with a field key; None has an
      // empty key and leaves the list empty, so SetModStatus returns early.
      default:
        if(statDataFieldKey != string.Empty){
          List<StatData> statDataList = StatManager.GetAllStatData("Skills", p.skillCategory);
          for(int i = 0, cnt = statDataList.Count; i < cnt; i++){
            // Skill entries whose ID contains Status are skipped; every other entry has its field
            // ensured before numVarStatDict is read with that key.
            if(statDataList[i].GetValue<string>("ID").Contains("Status")){
              continue;
            }
            statDataList[i].EnsureVarStatEntry(statDataFieldKey);
            targetNumVarStatList.Add(statDataList[i].numVarStatDict[statDataFieldKey]);
          }
        }
        break;
    }
  }

  public virtual void SetModStatus(Player givenPlayer, bool givenStatus){
    // Targets are resolved anew on each call, so removal acts on whatever stats the player maps to
    // at that moment, and it removes modifiers by ID rather than by instance.
    SetTargetNumVarStatList(givenPlayer);
    if(targetNumVarStatList.Count == 0){
      return;
    }
    int cnt = targetNumVarStatList.Count;
    NumVarStat numVarStat;
    if(givenStatus){
      for(int i = 0; i < cnt; i++){
        numVarStat = targetNumVarStatList[i];
        if(hasAddValue){
          numVarStat.AddMod(addModifier);
        }
        if(hasMultiValue){
          numVarStat.AddMod(multiModifier);
        }
        if(hasOverrideValue){
          numVarStat.AddMod(overrideModifier);
        }
        if(updateValue){
          numVarStat.CurrentValue = numVarStat.ModifiedValue;
        }
      }
    }else{
      for(int i = 0; i < cnt; i++){
        numVarStat = targetNumVarStatList[i];
        if(hasAddValue){
          numVarStat.RemoveMod(addModifier.ID);
        }
        if(hasMultiValue){
          numVarStat.RemoveMod(multiModifier.ID);
        }
        if(hasOverrideValue){
          numVarStat.RemoveMod(overrideModifier.ID);
        }
        if(updateValue){
          numVarStat.CurrentValue = numVarStat.ModifiedValue;
        }
      }
    }
  }

}
