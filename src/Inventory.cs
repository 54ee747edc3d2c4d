/*
 * Holds an entity's items keyed by ID, up to twelve, and keeps their side effects in step. Adding
 * an item attaches it to the parent and activates it; removing it deactivates and detaches it.
 * Both raise the add or remove event and then the change event. Cursed items cannot be removed
 * without forceOverride, and DropItem removes an item and spawns it as world loot except in the
 * PlayerRoom and Hub scenes. Items flagged for a familiar get a follower object, and all familiars
 * are chained so that each follows the one before it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

//This is the class for instantiating a person's own item inventory
//The job will be to keep track of an item's stats and who holds it at a given moment, if anyone
public class Inventory
{
	/// <summary>
	/// At this size AddItem first drops one uncursed item to make room.
	/// </summary>
	public const int maxItemCount = 12;
	/// <summary>
	/// Incremented by AddItem and decremented by RemoveItem only.
	/// </summary>
	private uint count;

	private Entity parentEntity;
	private Dictionary<string, Item> itemDict;
	private Dictionary<string, ItemFamiliar> itemFamiliarDict;
	/// <summary>
	/// Shared field: RemoveItem stores the item it removes here, and DropItem then reads it to
	/// check destroyOnDrop.
	/// </summary>
	private Item currentItem;
	private string currentItemID = string.Empty;

	public ItemAddEventHandler itemAddEventHandler;
	public ItemRemoveEventHandler itemRemoveEventHandler;
	public InventoryChangeEventHandler inventoryChangeEventHandler;

	public Inventory (Entity newParentEntity) {
		parentEntity = newParentEntity;
		itemDict = new Dictionary<string, Item>();
		itemFamiliarDict = new Dictionary<string, ItemFamiliar>();
	}

	public uint Count {
		get { return count; }
	}

	public static bool AllPlayersHaveItem (string givenItemID) {
		foreach (Player player in GameController.activePlayers) {
			// Null player slots are skipped, so with no players this returns true.
			if (player != null && !player.inventory.ContainsItem(givenItemID)) {
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// For each mutually exclusive group that contains the ID, refuses if any held member of the
	/// group is cursed. Otherwise it drops every held member so the new item replaces them, and
	/// returns true when nothing blocks.
	/// </summary>
	public bool CheckForMutallyExclusiveItems (string givenItemID) {
		foreach (List<string> mutuallyExclusiveItemList in LootManager.mutuallyExclusiveItems) {
			if (mutuallyExclusiveItemList.Contains(givenItemID)) {
				for (int a = 0; a < mutuallyExclusiveItemList.Count; a++) {
					if (itemDict.ContainsKey(mutuallyExclusiveItemList[a]) && itemDict[mutuallyExclusiveItemList[a]].isCursed) {
						return false;
					}
				}
				for (int a = 0; a < mutuallyExclusiveItemList.Count; a++) {
					// DropItem on an ID that is not held just returns false, so every member of
					// the group can be passed.
					DropItem(mutuallyExclusiveItemList[a]);
				}
			}
		}
		return true;
	}

	private void AnnounceItemEvent (Item givenItem, bool status) {
		if (status) {
			if (itemAddEventHandler != null) {
				itemAddEventHandler(givenItem);
			}
		}
		else if (itemRemoveEventHandler != null) {
			itemRemoveEventHandler(givenItem);
		}

		if (inventoryChangeEventHandler != null) {
			inventoryChangeEventHandler();
		}
	}

	public bool AddItem (Item givenItem, bool showNotice = false)
	{
		// The ID is cleared from the new-items list even when the add fails afterwards.
		Player.newItems[givenItem.category].Remove(givenItem.ID);
		if (itemDict.ContainsKey(givenItem.ID)) {
			return false;
		}

		currentItemID = givenItem.ID;
		if (!CheckForMutallyExclusiveItems(currentItemID)) {
			return false;
		}

		// If no uncursed item can be dropped at capacity, the add fails.
		if (itemDict.Count >= maxItemCount && !DropItem()) {
			return false;
		}

		givenItem.parentEntity = parentEntity;
		givenItem.SetParentSkillCategory();
		itemDict[currentItemID] = givenItem;
		// The parent and skill category are set before Activate, because item effects read
		// parentEntity when they activate.
		givenItem.Activate();

		if (showNotice && parentEntity is Player) {
			((Player)parentEntity).newItemNoticeUI.Display(TextManager.GetItemName(currentItemID), IconManager.GetItemIcon(currentItemID));

			if (givenItem.isCursed) {
				SoundManager.PlayAudio("BuyCursedRelic");
			}
			else {
				SoundManager.PlayAudio("Powerup");
			}

			if (givenItem.isCursed) {
				PoolManager.GetPoolItem<ParticleEffect>("CursedAuraBurstEffect").Play(null, parentEntity.transform.position);
			}
		}
		
		if (givenItem.createItemFamiliar) {
			CreateItemFamiliar(givenItem, parentEntity.transform, 2f, 1f);
			ReorderItemFamiliars();
		}

		count++;
		AnnounceItemEvent(givenItem, true);
		if (givenItem.isCursed) {
			AchievementManager.UnlockAchievement(Achievement.HoldFourCursed);
		}
		return true;
	}

	public bool AddItem (string givenItemID, bool showNotice = false) {
		// Unknown IDs return false; otherwise a fresh instance of the catalogue item's type is
		// added.
		return LootManager.completeItemDict.ContainsKey(givenItemID) && AddItem(Item.CreateItem(givenItemID), showNotice);
	}

	public bool RemoveItem (string givenItemID, bool forceOverride = false)
	{
		if (!itemDict.ContainsKey(givenItemID)) {
			return false;
		}

		currentItem = itemDict[givenItemID];
		// Without forceOverride, a cursed item stays and the error sound plays.
		if (!forceOverride && currentItem.isCursed) {
			SoundManager.PlayErrorAudio();
			return false;
		}

		currentItem.Deactivate();
		currentItem.parentEntity = null;
		currentItem.SetParentSkillCategory();
		
		if (currentItem.createItemFamiliar) {
			RemoveItemFamiliar(currentItem.ID);
			ReorderItemFamiliars();
		}

		itemDict.Remove(givenItemID);
		count--;
		AnnounceItemEvent(currentItem, false);
		return true;
	}

	public bool DropItem (string givenItemID = "")
	{
		// Drops are refused outright in these two scenes.
		string curLevel = Application.loadedLevelName;
		if (curLevel == "PlayerRoom" || curLevel == "Hub") {
			return false;
		}
		
		if (givenItemID == string.Empty) {
			// With no ID, this removes the first uncursed item yielded by a copy of the keys. It
			// drops that item as loot unless destroyOnDrop is set, then stops.
			List<string> itemList = GetItemIDList();
			foreach (string curItemID in itemList) {
				currentItem = itemDict[curItemID];
				if (currentItem == null || currentItem.isCursed) {
					continue;
				}

				if (RemoveItem(curItemID)) {
					if (!currentItem.destroyOnDrop) {
						LootManager.DropItem(parentEntity.transform.position, 1, curItemID, false);
					}
					return true;
				}
			}
		}
		else if (RemoveItem(givenItemID)) {
			// currentItem was set by RemoveItem to the item just removed.
			if (!currentItem.destroyOnDrop) {
				LootManager.DropItem(parentEntity.transform.position, 1, givenItemID, false);
			}
			return true;
		}

		return false;
	}

	public bool ContainsItem (string givenItemID)
	{
		return itemDict.ContainsKey(givenItemID);
	}

	//Returns a copy of the keys for a given item dictionary, so the original can be modified without any undesired effect on a foreach loop
	public List<string> GetItemIDList ()
	{
		return new List<string>(itemDict.Keys);
	}

	public List<Item> GetItemInstList () {
		return new List<Item>(itemDict.Values);
	}

	public Item GetItem (string givenItemID)
	{
		return (itemDict.ContainsKey(givenItemID)) ? itemDict[givenItemID] : null;
	}

	public ResurrectItem GetResurrectItem ()
	{
		foreach (Item item in itemDict.Values) {
			if (item is ResurrectItem && ((ResurrectItem)item).IsAvailable) {
				return (ResurrectItem)item;
			}
		}
		return null;
	}

	//Empties the entity's item holder in one command
	public void ClearInventory () {
		foreach (Item item in itemDict.Values) {
			if (item == null) {
				continue;
			}
			item.Deactivate();
			item.parentEntity = null;
			item.SetParentSkillCategory();
		}
		// Count is left unchanged, no events are raised and familiars are left in place.
		itemDict.Clear();
	}

	public delegate void ItemAddEventHandler (Item givenItem);
	public delegate void ItemRemoveEventHandler (Item givenItem);
	public delegate void InventoryChangeEventHandler ();

	public void CreateItemFamiliar (Item givenItem, Transform newParentTrans, float newFollowDistance = 2, float newShadowWidthScale = 1) {
		// Any existing familiar for this item is deactivated first, so each item has at most one.
		RemoveItemFamiliar(givenItem.ID);

		// A zero vector means no free spot was found, so the familiar starts on its parent.
		Vector2 spawnPosition = Entity.GetAvailableNearbyLocation(newParentTrans.position, false, true);
		// Returns a zero vector when there is no free spot, and the familiar then starts at its
		// parent's position.
		ItemFamiliar newItemFam = Globals.ChaosInst<ItemFamiliar>(ItemFamiliar.Prefab, position: spawnPosition == Vector2.zero ? newParentTrans.position : (Vector3)spawnPosition);
		newItemFam.itemID = givenItem.ID;
		newItemFam.parentTransform = newParentTrans;
		// Without a custom prefab the familiar shows the item icon. With one, the icon renderer is
		// hidden and the prefab is created as its child.
		if (givenItem.itemFamiliarPrefab == null) {
			newItemFam.spriteRenderer.sprite = IconManager.GetItemIcon(givenItem.ID);
		}
		else {
			newItemFam.spriteRenderer.enabled = false;
			Globals.ChaosInst<Transform>(givenItem.itemFamiliarPrefab, newItemFam.spriteRenderer.transform, newItemFam.transform.position);
		}
		newItemFam.shadowWidthScale = givenItem.itemFamiliarShadowScale;
		newItemFam.followDistance = newFollowDistance;
		newItemFam.shadowWidthScale = newShadowWidthScale;
		itemFamiliarDict[givenItem.ID] = newItemFam;

		// A player's familiars are parented under the player's object transform.
		if (parentEntity is Player) {
			newItemFam.transform.SetParent(((Player)parentEntity).playerObjTrans);
		}
	}

	public void RemoveItemFamiliar (string givenItemID) {
		if (itemFamiliarDict.ContainsKey(givenItemID) && itemFamiliarDict[givenItemID] != null) {
			itemFamiliarDict[givenItemID].DeactivateFamiliar();
			itemFamiliarDict.Remove(givenItemID);
		}
	}

	public void ReorderItemFamiliars () {
		// Null familiars are removed while walking backwards, so removals never shift indices
		// still to be visited.
		List<ItemFamiliar> itemFamList = new List<ItemFamiliar>(itemFamiliarDict.Values);
		int itemCount = itemFamList.Count;
		for (int a = itemCount - 1; a >= 0; a--) {
			if (itemFamList[a] == null) {
				itemFamList.RemoveAt(a);
			}
		}
		itemCount = itemFamList.Count;
		if (itemCount <= 0) {
			return;
		}
		// The first familiar follows the entity and each later one follows the previous familiar,
		// so three familiars form entity, f0, f1, f2. The order is the dictionary's enumeration
		// order.
		itemFamList[0].parentTransform = parentEntity.transform;
		itemFamList[0].followDistance = 1.5f;
		itemFamList[0].idleDistance = 5;
		for (int a = 1; a < itemCount; a++) {
			itemFamList[a].parentTransform = itemFamList[a - 1].transform;
			itemFamList[a].followDistance = 1;
			itemFamList[a].idleDistance = 1;
		}
	}
}
