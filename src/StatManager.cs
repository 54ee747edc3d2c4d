/*
 * Loads skill stats from JSON text assets into StatData objects, indexed by stat group, then by
 * category name (base category plus suffix), then by skill ID. A second, flat map keyed only by ID
 * holds the same objects, and the latest load of an ID wins. Enemy loads rewrite each skill's
 * target list according to the suffix and set its level to 1. Lookups fall back from the category
 * map to the flat map, and ModifyAllStatData adds or removes numeric modifiers on every StatData
 * in a category, optionally filtered by a predicate.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public static class StatManager
{
    /// <summary>
    /// Filter for ModifyAllStatData; returning false skips that StatData.
    /// </summary>
    public delegate bool ModApplyConditional(StatData givenStatData);

	/// <summary>
	/// Shares its StatData objects with data, so modifiers added through one are seen through the
	/// other.
	/// </summary>
	public static Dictionary<string, StatData> globalSkillData = new Dictionary<string, StatData>();

    /// <summary>
    /// Nested as stat group, then full category string, then skill ID.
    /// </summary>
    public static Dictionary<string, Dictionary<string, Dictionary<string, StatData>>> data = new Dictionary<string, Dictionary<string, Dictionary<string, StatData>>>();

    private const string statFieldStr = "Skills";

    private const string playerSkillAssetPath = "Assets/Data/Player/Skills.json";
    private const string playerBaseCategory = "Player";

    private const string enemySkillAssetPath = "Assets/Data/Enemy/Skills.json";
    private const string enemyBaseCategory = "Enemy";

    // Working state for ModifyAllStatData()
    private static List<StatData> modifiedStatDataList;
    private static StatData modifiedStatData;

    // Load current player and enemy stats
    public static void LoadPlayerSkills(string categoryModifier = "") { LoadData(playerSkillAssetPath, statFieldStr, playerBaseCategory, categoryModifier); }
    public static void LoadEnemySkills(string categoryModifier = "") { LoadData(enemySkillAssetPath, statFieldStr, enemyBaseCategory, categoryModifier); }

    /// <summary>
    /// The category's inner map is replaced on each call, so reloading drops older entries there
    /// while globalSkillData keeps them until overwritten; for example LoadEnemySkills("FFA") fills
    /// "EnemyFFA".
    /// </summary>
    public static void LoadData(string assetPath, string statID, string category, string categoryModifier = "")
    {
        string fullCategoryStr = category + categoryModifier;

        if (!data.ContainsKey(statID))
        {
            data[statID] = new Dictionary<string, Dictionary<string, StatData>>();
        } 

        data[statID][fullCategoryStr] = new Dictionary<string, StatData>();
        Dictionary<string, StatData> currentSkillCategoryDict = StatManager.data[statID][fullCategoryStr];
        
        SkillStatContainer currentSC = JsonUtility.FromJson<SkillStatContainer>(ChaosBundle.Get<TextAsset>(assetPath).text);
        int statsCount = currentSC.skillStats.Length;
        StatData currSD;
        List<string> targetList;

        bool isEnemyStat = category == enemyBaseCategory;

        // Create new stat data objects for each of the stats in the file
        for(int i = 0; i < statsCount; ++i)
        {
            // Initialize runs on each SkillStats before StatData copies its arrays.
            currentSC.skillStats[i].Initialize();

            currSD = new StatData(currentSC.skillStats[i], fullCategoryStr);

            targetList = currSD.GetValue<List<string>>("targetNames");

            // Any skill that targets the ally or enemy HB or FC name also gets the matching FFA
            // name.
            if (targetList.Contains(Globals.allyHBStr) || targetList.Contains(Globals.enemyHBStr))
            {
                targetList.Add(Globals.ffaHBStr);
            }

            if (targetList.Contains(Globals.allyFCStr) || targetList.Contains(Globals.enemyFCStr))
            {
                targetList.Add(Globals.ffaFCStr);
            }

            // Resolve targeting and set level to 1 for enemy data
            if (isEnemyStat)
            {
                // "Only" swaps ally targets for enemy ones, "FFA" adds enemy targets next to ally
                // ones, and "AsAlly" takes out the FFA names added above; any other suffix keeps
                // the targets as resolved so far.
                if (categoryModifier == "Only")
                {
                    if (targetList.Contains(Globals.allyHBStr))
                    {
                        targetList.Remove(Globals.allyHBStr);
                        targetList.Add(Globals.enemyHBStr);
                    }

                    if (targetList.Contains(Globals.allyFCStr))
                    {
                        targetList.Remove(Globals.allyFCStr);
                        targetList.Add(Globals.enemyFCStr);
                    }
                }
                else if (categoryModifier == "FFA")
                {
                    if (targetList.Contains(Globals.allyHBStr))
                    {
                        targetList.Add(Globals.enemyHBStr);
                    }

                    if (targetList.Contains(Globals.allyFCStr))
                    {
                        targetList.Add(Globals.enemyFCStr);
                    }
                }
                else if (categoryModifier == "AsAlly")
                {
                    targetList.Remove(Globals.ffaHBStr);
                    targetList.Remove(Globals.ffaFCStr);
                }

                // Level 1 reads index 0, the same entry player data reads at its level 0.
                currSD.currentLevel = 1;
            }

            currentSkillCategoryDict[currSD.GetValue<string>("ID")] = currSD;
			globalSkillData[currSD.GetValue<string>("ID")] = currSD;
        }
    }

    /// <summary>
    /// Fixes the stat group to "Skills".
    /// </summary>
    public static StatData GetSkillData(string category, string skillID)
    {
        return GetStatData(statFieldStr, category, skillID);
    }

    // Returns appropriate stat data, returns null if data is unavailble
    public static StatData GetStatData(string statID, string category, string skillID)
    {
        // Returns null when the group or category was never loaded; a loaded category missing the
        // ID falls back to the flat map, which may return a skill from another category.
        if (!StatManager.data.ContainsKey(statID) || !StatManager.data[statID].ContainsKey(category))
        {
            return null;
        }

        if (!data[statID][category].ContainsKey(skillID))
        {
            return globalSkillData.ContainsKey(skillID) ? globalSkillData[skillID] : null;
        }

        return data[statID][category][skillID];
    }

    // Return a list of all stat data in the given category
    public static List<StatData> GetAllStatData(string statID, string fullCategoryStr)
    {
        // The dictionary indexers throw KeyNotFoundException for an unloaded group or category;
        // ToList returns a new list, not the stored collection.
        return StatManager.data[statID][fullCategoryStr].Values.ToList();
    }

    /// <summary>
    /// The statFieldStr parameter names the field to modify, while the lookup uses
    /// StatManager.statFieldStr, the "Skills" group. Removal matches on the mod's ID, so any mod
    /// carrying the same ID removes it.
    /// </summary>
    public static void ModifyAllStatData(NumVarStatMod givenMod, string givenCategory, string statFieldStr, ModApplyConditional GivenConditional = null, bool addMod = true)
    {
        modifiedStatDataList = GetAllStatData(StatManager.statFieldStr, givenCategory);

        if (addMod)
        {
            for (int i = modifiedStatDataList.Count - 1; i > -1; --i)
            {
                modifiedStatData = modifiedStatDataList[i];

                if (GivenConditional == null || GivenConditional(modifiedStatData))
                {
                    modifiedStatData.AddMod(statFieldStr, givenMod);
                }
            }
        }
        else
        {
            for (int i = modifiedStatDataList.Count - 1; i > -1; --i)
            {
                modifiedStatData = modifiedStatDataList[i];

                if (GivenConditional == null || GivenConditional(modifiedStatData))
                {
                    modifiedStatData.RemoveMod(statFieldStr, givenMod.ID);
                }
            }
        }

        // Clearing the copied list and nulling the scratch field leaves the stored data alone and
        // drops the references held in static state.
        modifiedStatDataList.Clear();
        modifiedStatData = null;
    }

    /// <summary>
    /// Each key is a field name paired with its mod; a null dictionary does nothing, and the
    /// predicate runs once per StatData before all pairs are applied to it.
    /// </summary>
    public static void ModifyAllStatData(Dictionary<string, NumVarStatMod> givenDict, string givenCategory, ModApplyConditional GivenConditional = null, bool addMod = true)
    {
        if (givenDict == null) { return; }

        modifiedStatDataList = GetAllStatData(StatManager.statFieldStr, givenCategory);

        if(addMod)
        {
            for (int i = modifiedStatDataList.Count - 1; i > -1; --i)
            {
                modifiedStatData = modifiedStatDataList[i];

                if (GivenConditional == null || GivenConditional(modifiedStatData))
                {
                    foreach (KeyValuePair<string, NumVarStatMod> iterVar in givenDict)
                    {
                        modifiedStatData.AddMod(iterVar.Key, iterVar.Value);
                    }
                }
            }
        }
        else
        {
            for (int i = modifiedStatDataList.Count - 1; i > -1; --i)
            {
                modifiedStatData = modifiedStatDataList[i];

                if (GivenConditional == null || GivenConditional(modifiedStatData))
                {
                    foreach (KeyValuePair<string, NumVarStatMod> iterVar in givenDict)
                    {
                        modifiedStatData.RemoveMod(iterVar.Key, iterVar.Value.ID);
                    }
                }
            }
        }

        modifiedStatDataList.Clear();
        modifiedStatData = null;
    }
}
