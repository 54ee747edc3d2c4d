/*
 * Holds one skill's stats: LoadStatDict copies each field of a SkillStats into a per-level list
 * keyed by field name, and two further maps keep optional numeric and bool modifier stacks per
 * field. GetValue picks a level's entry (the current level when none is given), falls back to the
 * whole stored object when it is not a List of the requested type, and then passes the result
 * through ApplyVarStatMod. That step recomputes the value from the field's modifier stack when one
 * exists. AddMod and RemoveMod create or edit those stacks by field name, and SetValue writes back
 * using the same level mapping as GetValue.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using Chaos.DictionaryExtensions;

public class StatData
{   
    /// <summary>
    /// Set from the constructor; StatManager passes the full category string the skill was loaded
    /// under.
    /// </summary>
    public string category;

    /// <summary>
    /// One-based level used when callers pass no level; 0 and 1 both read index 0 of each list.
    /// </summary>
    public int currentLevel;

    /// <summary>
    /// Values are per-level lists built by LoadStatDict, but SetValue can replace an entry with a
    /// single bare value.
    /// </summary>
    public Dictionary<string, object> statDict = new Dictionary<string, object>();

    /// <summary>
    /// Entries are created only on demand by AddMod or EnsureVarStatEntry, so a field with no entry
    /// is read unmodified.
    /// </summary>
    public Dictionary<string, SyncedNumVarStat> numVarStatDict;
    public Dictionary<string, BoolVarStat> boolVarStatDict;

    public StatData(SkillStats givenSS, string givenCategory)
    {
        numVarStatDict = new Dictionary<string, SyncedNumVarStat>();

        boolVarStatDict = new Dictionary<string, BoolVarStat>();

        category = givenCategory;

        currentLevel = 0;

        LoadStatDict(givenSS);
    }

    /// <summary>
    /// Adds an empty numeric stat (base 0) and an empty bool stat (base false) for the field,
    /// leaving any existing entries and their modifiers untouched.
    /// </summary>
    public void EnsureVarStatEntry(string fieldName)
    {
        if (!numVarStatDict.ContainsKey(fieldName))
        {
            numVarStatDict[fieldName] = new SyncedNumVarStat(0f);
        }
        if (!boolVarStatDict.ContainsKey(fieldName))
        {
            boolVarStatDict[fieldName] = new BoolVarStat(false);
        }
    }

    /// <summary>
    /// A missing stat starts at base 0, but ApplyVarStatMod replaces that base with the stored
    /// value on every read.
    /// </summary>
    public void AddMod(string fieldName, NumVarStatMod newMod)
    {
        if (!numVarStatDict.ContainsKey(fieldName))
        {
            numVarStatDict[fieldName] = new SyncedNumVarStat(0f);
        }
        
        numVarStatDict[fieldName].AddMod(newMod);
    }

    public void AddMod(string fieldName, BoolVarStatMod newMod)
    {
        if (!boolVarStatDict.ContainsKey(fieldName))
        {
            boolVarStatDict[fieldName] = new BoolVarStat(false);
        }
        
        boolVarStatDict[fieldName].AddMod(newMod);
    }

    /// <summary>
    /// Both stacks are checked because one field name can have numeric and bool entries; an unknown
    /// field is ignored.
    /// </summary>
    public void RemoveMod(string fieldName, string modID)
    {
        if (numVarStatDict.ContainsKey(fieldName))
        {
            numVarStatDict[fieldName].RemoveMod(modID);
        }
        if (boolVarStatDict.ContainsKey(fieldName))
        {
            boolVarStatDict[fieldName].RemoveMod(modID);
        }
    }

    /// <summary>
    /// Level -1 means currentLevel; a negative currentLevel is reset to 0 and logged before use.
    /// </summary>
    public T GetValue<T>(string fieldName, int level = -1)
    {
        if (level < 0)
        {
            if (currentLevel < 0)
            {
                currentLevel = 0;
                Debug.Log("Stat data current level is negative!! Resetting to zero. Fix plz!");
            }

            level = currentLevel;
        }

        // Levels are one-based with 0 treated like 1: level 3 reads index 2, while levels 0 and 1
        // both read index 0.
        if (level > 0)
        {
            level -= 1;
        }

        T givenVal;

        // When the lookup as List<T> throws InvalidCastException, the stored object itself is read
        // as T; a level past the list's end throws, since only that cast exception is caught.
        try
        {
            List<T> statVal = statDict.GetValue<List<T>>(fieldName);
            givenVal = statVal[level];
        }
        catch (InvalidCastException)
        {
            givenVal = statDict.GetValue<T>(fieldName);
        }

        // Every read goes through the modifier step, so callers never see the raw stored value of
        // a modified field.
        return ApplyVarStatMod(fieldName, givenVal);
    }

    /// <summary>
    /// Chooses by the value's runtime type: int and float go through the numeric stack, bool
    /// through the bool stack, and any other type is returned unchanged. Fields with no stack, or
    /// with a stack holding no modifiers, return the input as is, so EnsureVarStatEntry alone never
    /// alters a value.
    /// </summary>
    public T ApplyVarStatMod<T>(string fieldName, T varStatVal)
    {
        if (varStatVal.GetType() == typeof(float) || varStatVal.GetType() == typeof(int))
        {
            if (!numVarStatDict.ContainsKey(fieldName) || numVarStatDict[fieldName].modifiers.Count == 0)
            {
                return varStatVal;
            }

            // The stored value becomes the stack's base on each call, so the result always
            // reflects the current level's value plus modifiers.
            numVarStatDict[fieldName].SetInitialBaseValue((float)Convert.ChangeType(varStatVal, typeof(float)));
            numVarStatDict[fieldName].Recalculate();

            // Int results are rounded up, so a recalculated 10.2 becomes 11; float results are
            // returned as computed.
            return (T)Convert.ChangeType((varStatVal.GetType() == typeof(int)) ? Mathf.CeilToInt(numVarStatDict[fieldName].CurrentValue) : (float)numVarStatDict[fieldName].CurrentValue, typeof(T));
        }
        else if (varStatVal.GetType() == typeof(bool))
        {
            if (!boolVarStatDict.ContainsKey(fieldName) || boolVarStatDict[fieldName].modifiers.Count == 0)
            {
                return varStatVal;
            }

            boolVarStatDict[fieldName].SetInitialBaseValue((bool)Convert.ChangeType(varStatVal, typeof(bool)));
            boolVarStatDict[fieldName].Recalculate();
            
            return (T)Convert.ChangeType(boolVarStatDict[fieldName].CurrentValue, typeof(T));
        }

        return varStatVal;
    }
    
    /// <summary>
    /// Being non-generic, this overload wins over the generic one for int arguments and returns a
    /// float without rounding up.
    /// </summary>
    public float ApplyVarStatMod(string fieldName, int varStatVal)
    {
        return ApplyVarStatMod(fieldName, (float)varStatVal);
    }

    /// <summary>
    /// Unlike the generic path, this recalculates even when the stack has no modifiers.
    /// </summary>
    public float ApplyVarStatMod(string fieldName, float varStatVal)
    {
        if (!numVarStatDict.ContainsKey(fieldName)) 
        { 
            return varStatVal;
        }

        numVarStatDict[fieldName].SetInitialBaseValue(varStatVal);
        numVarStatDict[fieldName].Recalculate();

        return numVarStatDict[fieldName].CurrentValue;
    }

    public bool ApplyVarStatMod(string fieldName, bool varStatVal)
    {
        if (!boolVarStatDict.ContainsKey(fieldName))
        {
            return varStatVal;
        }

        boolVarStatDict[fieldName].SetInitialBaseValue(varStatVal);
        boolVarStatDict[fieldName].Recalculate();

        return boolVarStatDict[fieldName].CurrentValue;
    }

    /// <summary>
    /// Uses the same level mapping as GetValue but does not reset a negative currentLevel. If the
    /// stored entry is not a List&lt;T&gt;, the whole entry is replaced by newVal, so a type that
    /// does not match the list swaps the per-level list for one value.
    /// </summary>
    public void SetValue<T>(string fieldName, T newVal, int level = -1)
    {
        if (level < 0)
        {
            level = currentLevel;
        }

        if (level > 0)
        {
            level -= 1;
        }

        try
        {
            List<T> statVal = statDict.GetValue<List<T>>(fieldName);
            statVal[level] = newVal;
        }
        catch (InvalidCastException)
        {
            statDict[fieldName] = newVal;
        }
    }

    /// <summary>
    /// Clearing first lets a reload replace every key, since Add throws on a duplicate key. Each
    /// array is copied into a new list, so SetValue changes stay out of the SkillStats arrays; the
    /// key strings here are the names GetValue callers must use.
    /// </summary>
    private void LoadStatDict(SkillStats givenSS)
    {
        statDict.Clear();

        statDict.Add("ID", new List<string>(givenSS.ID));
        statDict.Add("elementType", new List<string>(givenSS.elementType));
        statDict.Add("subElementType", new List<string>(givenSS.subElementType));
        statDict.Add("showDamageNumber", new List<bool>(givenSS.showDamageNumber));
        statDict.Add("showDamageEffect", new List<bool>(givenSS.showDamageEffect));
        statDict.Add("shakeCamera", new List<bool>(givenSS.shakeCamera));
        statDict.Add("targetNames", new List<string>(givenSS.targetNames));
        statDict.Add("sameTargetImmunityTime", new List<float>(givenSS.sameTargetImmunityTime));
        statDict.Add("sameAttackImmunityTime", new List<float>(givenSS.sameAttackImmunityTime));
        statDict.Add("canHitStun", new List<bool>(givenSS.canHitStun));
        statDict.Add("hitStunDurationModifier", new List<float>(givenSS.hitStunDurationModifier));
        statDict.Add("knockbackMultiplier", new List<float>(givenSS.knockbackMultiplier));
        statDict.Add("knockbackOverwrite", new List<bool>(givenSS.knockbackOverwrite));
        statDict.Add("damage", new List<int>(givenSS.damage));
        statDict.Add("cooldown", new List<float>(givenSS.cooldown));
        statDict.Add("duration", new List<float>(givenSS.duration));
        statDict.Add("hitCount", new List<int>(givenSS.hitCount));
        statDict.Add("damageInterval", new List<float>(givenSS.damageInterval));
        statDict.Add("spawnCount", new List<int>(givenSS.spawnCount));
        statDict.Add("baseHealth", new List<int>(givenSS.baseHealth));
        statDict.Add("criticalHitChance", new List<float>(givenSS.criticalHitChance));
        statDict.Add("criticalDamageModifier", new List<float>(givenSS.criticalDamageModifier));
        statDict.Add("rootChance", new List<float>(givenSS.rootChance));
        statDict.Add("rootDuration", new List<float>(givenSS.rootDuration));
        statDict.Add("burnChance", new List<float>(givenSS.burnChance));
        statDict.Add("burnLevel", new List<int>(givenSS.burnLevel));
        statDict.Add("slowChance", new List<float>(givenSS.slowChance));
        statDict.Add("slowLevel", new List<int>(givenSS.slowLevel));
        statDict.Add("poisonChance", new List<float>(givenSS.poisonChance));
        statDict.Add("poisonLevel", new List<int>(givenSS.poisonLevel));
        statDict.Add("shockChance", new List<float>(givenSS.shockChance));
        statDict.Add("shockLevel", new List<int>(givenSS.shockLevel));
        statDict.Add("freezeChance", new List<float>(givenSS.freezeChance));
        statDict.Add("freezeDuration", new List<float>(givenSS.freezeDuration));
        statDict.Add("overdriveDamageMultiplier", new List<float>(givenSS.overdriveDamageMultiplier));
        statDict.Add("overdriveProgressMultiplier", new List<float>(givenSS.overdriveProgressMultiplier));
        statDict.Add("overdriveSingleIncrease", new List<bool>(givenSS.overdriveSingleIncrease));
    }
}
