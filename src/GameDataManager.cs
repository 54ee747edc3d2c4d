/*
 * Saves and loads two serializable objects with BinaryFormatter to files under
 * Application.persistentDataPath: the player's settings and the game progress. Both are held in
 * static fields for the rest of the game. Each load falls back to fresh defaults and returns false
 * when the file is missing or cannot be deserialized, and for progress also when it fails
 * GameData.IsValid. Saving progress can first refresh it from live game objects:
 * GameData.UpdateData copies play time, skill and outfit unlocks and the platinum balance, and
 * SavePlayerData copies each active player's outfit, loadout and designated item. The other
 * classes are the serialized containers, and their Reset methods define the new-game defaults.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System;
using System.Runtime.Serialization.Formatters.Binary;




public static class GameDataManager
{
	static string saveSettingsPathString = Application.persistentDataPath + "/GameSettings.gs";
	static string saveDataPathString = Application.persistentDataPath + "/GameData.gd";
	
	static BinaryFormatter formatter = new BinaryFormatter();
	/// <summary>
	/// One stream is shared by every method here. Each method opens it, reads or writes, and closes
	/// it before returning.
	/// </summary>
	static FileStream fileStream;


	/// <summary>
	/// Both stay null until the matching load runs. Save, ResetAllData and ResetGameSettings
	/// dereference them, so LoadSettings and Load must run first.
	/// </summary>
	public static GameSettings gameSettings;
	public static GameData gameData;
	
	
	
	public static void SaveSettings()
	{
		// File.Create replaces any previous settings file rather than appending to it.
		fileStream = File.Create(saveSettingsPathString);

		formatter.Serialize(fileStream, gameSettings);

		fileStream.Close();
	}

	public static bool LoadSettings()
	{
		if( !File.Exists(saveSettingsPathString) )
        {
			Debug.Log("Game settings file not found");

			gameSettings = new GameSettings();
			return false;
		}

		fileStream = File.Open(saveSettingsPathString, FileMode.Open);
		
		// Any deserialization exception is caught and logged, so a corrupt or incompatible file
		// only leads to a reset to defaults.
		bool errorInLoad = false;
		GameSettings tempGameSettings = null;
		try
		{
			tempGameSettings = (GameSettings)formatter.Deserialize(fileStream);
		}
		catch(Exception e)
		{
			Debug.Log("Error in reading saved settings:\n" + e);
			errorInLoad = true;
		}

		fileStream.Close();
		
		// A null result is treated like an exception: defaults replace the settings and false is
		// returned.
		if( !errorInLoad && tempGameSettings != null )
        {
			gameSettings = tempGameSettings;
			return true;
		}
		else
        {
			Debug.Log("Game settings file error. Resetting game settings");

			gameSettings = new GameSettings();
			return false;
		}
	}

	/// <summary>
	/// updateCurrentData refreshes play time, unlock flags and platinum from live objects.
	/// updatePlayerData also captures each active player's loadout. With both false, the in-memory
	/// data is written unchanged.
	/// </summary>
	public static void Save(bool updateCurrentData = true, bool updatePlayerData = false)
	{
		if (updateCurrentData)
			gameData.UpdateData();

		if (updatePlayerData)
			gameData.SavePlayerData();

		fileStream = File.Create(saveDataPathString);
		
		formatter.Serialize(fileStream, gameData);
		
		fileStream.Close();
	}

	public static bool Load()
	{
		if( !File.Exists(saveDataPathString) )
        {
			Debug.Log("Load failed. Save file not found.");
            
            gameData = new GameData();
			return false;
		}
		
		fileStream = File.Open(saveDataPathString, FileMode.Open);


        bool errorInLoad = false;
        GameData tempGameData = null;
        try
        {
            tempGameData = (GameData)formatter.Deserialize(fileStream);
        }
        catch( Exception e )
        {
            Debug.Log("Error in reading saved data:\n" + e);
            errorInLoad = true;
        }

		fileStream.Close();

		// Besides reading cleanly, the data must pass IsValid, so a file lacking any required
		// container is discarded and fresh data is used instead.
		if( !errorInLoad && tempGameData != null && tempGameData.IsValid() )
			gameData = tempGameData;
		else
		{
			Debug.Log("Load failed. Data invalid.");

            gameData = new GameData();
			return false;
		}
        
		return true;
	}

	public static void ResetGameSettings()
	{
		gameSettings.Reset();
	}

	/// <summary>
	/// Wipes progress in memory and at once overwrites the save file, so reloading cannot bring the
	/// old progress back.
	/// </summary>
	public static void ResetAllData()
	{
		Debug.Log("GAME DATA CLEARED! : " + saveDataPathString);
		gameData.ResetData();

		Save(true);
	}
}



/// <summary>
/// Player preferences, saved to their own file apart from progress. The constructor calls Reset, so
/// a new instance already holds the defaults.
/// </summary>
[Serializable]
public class GameSettings
{
	public GameSettings()
	{
		Reset();
	}

	public void Reset()
	{
		// Starts from the window's current full-screen mode rather than a fixed value.
		fullScreen = Screen.fullScreen;
		brightness = 0.5f;
		bgmVolume = 0.5f;
		sfxVolume = 0.5f;
		cameraShakeIntensity = 0.5f;
		miniMapSize = 0.5f;
		numbers = true;
		gamepadType = 0;
		vSync = false;
		systemCursor = false;

		// keyboard
		inputSettings = new InputSettings();

		// language
		this.chaosLang = ChaosLang.English;
	}

	public bool fullScreen;
	public float brightness;
	public float bgmVolume;
	public float sfxVolume;
	public float cameraShakeIntensity;
	public float miniMapSize;
	public bool numbers = true;
	public int gamepadType;

	public bool vSync;
	public bool systemCursor;

	// keyboard input
	public InputSettings inputSettings;

	// language
	public ChaosLang chaosLang;
}



/// <summary>
/// Maps action names to Unity KeyCodes and holds the mouse-aim flag. The constructor fills in the
/// default bindings.
/// </summary>
[Serializable]
public class InputSettings
{
	public InputSettings()
	{
		Reset();
	}

	/// <summary>
	/// Replaces the dictionary with a new one rather than clearing it, and returns this so the call
	/// can be used as an expression.
	/// </summary>
	public InputSettings Reset()
	{
		inputKeyDict = new Dictionary<string, KeyCode>();

		inputKeyDict.Add("MoveUp", KeyCode.W);
		inputKeyDict.Add("MoveDown", KeyCode.S);
		inputKeyDict.Add("MoveLeft", KeyCode.A);
		inputKeyDict.Add("MoveRight", KeyCode.D);

		inputKeyDict.Add("Skill0", KeyCode.Mouse0);
		inputKeyDict.Add("Skill1", KeyCode.Space);
		inputKeyDict.Add("Skill2", KeyCode.Mouse1);
		inputKeyDict.Add("Skill3", KeyCode.Q);
		inputKeyDict.Add("Skill4", KeyCode.E);
		inputKeyDict.Add("Skill5", KeyCode.R);

		inputKeyDict.Add("Interact", KeyCode.F);
		inputKeyDict.Add("LeftTrigger", KeyCode.Tab);
		inputKeyDict.Add("Map", KeyCode.M);

		useMouseAim = true;

		return this;
	}

	/// <summary>
	/// Returns the bound key's KeyCode name; for example, "Skill3" gives "Q" under the defaults. An
	/// unknown action gives an empty string.
	/// </summary>
	public string GetKeyStr(string givenKey)
	{
		return inputKeyDict.ContainsKey(givenKey) ? inputKeyDict[givenKey].ToString() : string.Empty;
	}

	public Dictionary<string, KeyCode> inputKeyDict;
	public bool useMouseAim;
}



/// <summary>
/// One player's saved loadout: skills holds skill IDs by slot, and signatureSkillIndex points into
/// that array.
/// </summary>
[Serializable]
public class PlayerData
{
    public string name;
    public string[] skills;
    public int signatureSkillIndex;

    public string outfitName = "default";
    public string  designatedItemName = "default";


    
    public PlayerData()
    {
		Reset();
	}

	public void Reset()
    {
        name = "Wizard";

        ResetSkills();

        outfitName = "default";

        designatedItemName = "default";
    }

	/// <summary>
	/// Creates six slots. The first four get the default basic, dash, standard and signature
	/// skills, slots 4 and 5 stay empty, and signature index 3 points at the fireball entry.
	/// </summary>
	public void ResetSkills()
    {
		skills = new string[6];

		for( int i = 0; i < skills.Length; i++ )
			skills[i] = string.Empty;
		
		skills[0] = Player.WindSlashBasic.staticID;
		skills[1] = Player.DashState.staticID;
		skills[2] = Player.ShootFireArc.staticID;
		skills[3] = Player.ShootFireball.staticID;


		signatureSkillIndex = 3;
	}
}



/// <summary>
/// Progress and unlocks kept between sessions. The Push methods copy live game state into these
/// fields, the Pull methods copy stored values back into live objects, and the Reset methods
/// restore new-game defaults.
/// </summary>
[Serializable]
public class GameData
{
    #region == VARIABLES ================================================

    public bool tutorialCleared = false;

    public GameStats gameStats;
    public PlayerData[] playerData;

    public Dictionary<ElementType, int> elementUsage;
    public Dictionary<string, StoredSkillData> skillDataDictionary;
    public Dictionary<string, bool> outfitDataDictionary;
    public Dictionary<string, bool> npcDataDictionary;
    public Wallet platinumWallet;
    Dictionary<string, StoredItemData> itemDataDictionary;
    #endregion

    /// <summary>
    /// Upper bound for each counter kept by GameStats.UpdateIntStatValue.
    /// </summary>
    const int maxStatValue = 99999999;
    public bool chaosSpellsAvailable = false;

    #region == CONSTRUCTORS ============================================

    /// <summary>
    /// Every container is allocated before ResetData runs, because ResetData clears elementUsage,
    /// iterates skillDataDictionary and resets gameStats.
    /// </summary>
    public GameData()
	{
        gameStats = new GameStats();

        // One PlayerData per possible player slot, indexed by player number.
        playerData = new PlayerData[GameController.maxPlayerCount];
        for( int i = 0; i < playerData.Length; i++ )
            playerData[i] = new PlayerData();
        

        outfitDataDictionary = new Dictionary<string, bool>();
        npcDataDictionary = new Dictionary<string, bool>();

        skillDataDictionary = new Dictionary<string, StoredSkillData>();
        itemDataDictionary = new Dictionary<string, StoredItemData>();
        elementUsage = new Dictionary<ElementType, int>();

        ResetData();
	}

    /// <summary>
    /// Sums overdriveCount over every stored skill entry and recomputes the total on each read.
    /// </summary>
    public int TotalOverdriveCount
    {
        get
        {
            int overdriveCount = 0;
            foreach( StoredSkillData skillData in skillDataDictionary.Values )
            {
                overdriveCount += skillData.overdriveCount;
            }

            return overdriveCount;
        }
    }

    public Dictionary<string, StoredItemData> ItemDataDict
    {
        get
        {
            // Recreates the item dictionary when it is null, for example after deserializing data
            // in which it was never set. IsValid does not check this field.
            return itemDataDictionary == null ? itemDataDictionary = new Dictionary<string, StoredItemData>() : itemDataDictionary;
        }
    }
    #endregion

    #region == INTERACTION METHODS =====================================

    /// <summary>
    /// Runs before a save so the file reflects the live session. UpdatePlayTime also zeroes
    /// GameController's timer, so the same time is not added twice.
    /// </summary>
    public void UpdateData()
	{
        gameStats.UpdatePlayTime();
        PushSkillData();
        PushOutfitData();
        PushPlatinumBalance();
    }

	/// <summary>
	/// Outfit and NPC dictionaries are replaced with new ones. Skill and item dictionaries keep
	/// their keys and have their entries reset in place.
	/// </summary>
	public void ResetData()
	{
		tutorialCleared = false;
		chaosSpellsAvailable = false;

        gameStats.Reset();

        ResetPlayerData();
        ResetOutfitData();
        ResetNPCData();
        ResetSkillData();
        ResetItemData();

        ResetPlatinumBalance();
    }
    #endregion

    #region == GAME STATS METHODS =====================================

    /// <summary>
    /// Returns -1 when there are no stats or the stat has no entry, so callers can tell a missing
    /// stat from a zero.
    /// </summary>
    public int GetIntStat(Stat givenStat)
    {
        return gameStats == null ? -1 : gameStats.GetIntStatValue((Stat)givenStat);
    }

    public void UpdateIntStat(Stat givenStat, int givenAmount = 1)
    {
        if (gameStats != null)
            gameStats.UpdateIntStatValue(givenStat, givenAmount);
    }
    #endregion

    #region == PLATINUM METHODS =======================================

    public int GetPlatinumBalance()
    {
        return platinumWallet.balance;
    }

    /// <summary>
    /// Copies the live balance into the stored wallet only when a live wallet exists, then requests
    /// the MaxGems achievement on every call.
    /// </summary>
    public void PushPlatinumBalance()
    {
        if (Player.platWallet != null)
            platinumWallet.balance = Player.platWallet.balance;

        AchievementManager.UnlockAchievement(Achievement.MaxGems);
    }

    public void ResetPlatinumBalance()
    {
        // Creates a stored wallet at zero, capped at PlatWallet.maxPlatinum, and a matching live
        // wallet, so both start at the same balance.
        platinumWallet = new Wallet(0, PlatWallet.maxPlatinum);
        Player.platWallet = new PlatWallet(platinumWallet.balance);
    }
    #endregion

    #region == PLAYER METHODS ==========================================

    /// <summary>
    /// Each player's index in GameController.activePlayers is also used as the index into
    /// playerData.
    /// </summary>
    public void SavePlayerData()
    {
        // store data for each player that is active
        for (int playerIndex = 0; playerIndex < GameController.activePlayers.Length; playerIndex++)
        {
            Player player = GameController.activePlayers[playerIndex];

            if (player == null)
                continue;
            
            if( playerData[playerIndex] == null )
                playerData[playerIndex] = new PlayerData();

            playerData[playerIndex].outfitName = player.outfitID;
            
            // store skill information 
            int totalCount = 4;
            // The four roles are fixed: 0 basic, 1 dash, 2 standard, 3 signature. These local
            // indices are not the saved slot numbers.
            int signatureSkillIndex = 3;

            Player.SkillState tempState;
            bool[] skillsExist = new bool[totalCount];
            int[] skillSlots = new int[totalCount];
            string[] skillIDs = new string[totalCount];

            for( int i = 0; i < totalCount; i++ )
            {
                tempState = null;
                switch (i)
                {
                    case 0:
                        tempState = player.GetBasicSkill();
                        break;
                    case 1:
                        tempState = player.GetDashSkill();
                        break;
                    case 2:
                        tempState = player.GetAnyStandardSkill();
                        break;
                    case 3:
                        tempState = player.GetSignatureSkill();
                        break;
                    default:
                        break;
                }

                // An equipped skill keeps the slot returned by SetSkillSlot. A missing role gets
                // its default skill ID, which is placed in a later pass.
                skillsExist[i] = tempState != null;
                if( skillsExist[i] )
                {
                    skillSlots[i] = tempState.SetSkillSlot();
                    skillIDs[i] = tempState.skillID;
                }
                else
                {
                    switch (i)
                    {
                        case 0:
                            skillIDs[i] = Player.WindSlashBasic.staticID;
                            break;
                        case 1:
                            skillIDs[i] = Player.DashState.staticID;
                            break;
                        case 2:
                            skillIDs[i] = Player.ShootFireArc.staticID;
                            break;
                        case 3:
                            skillIDs[i] = Player.ShootFireball.staticID;
                            break;
                        default:
                            break;
                    }
                }
            }


            // Clearing every slot to string.Empty first lets the fill pass below find free slots
            // by comparing against string.Empty.
            for (int i = 0; i < playerData[playerIndex].skills.Length; i++)
                playerData[playerIndex].skills[i] = string.Empty;


            // * Write all of the positions first
            for( int i = 0; i < totalCount; i++ )
            {
                // Equipped skills are written first so that defaults cannot take their slots.
                // Example: basic in slot 0, signature in slot 1, standard in slot 2 and no dash
                // gives [basic, signature, standard, "", "", ""]. The fill pass then puts the dash
                // default at 3, and signatureSkillIndex becomes 1.
                if( skillsExist[i] )
                {
                    // write skillIDs at the specified index
                    playerData[playerIndex].skills[skillSlots[i]] = skillIDs[i];

                    if( i == signatureSkillIndex )
                        playerData[playerIndex].signatureSkillIndex = skillSlots[i];
                }
            }


            // * Write the rest in the order of their priority
            for( int i = 0; i < totalCount; i++ )
            {
                // Each default goes into the lowest empty slot, in role order. If no slot is
                // empty, that default is not stored.
                if( !skillsExist[i] )
                {
                    for( int j = 0; j < playerData[playerIndex].skills.Length; j++ )
                    {
                        if( playerData[playerIndex].skills[j] == string.Empty )
                        {
                            playerData[playerIndex].skills[j] = skillIDs[i];

                            if (i == signatureSkillIndex)
                                playerData[playerIndex].signatureSkillIndex = j;

                            break;
                        }
                    }
                }
            }
            
            
            // store the designated item
            playerData[playerIndex].designatedItemName = player.designatedItemID;

            // A null or empty designated item is stored as "Default".
            if (playerData[playerIndex].designatedItemName == null || playerData[playerIndex].designatedItemName == string.Empty)
                playerData[playerIndex].designatedItemName = "Default";
        }
    }

    /// <summary>
    /// playerID indexes the array directly, so it must be between 0 and playerData.Length - 1.
    /// </summary>
    public PlayerData GetPlayerData(int playerID)
    {
        return playerData[playerID];
    }

    public void ResetPlayerData()
    {
        for (int i = 0; i < playerData.Length; i++)
        {
            if (playerData[i] == null)
                playerData[i] = new PlayerData();
            else
                playerData[i].Reset();
        }
    }
    #endregion

    #region == NPC METHODS ============================================

    /// <summary>
    /// Querying an unknown NPC also records it as false, so lookups add entries that get saved.
    /// </summary>
    public bool CheckNPCStatus( string givenNPCName )
    {
        if (npcDataDictionary.ContainsKey(givenNPCName))
            return npcDataDictionary[givenNPCName];
        else
        {
            npcDataDictionary[givenNPCName] = false;
            return false;
        }
    }

    public void SetNPCStatus(string givenNPCName, bool givenStatus)
    {
        npcDataDictionary[givenNPCName] = givenStatus;
    }

    public void ResetNPCData()
    {
        // A new dictionary replaces the old one, and "Ward" is the only NPC marked true.
        npcDataDictionary = new Dictionary<string, bool>();

        // add overrides for NPCs that are unlocked by default here
        npcDataDictionary["Ward"] = true;
    }
    #endregion

    #region == OUTFIT METHODS ==========================================

    public void PushOutfitData()
    {
        // Records every known outfit's unlocked flag and adds keys for outfits not yet stored.
        foreach( KeyValuePair<string, Outfit> tempOutfitPair in Outfit.OutfitDict )
        {
            outfitDataDictionary[tempOutfitPair.Key] = tempOutfitPair.Value.unlocked;
        }
    }

    public void PullOutfitData()
    {
        // Every stored key must exist in Outfit.OutfitDict, since the indexer throws
        // KeyNotFoundException for a missing one.
        foreach( KeyValuePair<string, bool> tempOutfitPair in outfitDataDictionary )
        {
            Outfit.OutfitDict[tempOutfitPair.Key].unlocked = tempOutfitPair.Value;
        }
    }

	public void ResetOutfitData()
	{
		// Every outfit starts locked except "Hope" and "Patience". PullOutfitData then applies
		// these flags to the live outfits.
		outfitDataDictionary = new Dictionary<string, bool>();

		foreach( Outfit tempOutfit in Outfit.OutfitDict.Values )
        {
			outfitDataDictionary.Add(tempOutfit.outfitID, false);
		}

		outfitDataDictionary["Hope"] = true;
		outfitDataDictionary["Patience"] = true;

		PullOutfitData();
	}
    #endregion

    #region == SKILL METHODS ==========================================

    /// <summary>
    /// Unlock flags here only change from false to true. A stored unlock stays set even if the live
    /// skill is locked, and unlocks from all active players are combined.
    /// </summary>
    public void PushSkillData()
    {
        foreach( Player player in GameController.activePlayers )
        {
            if (player == null)
                continue;

            foreach (Player.SkillState skill in player.skillsDict.Values)
            {
                if (skill != null)
                {
                    if (!skillDataDictionary.ContainsKey(skill.skillID))
                        skillDataDictionary.Add(skill.skillID, new StoredSkillData());

                    if (!skillDataDictionary[skill.skillID].isUnlocked)
                        skillDataDictionary[skill.skillID].isUnlocked = skill.isUnlocked;
                    if (!skillDataDictionary[skill.skillID].signatureUnlocked)
                        skillDataDictionary[skill.skillID].signatureUnlocked = skill.signatureUnlocked;
                }
            }
        }
    }

    public void PullSkillData()
    {
        foreach( Player player in GameController.activePlayers )
        {
            if (player == null)
                continue;

            // Stored flags overwrite the live ones, which can turn unlocks off, but only for skill
            // IDs present in that player's skillsDict.
            foreach (KeyValuePair<string, StoredSkillData> skillDataPair in skillDataDictionary)
            {
                if( player.skillsDict.ContainsKey(skillDataPair.Key) && player.skillsDict[skillDataPair.Key] != null )
                {
                    player.skillsDict[skillDataPair.Key].isUnlocked = skillDataPair.Value.isUnlocked;
                    player.skillsDict[skillDataPair.Key].signatureUnlocked = skillDataPair.Value.signatureUnlocked;
                }
            }
        }
    }

    public void ResetSkillData()
    {
        // Usage counts per element are cleared and existing skill entries are reset in place.
        // Starting skills are then unlocked, and starting overdrive skills get both flags.
        elementUsage.Clear();

        foreach (StoredSkillData skillData in skillDataDictionary.Values)
        {
            skillData.Reset();
        }

        foreach( string startingSkillID in Globals.startingSkillIDList )
        {
            if (!skillDataDictionary.ContainsKey(startingSkillID))
                skillDataDictionary[startingSkillID] = new StoredSkillData();

            skillDataDictionary[startingSkillID].isUnlocked = true;
        }

        foreach (string startingOverdriveAttackID in Globals.startingOverdriveIDList)
        {
            if (!skillDataDictionary.ContainsKey(startingOverdriveAttackID))
                skillDataDictionary[startingOverdriveAttackID] = new StoredSkillData();

            skillDataDictionary[startingOverdriveAttackID].isUnlocked = true;
            skillDataDictionary[startingOverdriveAttackID].signatureUnlocked = true;
        }

        // Live skills are refreshed only when GameController.playerScripts exists.
        if( GameController.playerScripts != null )
            PullSkillData();
    }

    /// <summary>
    /// Adds a locked entry for an unknown ID. It then returns the signature flag when signature is
    /// true, and the regular unlock flag otherwise.
    /// </summary>
    public bool CheckSkillDataEntry( string givenID, bool signature = false )
    {
        if (!skillDataDictionary.ContainsKey(givenID))
            skillDataDictionary[givenID] = new StoredSkillData();

        return signature ? skillDataDictionary[givenID].signatureUnlocked : skillDataDictionary[givenID].isUnlocked;
    }

    public void UpdateSkillDataEntry(string skillID, ElementType element, int useCountIncrement = 0, bool overdrive = false)
    {
        // Nothing is counted in the PlayerRoom or Hub scenes, or in any scene whose name contains
        // "PvP".
        if (Application.loadedLevelName == "PlayerRoom" || Application.loadedLevelName == "Hub" || Application.loadedLevelName.Contains("PvP"))
            return;

        // The default increment of 0 records nothing. An increment of 2 with overdrive true raises
        // useCount, overdriveCount and elementUsage[element] by 2 each.
        if( useCountIncrement <= 0 )
            return;
        
        if (!skillDataDictionary.ContainsKey(skillID))
            skillDataDictionary.Add(skillID, new StoredSkillData());

        skillDataDictionary[skillID].useCount += useCountIncrement;
        if(overdrive)
            skillDataDictionary[skillID].overdriveCount += useCountIncrement;

        if (!elementUsage.ContainsKey(element))
            elementUsage.Add(element, 0);

        elementUsage[element] += useCountIncrement;
    }
    #endregion

    #region == ITEM METHODS ===========================================

    /// <summary>
    /// An unknown item ID is added as locked before the lookup, so checking an item also stores an
    /// entry for it.
    /// </summary>
    public bool CheckItemDataEntry(string givenItemID)
    {
        if (!ItemDataDict.ContainsKey(givenItemID))
            ItemDataDict.Add(givenItemID, new StoredItemData());

        return ItemDataDict[givenItemID].isUnlocked;
    }

    public void UpdateItemDataEntry(string givenItemID, bool status = true)
    {
        if (!ItemDataDict.ContainsKey(givenItemID))
            ItemDataDict.Add(givenItemID, new StoredItemData());

        ItemDataDict[givenItemID].isUnlocked = status;
    }

    public void ResetItemData()
    {
        // Existing entries are locked rather than removed, and only the three starting items are
        // unlocked again.
        foreach (StoredItemData itemData in ItemDataDict.Values)
        {
            itemData.Reset();
        }

        UpdateItemDataEntry(PlayerStartItem.staticID, true);
        UpdateItemDataEntry(BuffWithFriendship.staticID, true);
        UpdateItemDataEntry(WaterChargeFamiliarItem.staticID, true);
    }

	#endregion

	// World Map Methods running off of saved game data rather than active values

	public int GetUnlockedSkillCountByElement(ElementType element)
	{
		int tempCount = 0;
		
		// Counts stored skills that are unlocked and whose ID appears in
		// LootManager.chaosSkillList.
		foreach(KeyValuePair<string, StoredSkillData> tempSkillDataPair in skillDataDictionary)
		{
			if (tempSkillDataPair.Value != null &&
				tempSkillDataPair.Value.isUnlocked &&
				LootManager.chaosSkillList.Contains(tempSkillDataPair.Key))
			{
				tempCount++;
			}
		}
		
		return tempCount;
	}

	/// <summary>
	/// With signaturesOnly set, only entries where both flags are true are counted.
	/// </summary>
	public int GetUnlockedSkillCount( bool signaturesOnly = false )
	{
		int tempCount = 0;

        foreach (StoredSkillData storedSkillData in skillDataDictionary.Values)
        {
            if (storedSkillData != null && storedSkillData.isUnlocked)
            {
                if (!signaturesOnly || storedSkillData.signatureUnlocked)
                    tempCount++;
            }
        }

        return tempCount;
	}

	public int GetUnlockedItemCount()
	{
		int tempCount = 0;

        foreach (StoredItemData itemData in ItemDataDict.Values)
        {
            if (itemData.isUnlocked)
                tempCount++;
        }

		return tempCount;
	}

	public int GetUnlockedOutfitCount()
    {
		int tempCount = 0;

        foreach( bool status in outfitDataDictionary.Values )
        {
            if( status )
                tempCount++;
        }

		return tempCount;
	}

    /// <summary>
    /// Returns false if any listed container is null, including the stats' enemy dictionary. The
    /// item dictionary is not in the list, because ItemDataDict recreates it when needed.
    /// </summary>
    public bool IsValid()
    {
        return !(playerData == null ||
            skillDataDictionary == null ||
            elementUsage == null ||
            platinumWallet == null ||
            npcDataDictionary == null ||
            outfitDataDictionary == null ||
            gameStats == null ||
            gameStats.enemiesDefeatedDictionary == null);
    }
    
	/// <summary>
	/// Builds one multi-line string and logs it once. A stat without an entry prints as -1.
	/// </summary>
	public void PrintData()
    {
		string gameDataString = "** Game Data **";
		
		gameDataString += "\n\nElement Use Data:";
		foreach( KeyValuePair<ElementType,int> pair in elementUsage )
        {
			gameDataString += "\n  " + pair.Key.ToString() + " element spells used: " + pair.Value;
		}
		
		gameDataString += "\n\nSpells Unlocked:";
		foreach( KeyValuePair<string,StoredSkillData> pair in skillDataDictionary )
		{
            if (pair.Value.isUnlocked)
            {
                gameDataString += "\n  " + pair.Key + " : " + pair.Value.useCount;

                if (pair.Value.overdriveCount > 0)
                    gameDataString += " - " + pair.Value.overdriveCount;
            }
		}

        gameDataString += "\nTotal Overdrive Count: " + TotalOverdriveCount;

		gameDataString += "\n\nOther Stats:";

        gameDataString += "\n  Total Play Time: " + Globals.TimeToString(gameStats.totalPlayTime);
        
        gameDataString += "\n  Total Damage Dealt: " + gameStats.GetIntStatValue(Stat.Damage);
        gameDataString += "\n  Total Deaths: " + gameStats.GetIntStatValue(Stat.Death);
        gameDataString += "\n  Total Gold Collected: " + gameStats.GetIntStatValue(Stat.Gold);
        gameDataString += "\n  Total Plat Collected: " + gameStats.GetIntStatValue(Stat.Plat);
        gameDataString += "\n  Total Destructibles Destroyed: " + gameStats.GetIntStatValue(Stat.Destructible);
        gameDataString += "\n  Total Paintings Destroyed: " + gameStats.GetIntStatValue(Stat.Painting);
		gameDataString += "\n  Total Spikes Stepped On: " + gameStats.GetIntStatValue(Stat.Spike);
		gameDataString += "\n  Total Falls into Pits: " + gameStats.GetIntStatValue(Stat.Fall);
        
        gameDataString += "\n\n  Enemies Defeated Data:";
        foreach (KeyValuePair<string, int> pair in gameStats.enemiesDefeatedDictionary )
        {
            gameDataString += "\n    " + pair.Key + " : " + pair.Value.ToString();
        }
        
        gameDataString += "\n";
        
        Debug.Log(gameDataString);
	}


    #region == GAME STATS ==============================================

    /// <summary>
    /// Stats are stored under their integer values, so the numbers, not the names, link saved
    /// counters to stats. Changing a number reassigns existing saved data.
    /// </summary>
    public enum Stat
    {
        Death = 0,
        Gold = 1,
        Spike = 2,
        Fall = 3,

        Damage = 5,

        Destructible = 6,
        Plat = 7,
        Painting = 8
    }

    [Serializable]
    public class GameStats
    {
        public float totalPlayTime = 0f;

        /// <summary>
        /// Scratch values for UpdateIntStatValue. As instance fields, they are serialized along
        /// with the counters.
        /// </summary>
        int tempStatVal = 0;
        int tempValue = 0;
        Dictionary<int, int> intStatsDictionary;
        public Dictionary<string, int> enemiesDefeatedDictionary;

        #region == CONSTRUCTORS ============================================

        public GameStats()
        {
            Reset();
        }

        #endregion

        #region == INTERACT METHODS ========================================

        public void UpdatePlayTime()
        {
            // Moves the time gathered by GameController into the total and zeroes the source, so
            // calling this twice adds that time only once.
            totalPlayTime += GameController.timeSinceLastTimeSave;
            GameController.timeSinceLastTimeSave = 0f;
        }

        public int GetIntStatValue(Stat givenStat)
        {
            return intStatsDictionary.ContainsKey((int)givenStat) ? intStatsDictionary[(int)givenStat] : -1;
        }

        public void UpdateIntStatValue(Stat givenStat, int givenAmount = 1)
        {
            // Counting happens only in game scenes, and only for amounts of at least 1.
            if (!Globals.InGameScene() || givenAmount < 1)
                return;

            tempStatVal = (int)givenStat;

            if (!intStatsDictionary.ContainsKey(tempStatVal))
                intStatsDictionary.Add(tempStatVal, 0);

            tempValue = intStatsDictionary[tempStatVal];
            // Caps the counter at maxStatValue; for example, 99999990 plus 20 stores 99999999.
            intStatsDictionary[tempStatVal] = Mathf.Min(maxStatValue, tempValue + givenAmount);
        }

        public void EnemyDefeated(string name)
        {
            if (!enemiesDefeatedDictionary.ContainsKey(name))
                enemiesDefeatedDictionary.Add(name, 0);

            enemiesDefeatedDictionary[name]++;
        }

        public int GetEnemyDefeatedCount(string givenName)
        {
            // An unknown enemy gives 0, whereas GetIntStatValue gives -1 for a missing stat.
            return enemiesDefeatedDictionary.ContainsKey(givenName) ? enemiesDefeatedDictionary[givenName] : 0;
        }

        public void Reset()
        {
            totalPlayTime = 0f;

            InitEnemiesDefeatedDictionary();
            InitIntStatsDictionary();
        }
        #endregion

        #region == SUPPORT METHODS =========================================

        private void InitEnemiesDefeatedDictionary()
        {
            // Reuses the existing dictionary and empties it instead of allocating a new one on
            // each reset.
            if (enemiesDefeatedDictionary == null)
                enemiesDefeatedDictionary = new Dictionary<string, int>();

            enemiesDefeatedDictionary.Clear();
        }

        private void InitIntStatsDictionary()
        {
            if (intStatsDictionary == null)
                intStatsDictionary = new Dictionary<int, int>();

            intStatsDictionary.Clear();

            // Each of these eight stats starts at 0, so after a reset GetIntStatValue returns 0
            // for them rather than -1.
            intStatsDictionary.Add((int)Stat.Damage, 0);
            intStatsDictionary.Add((int)Stat.Destructible, 0);
            intStatsDictionary.Add((int)Stat.Death, 0);
            intStatsDictionary.Add((int)Stat.Gold, 0);
            intStatsDictionary.Add((int)Stat.Painting, 0);
            intStatsDictionary.Add((int)Stat.Plat, 0);
            intStatsDictionary.Add((int)Stat.Spike, 0);
            intStatsDictionary.Add((int)Stat.Fall, 0);
        }
        #endregion
    }

    #endregion

    #region == STORED UNLOCK DATA ======================================

    /// <summary>
    /// Record for one skill, keyed by skill ID in skillDataDictionary. The constructor starts it
    /// locked with zero counts.
    /// </summary>
    [Serializable]
    public class StoredSkillData
    {
        #region == VARIABLES ================================================

        public bool isUnlocked = false;
        public bool signatureUnlocked = false;
		public int useCount = 0;
		public int overdriveCount = 0;

        #endregion

        #region == CONSTRUCTORS ============================================

        public StoredSkillData()
        {
            Reset();
        }

        #endregion

        public void Reset()
        {
            isUnlocked = false;
            signatureUnlocked = false;
            useCount = 0;
            overdriveCount = 0;
        }
    }

    /// <summary>
    /// Unlock flag for one item, keyed by item ID in the item dictionary.
    /// </summary>
    [Serializable]
    public class StoredItemData
    {
        public bool isUnlocked = false;

        #region == CONSTRUCTORS ============================================

        public StoredItemData()
        {
            Reset();
        }

        #endregion

        public void Reset()
        {
            isUnlocked = false;
        }
    }

    #endregion
}
