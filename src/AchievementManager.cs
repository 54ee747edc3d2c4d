/*
 * Maps each achievement to a requirement check and reports an achievement to GOGManager once its
 * check passes. Initialize must run first. It builds the static table and tries every entry right
 * away, and until then UnlockAchievement does nothing. Each unlocked achievement is removed from
 * the table, so later calls for it are ignored and it is reported at most once per process. The
 * checks read saved game stats and the current GameController state.
 */
using System.Linq;
using System.Collections.Generic;

public class AchievementManager
{
	/// <summary>
	/// Stops the table from being built twice. Once set, it stays true for the life of the process.
	/// </summary>
	static bool initialized = false;
	
	/// <summary>
	/// This threshold is shared by the half-arcana and half-relic checks below.
	/// </summary>
	public const int ComboCountReq = 50;
	
	delegate bool ReqPassed();
	
	/// <summary>
	/// Maps each achievement to its requirement check. Entries are removed as they unlock, so the
	/// table holds only achievements that have not yet been reported.
	/// </summary>
	static Dictionary<Achievement, ReqPassed> reqDict = null;

	public static void Initialize()
	{
		if(initialized == true)
			return;
		
		// Set before the table is built because UnlockAchievement, called at the end of this
		// method, returns early while this flag is false.
		initialized = true;

		Dictionary<Achievement, ReqPassed> _reqDict = new Dictionary<Achievement, ReqPassed>();

		_reqDict.Add(Achievement.CompleteTutorial, CompletedTutorial);
		_reqDict.Add(Achievement.DefeatIceBoss, DefeatedIceBoss);
		_reqDict.Add(Achievement.DefeatEarthBoss, DefeatedEarthBoss);
		_reqDict.Add(Achievement.DefeatFireBoss, DefeatedFireBoss);
		_reqDict.Add(Achievement.DefeatFinalBoss, DefeatedFinalBoss);
		_reqDict.Add(Achievement.DefeatPinata, DefeatedPinata);
		_reqDict.Add(Achievement.UnlockHalfArcana, UnlockedHalfArcana);
		_reqDict.Add(Achievement.UnlockHalfRelics, UnlockedHalfRelics);
		_reqDict.Add(Achievement.UnlockAllArcana, UnlockedAllArcana);
		_reqDict.Add(Achievement.UnlockAllRelics, UnlockedAllRelics);
		_reqDict.Add(Achievement.UnlockAllOutfits, UnlockedAllOutfits);
		_reqDict.Add(Achievement.StartCoopRun, StartedCoopRun);
		_reqDict.Add(Achievement.HitSpellCombo, HitSpellComboCount);
		_reqDict.Add(Achievement.DestroyPaintings, DestroyedPaintings);
		_reqDict.Add(Achievement.PerfectBoss, BossPerfected);
		_reqDict.Add(Achievement.SpeedRun, SuperSpeed);
		_reqDict.Add(Achievement.MaxGems, MaxedGems);
		_reqDict.Add(Achievement.HoldFourCursed, HoldingFourCursed);
		_reqDict.Add(Achievement.UnlockThreeChaos, UnlockedThreeChaos);

		reqDict = _reqDict;

		// The keys are copied into a list because UnlockAchievement removes entries from reqDict,
		// which would break enumeration of the live key collection.
		List<Achievement> allAchievements = reqDict.Keys.ToList();
		for(int i = allAchievements.Count - 1; i >= 0; --i)
		{
			UnlockAchievement(allAchievements[i], false);
		}
	}

	/// <summary>
	/// Reports givenAC when its check passes, or without checking when forceUnlock is true. Forcing
	/// still needs Initialize to have run and the achievement to still be pending. Unknown
	/// achievements are ignored.
	/// </summary>
	public static void UnlockAchievement(Achievement givenAC, bool forceUnlock = false)
	{
		if(initialized == false)
		   return;

		if(reqDict.ContainsKey(givenAC) == false)
			return;

		if(forceUnlock == false && reqDict[givenAC]() != true)
			return;
		
		CallUnlock(givenAC);

		// Removing the entry makes any repeat call for this achievement return at the ContainsKey
		// check above.
		reqDict.Remove(givenAC);
	}
	
	static void CallUnlock(Achievement givenAC)
	{
		GOGManager.SetAchivement(givenAC);
	}
	
	static bool CompletedTutorial()
	{
		// True only while the tutorial scene is the loaded level, so this check passes only when
		// it runs during that scene.
		return UnityEngine.Application.loadedLevelName == "PlayerRoomTutorial";
	}
	
	/// <summary>
	/// Passes once the saved defeat count for givenStr reaches minCount. The bosses need 1 and the
	/// pinata needs 5.
	/// </summary>
	static bool DefeatedEnemy(string givenStr, int minCount = 1)
	{
		return (GameDataManager.gameData.gameStats.GetEnemyDefeatedCount(givenStr) >= minCount);
	}
	
	static bool DefeatedIceBoss()
	{
		return DefeatedEnemy("IceBoss");
	}
	
	static bool DefeatedEarthBoss()
	{
		return DefeatedEnemy("EarthBoss");
	}
	
	static bool DefeatedFireBoss()
	{
		return DefeatedEnemy("FireBoss");
	}
	
	static bool DefeatedFinalBoss()
	{
		return DefeatedEnemy("FinalBoss");
	}
	
	static bool DefeatedPinata()
	{
		return DefeatedEnemy("Pinata", 5);
	}

	static bool UnlockedAllArcana()
	{
		return (GameDataManager.gameData.GetUnlockedSkillCount(false) >= 99);
	}
	
	static bool UnlockedHalfArcana()
	{
		return (GameDataManager.gameData.GetUnlockedSkillCount(false) >= ComboCountReq);
	}
	
	static bool UnlockedThreeChaos()
	{
		return (GameDataManager.gameData.GetUnlockedSkillCountByElement(ElementType.Chaos) >= 3);
	}
	
	static bool UnlockedAllRelics()
	{
		return (GameDataManager.gameData.GetUnlockedItemCount() >= 99);
	}
	
	static bool UnlockedHalfRelics()
	{
		return (GameDataManager.gameData.GetUnlockedItemCount() >= ComboCountReq);
	}
	
	/// <summary>
	/// Counts each active player separately, and the count resets for every player. Two players
	/// holding two cursed items each therefore don't pass. Null players, inventories and item lists
	/// are skipped.
	/// </summary>
	static bool HoldingFourCursed()
	{
		for(int i = 0; i < GameController.activePlayers.Length; ++i)
		{
			if(GameController.activePlayers[i] == null)
				continue;
			
			Inventory targetInventory = GameController.activePlayers[i].inventory;

			if(targetInventory == null)
				continue;

			List<Item> equippedItemList = targetInventory.GetItemInstList();
			
			if(equippedItemList == null)
				continue;

			int _cursedCount = 0;
			for(int j = 0; j < equippedItemList.Count; ++j)
			{
				if(equippedItemList[j].isCursed)
					++_cursedCount;

				if(_cursedCount >= 4)
					return true;
			}
		}
		
		return false;
	}
	
	static bool UnlockedAllOutfits()
	{
		return (GameDataManager.gameData.GetUnlockedOutfitCount() >= 9);
	}
	
	static bool StartedCoopRun()
	{
		return (GameController.coopOn);
	}

	static bool HitSpellComboCount()
	{
		return false;
	}
	
	static bool DestroyedPaintings()
	{
		return (GameDataManager.gameData.gameStats.GetIntStatValue(GameData.Stat.Painting) >= 99);
	}
	
	static bool BossPerfected()
	{
		return false;
	}
	
	static bool SuperSpeed()
	{
		return false;
	}
	
	static bool MaxedGems()
	{
		// Passes when the platinum balance has reached the wallet's maximum.
		return (GameDataManager.gameData.GetPlatinumBalance() >= PlatWallet.maxPlatinum);
	}
}
