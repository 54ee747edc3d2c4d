/*
 * Tracks a game stat as three values: a base, a modified value produced by reapplying modifiers,
 * and a current value. Changing BaseValue, adding a mod or removing one runs Recalculate.
 * Recalculate resets ModifiedValue to the base and applies either the first PriorityOverride mod
 * alone or every mod in sorted order. It then reassigns CurrentValue, so subclasses can clamp it
 * and listeners are notified. BoolVarStat reverses the sort and lets mods overwrite the value;
 * NumVarStat clamps floats and can make the current value follow the modified one;
 * SyncedNumVarStat keeps that following on after Unity deserialization.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

[System.Serializable]
public class VarStat<T> : ISerializationCallbackReceiver
{
  public delegate void StatChangedEventHandler();

  // If there's a priority override mod, we'll only use that mod. Otherwise, everything gets applied in order of priority.
  private VarStatMod<T> topPriorityOverride;

  /// <summary>
  /// Invoked with no arguments on every CurrentValue assignment, including the one that ends each
  /// Recalculate.
  /// </summary>
  public StatChangedEventHandler statChangedEventHandlers;
  public T _currentValue, _baseValue, _modifiedValue;
  /// <summary>
  /// Kept sorted by Reprioritize after each add or remove; AddMod replaces an entry with a matching
  /// ID, so each ID appears at most once through that path.
  /// </summary>
  public List<VarStatMod<T>> modifiers;

  // Constructor:
  // Sets baseValue and modifies up based on potential modifiers; also creates modifiers list.
  public VarStat(T newBaseVal)
  {
    Initialize(newBaseVal, true);
  }

  public virtual T CurrentValue
  {
    get { return _currentValue; }
    set
    {
      _currentValue = value;
      AnnounceStatChangedEvent();
    }
  }

  public virtual T BaseValue
  {
    get { return _baseValue; }
    set
    {
      _baseValue = value;
      Recalculate();
    }
  }

  public virtual T ModifiedValue
  {
    get { return _modifiedValue; }
    set { _modifiedValue = value; }
  }

  /// <summary>
  /// On the first call modifiers is still null, so the Recalculate started by the BaseValue setter
  /// returns without applying anything; the list is created only at the end.
  /// </summary>
  public void Initialize(T newBaseVal, bool initModList = true)
  {
    // Any overridden _var param getters reference the following variables, so set appropriately.
    BaseValue = newBaseVal;
    ModifiedValue = newBaseVal;
    CurrentValue = newBaseVal;

    if (initModList)
      modifiers = new List<VarStatMod<T>>();
  }

  #region Sets / Gets

  public void OnBeforeSerialize()
  {
  }

  /// <summary>
  /// Rebuilds all three values from the deserialized _baseValue and replaces the modifiers list
  /// with a new empty one.
  /// </summary>
  public virtual void OnAfterDeserialize()
  {
    Initialize(_baseValue, true);
  }

  /// <summary>
  /// Linear scan returning the first index whose ID matches by string equality, or -1 when none
  /// does.
  /// </summary>
  public virtual int GetModIndex(string modID)
  {
    for (int i = 0; i < modifiers.Count; ++i)
    {
      if (modifiers[i].ID == modID)
        return i;
    }

    return -1;
  }

  public virtual void Modify(VarStatMod<T> givenMod, bool addMod)
  {
    if (addMod)
      AddMod(givenMod);
    else
      RemoveMod(givenMod);
  }

  /// <summary>
  /// Sorting must come before SetTopPriorityOverride, because that picks the first override in list
  /// order, and both must come before Recalculate.
  /// </summary>
  public virtual void AddMod(VarStatMod<T> newMod)
  {
    int givenIndex = GetModIndex(newMod.ID);

    if (givenIndex != -1)
      modifiers[givenIndex] = newMod;
    else
      modifiers.Add(newMod);

    Reprioritize();
    SetTopPriorityOverride();
    Recalculate();
  }

  public virtual void RemoveMod(VarStatMod<T> givenMod)
  {
    if (givenMod == null)
      return;

    RemoveMod(givenMod.ID);
  }

  /// <summary>
  /// Calls the mod's own Remove hook while it is still listed, then drops it and recomputes in the
  /// same order as AddMod; an unknown ID does nothing.
  /// </summary>
  public virtual void RemoveMod(string modID)
  {
    int givenIndex = GetModIndex(modID);

    if (givenIndex == -1)
      return;

    modifiers[givenIndex].Remove(this);

    modifiers.Remove(modifiers[givenIndex]);

    Reprioritize();
    SetTopPriorityOverride();
    Recalculate();
  }

  #endregion


  #region Recalculation

  /// <summary>
  /// With the default ascending sort this is the override with the lowest priority number;
  /// BoolVarStat's descending sort makes it the highest.
  /// </summary>
  public void SetTopPriorityOverride()
  {
    for (int i = 0; i < modifiers.Count; ++i)
    {
      if (modifiers[i].modType == VarStatModType.PriorityOverride)
      {
        topPriorityOverride = modifiers[i];
        return;
      }
    }

    topPriorityOverride = null;
  }

  /// <summary>
  /// Starts from BaseValue on every call, so mods never compound across recalculations; while an
  /// override exists every other mod is skipped.
  /// </summary>
  public virtual void Recalculate()
  {
    if (modifiers == null)      // Cross-scene reference
      return;

    ModifiedValue = BaseValue;

    if (topPriorityOverride != null)
      topPriorityOverride.Apply(this);
    else
    {
      for (int i = 0; i < modifiers.Count; ++i)
      {
        modifiers[i].Apply(this);
      }
    }

    // The self-assignment re-runs the CurrentValue setter so overrides can re-clamp against the
    // new ModifiedValue; e.g. a NumVarStat with current 80 and a new modified value of 60 drops to
    // 60.
    CurrentValue = CurrentValue;
  }

  public virtual void Reprioritize()
  {
    // OrderBy is a stable sort: ascending priority, with ties broken by the numeric order of
    // modType.
    modifiers = modifiers.OrderBy(x => x.priority).ThenBy(x => x.modType).ToList();
  }

  #endregion


  #region Initialization

  public void SetInitialBaseValue(T newBaseVal)
  {
    Initialize(newBaseVal, false);
  }

  #endregion

  public void AnnounceStatChangedEvent()
  {
    if (statChangedEventHandlers != null)
      statChangedEventHandlers();
  }
}

[System.Serializable]
public class BoolVarStat : VarStat<bool>
{
  public BoolVarStat(bool newBaseVal) : base(newBaseVal)
  {
  }

  /// <summary>
  /// Descending priority; since each BoolVarStatMod overwrites the value, the mod applied last in
  /// the full pass, the lowest priority, sets the result.
  /// </summary>
  public override void Reprioritize()
  {
    modifiers = modifiers.OrderByDescending(x => x.priority).ThenBy(x => x.modType).ToList();
  }

  /// <summary>
  /// CurrentValue is reset to base first because bool mods write CurrentValue directly; with no
  /// mods the final self-assignment in base.Recalculate keeps the base.
  /// </summary>
  public override void Recalculate()
  {
    CurrentValue = BaseValue;
    base.Recalculate();
  }
}

[System.Serializable]                         // Serializable so we can see vital/score vars in the Unity Inspector
public class NumVarStat : VarStat<float>
{
  /// <summary>
  /// When true, CurrentValue reads and stores ModifiedValue and ignores any value assigned to it.
  /// </summary>
  public bool syncCurrentToModMax;
  public float minCurrentVal;
  /// <summary>
  /// Both floors start at 0, and the overridden setters already use them during base construction,
  /// so new NumVarStat(-3f) stores a base of 0.
  /// </summary>
  public float minMaxVal;

  /// <summary>
  /// The base constructor already assigns CurrentValue with the flag still false; the flag is set
  /// only after the explicit assignment here.
  /// </summary>
  public NumVarStat(float newBaseVal, bool syncCurrentToModMax = false) : base(newBaseVal)
  {
    CurrentValue = newBaseVal;
    this.syncCurrentToModMax = syncCurrentToModMax;
  }

  public NumVarStat(int newBaseVal) : this((float)newBaseVal, false) { }      // For the sake of superclass's construction parameter and this class's similar fields

  public override float CurrentValue
  {
    get
    {
      return syncCurrentToModMax ? ModifiedValue : _currentValue;
    }

    // Caps at ModifiedValue before flooring at minCurrentVal, so the floor wins if they conflict.
    // Example with ModifiedValue 50 and minCurrentVal 0: assigning 70 stores 50, assigning -5
    // stores 0.
    set
    {
      if (syncCurrentToModMax)
      {
        _currentValue = ModifiedValue;
        AnnounceStatChangedEvent();
        return;
      }

      _currentValue = value;

      if (_currentValue > ModifiedValue)       // current val is capped by modified val
        _currentValue = ModifiedValue;

      if (_currentValue < minCurrentVal)
        _currentValue = minCurrentVal;


      AnnounceStatChangedEvent();
    }
  }

  public override float BaseValue
  {
    get { return _baseValue; }
    // Floored at minMaxVal. Like the base setter, this calls Recalculate, so ModifiedValue is
    // updated.
    set { _baseValue = value > minMaxVal ? value : minMaxVal; Recalculate(); }
  }

  public override float ModifiedValue
  {
    get { return _modifiedValue; }
    // Every write, including Recalculate's reset to BaseValue and each mod's Apply, is floored at
    // minMaxVal.
    set { _modifiedValue = value > minMaxVal ? value : minMaxVal; }
  }
}

[Serializable]                                // This class is used for class stats and actor vitals (HP, AP), which generally assume that the modified max is what the value syncs to
public class SyncedNumVarStat : NumVarStat
{
  public SyncedNumVarStat(float newBaseVal) : base(newBaseVal, true) { }
  /// <summary>
  /// Forces syncing back on after Unity deserializes, whatever value the serialized field held.
  /// </summary>
  public override void OnAfterDeserialize()
  {
    base.OnAfterDeserialize();
    syncCurrentToModMax = true;
  }
}




/// <summary>
/// Apply and Remove are empty here, so subclasses supply the effect; VarStat calls Apply during
/// Recalculate and Remove just before dropping a mod.
/// </summary>
public class VarStatMod<T>
{
  public string ID;
  public int priority;
  public VarStatModType modType;
  public int defaultPriority = 10;    // item stat bonuses will typically start here, above raw base stats in priority order

  public VarStatMod(string newID, int newPriority = 0, VarStatModType modType = VarStatModType.Additive)
  {
    this.ID = newID;
    this.priority = newPriority;
    this.modType = modType;
  }

  public virtual void Apply(VarStat<T> varStatToMod)
  {
  }

  public virtual void Remove(VarStat<T> varStatToMod)
  {
  }
}

public class BoolVarStatMod : VarStatMod<bool>
{
  public bool modValue;

  /// <summary>
  /// Always Additive, so it never becomes a priority override; its default priority is 10, unlike
  /// the base constructor's 0.
  /// </summary>
  public BoolVarStatMod(string newID, bool newModValue, int newPriority = 10) : base(newID, newPriority, VarStatModType.Additive)
  {
    this.modValue = newModValue;
  }

  /// <summary>
  /// Copies the value and priority of another mod under a new ID, so the same effect can be
  /// registered as a separate entry.
  /// </summary>
  public BoolVarStatMod(string newID, BoolVarStatMod newMod) : base(newID, newMod.priority, VarStatModType.Additive)
  {
    this.modValue = newMod.modValue;
  }

  /// <summary>
  /// Writes both values so that CurrentValue and ModifiedValue agree after each application.
  /// </summary>
  public override void Apply(VarStat<bool> varStatToMod)
  {
    base.Apply(varStatToMod);
    varStatToMod.CurrentValue = this.modValue;
    varStatToMod.ModifiedValue = this.modValue;
  }
}
