/*
 * Abstract base for items. It holds the ID, category, flags read by inventory and loot code, and
 * the parent entity, and subclasses override Activate and Deactivate to apply and remove their
 * effects. SetParentAsPlayer caches the parent as a Player, or null, for player-only effects and
 * the item bar helpers. Static helpers use the loot catalogue to create fresh instances and check
 * curses, and they track unlock state in saved game data.
 */
using UnityEngine;

public abstract class Item {
	public enum Category : int {
		Offense = 0,
		Defense = 1,
		Misc = 2
	}
	public string ID;
	public Category category = Category.Misc;
	public Player parentPlayer;
	public Entity parentEntity;
	
	public bool createItemFamiliar;
	public GameObject itemFamiliarPrefab;
	public float itemFamiliarShadowScale = 1;

	/// <summary>
	/// Copied from the parent's skillCategory; it keeps its previous value when the parent is
	/// cleared.
	/// </summary>
	protected string parentSkillCategory = string.Empty;

	public bool isCursed;
	public bool notForSale;
	public bool combineOnly;
	public bool destroyOnDrop;

	public Item () {
		ID = "UnnamedItem";
		parentEntity = null;
	}

	public Item (string ID, Entity newParentEntity) {
		this.ID = ID;
		parentEntity = newParentEntity;
		SetParentSkillCategory();
	}

	public virtual void Activate () {}
	public virtual void Deactivate () {}

	public static bool IsCursedItem (string itemID) {
		return LootManager.completeItemDict.ContainsKey(itemID) && LootManager.completeItemDict[itemID].isCursed;
	}

	public void SetParentSkillCategory () {
		if (parentEntity != null) {
			parentSkillCategory = parentEntity.skillCategory;
		}
	}
	
	public virtual bool SetParentAsPlayer () {
		// Assigns parentPlayer as a side effect; it becomes null when the parent is missing or is
		// not a Player.
		return ((parentPlayer = parentEntity as Player) != null);
	}

	public virtual void UpdateItemBar (ItemStatusBar.ItemState givenState) {
		if (SetParentAsPlayer()) {
			ItemStatusBar.UpdateItem(parentPlayer.playerID, ID, givenState);
		}
	}

	public virtual void RemoveFromItemBar () {
		if (SetParentAsPlayer()) {
			ItemStatusBar.RemoveItem(parentPlayer.playerID, ID);
		}
	}

	public static Item CreateItem (string givenID) {
		// Creates a new instance of the catalogue entry's type through its parameterless
		// constructor; an unknown ID throws.
		return (Item)System.Activator.CreateInstance(LootManager.completeItemDict[givenID].GetType());
	}

	public static bool IsUnlocked (string givenID, bool setUnlocked = false) {
		if (setUnlocked) {
			// Saving and achievement checks run only the first time an item is unlocked; later
			// calls just return true.
			if (!GameDataManager.gameData.CheckItemDataEntry(givenID)) {
				GameDataManager.gameData.UpdateItemDataEntry(givenID, true);
				GameDataManager.Save();
				AchievementManager.UnlockAchievement(Achievement.UnlockHalfRelics);
				AchievementManager.UnlockAchievement(Achievement.UnlockAllRelics);
			}
			return true;
		}
		return GameDataManager.gameData.CheckItemDataEntry(givenID);
	}
	public bool IgnoreStatusConditional (StatData givenStatData) {
		return givenStatData.GetValue<string>("ID").Contains("Status") == false;
	}
	/// <summary>
	/// Both conditionals test substrings of the stat's ID: an ID containing "Basic" passes
	/// IgnoreStatusConditional but fails this one.
	/// </summary>
	public bool BasicAndStatusConditional (StatData givenStatData) {
		return givenStatData.GetValue<string>("ID").Contains("Basic") == false && givenStatData.GetValue<string>("ID").Contains("Status") == false;
	}
}
