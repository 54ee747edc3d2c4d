/*
 * Store slot that, in Start, picks an item ID for one of three modes (a locked item bought with
 * platinum, a cursed item, or an ordinary item that may be on sale) and destroys itself when no ID
 * is available. Buy charges the matching currency, applies the purchase and destroys the slot,
 * spawning a fresh platinum or restock slot in its place. Static lists and flags are shared by
 * every slot and cleared by ResetSpawnedItems.
 */
using Chaos;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ItemStoreItem : StoreItem
{
	public delegate void SpawnEventHandler(ItemStoreItem item);

	private static GameObject prefab;

	private string itemID;

	/// <summary>
	/// IDs taken by platinum slots, so two platinum slots don't offer the same locked item until
	/// ResetSpawnedItems clears the list.
	/// </summary>
	private static List<string> currentItemIDs = new List<string>();

	public static List<ItemStoreItem> currentItems = new List<ItemStoreItem>();

	public static List<ItemStoreItem> cursedItems = new List<ItemStoreItem>();

	public static SpawnEventHandler spawnEventHandlers;

	public static bool mimiSpawned;

	public static bool audioPlayed;

	public bool cursedOnly;

	public Light lightAux;

	public static GameObject Prefab => prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Items/ItemStoreItem.prefab"));

	public string ID => itemID;

	public static void ResetSpawnedItems()
	{
		currentItemIDs.Clear();
		currentItems.Clear();
		cursedItems.Clear();
		mimiSpawned = false;
		audioPlayed = false;
	}

	public override void Start()
	{
		base.Start();
		transform.Find("ItemShadow").GetComponent<SortSpriteLayer>().yValueOffset = GetComponent<SortSpriteLayer>().yValueOffset;
		if (usePlatinumCost)
		{
			itemID = LootManager.GetLockedItemID();
			// A duplicate locked ID is blanked, which sends this slot down the destroy path below.
			if (currentItemIDs.Contains(itemID))
			{
				itemID = string.Empty;
			}
			else
			{
				currentItemIDs.Add(itemID);
			}
		}
		else if (cursedOnly)
		{
			itemID = LootManager.GetAvailableItemID(1f);
			CursedAura poolItem = PoolManager.GetPoolItem<CursedAura>("CursedAura");
			Transform parentTransform = base.transform;
			GameObject followedObjectOverwrite = base.gameObject;
			bool autoManageActive = false;
			Vector3? offset = new Vector3(0f, -0.25f, 0f);
			poolItem.Play(parentTransform, followedObjectOverwrite, autoManageActive, true, offset);
			EnableCursedLight();
			cursedItems.Add(this);
		}
		else
		{
			itemID = LootManager.GetAvailableItemID();
		}
		if (!usePlatinumCost && !cursedOnly)
		{
			priceMarker.OffsetSortValue(priceMarkerYOffset);
		}
		// No item to offer: the prompt and price are cleared and the slot removes itself.
		if (itemID == string.Empty)
		{
			CurrentOverheadPrompt = null;
			priceMarker.SetText("x");
			if (base.gameObject != null)
			{
				Object.Destroy(base.gameObject);
			}
			return;
		}
		itemText.text = TextManager.GetItemName(itemID);
		itemSpriteRenderer.sprite = IconManager.GetItemIcon(itemID);
		if (usePlatinumCost)
		{
			// Platinum prices have a floor of 10, so a computed price of 4 becomes 10.
			costStat.Initialize(Mathf.Max(10, LootManager.GetPlatPrice(itemID, true)));
			topText.text = string.Empty;
			overheadPromptHeight = 1.75f;
		}
		else
		{
			costStat.Initialize(LootManager.GetPrice(itemID));
			// Cursed items are never on sale; with saleChance 0.2 about one ordinary item in five
			// is.
			isOnSale = !cursedOnly && Random.value < saleChance;
			if (isOnSale)
			{
				costStat.AddMod(SaleMod);
				topText.color = saleColor;
				topText.text = TextManager.GetUIText("storeItem-sale");
				overheadPromptHeight = 2f;
			}
			else
			{
				topText.text = string.Empty;
				overheadPromptHeight = 1.75f;
			}
		}
		// A free cursed item hides its price marker.
		if (cursedOnly && Cost == 0)
		{
			priceMarker.gameObject.SetActive(false);
		}
		priceMarker.SetText(Cost.ToString());
		currentItems.Add(this);
		AnnounceSpawnEvent();
	}

	public void PlayDenyBuyEffects()
	{
		SoundManager.PlayAudio("MenuError");
		if (parentNpc != null)
		{
			parentNpc.PlayEmote(EmoteType.No);
		}
	}

	public override bool Buy(Player player)
	{
		if (usePlatinumCost)
		{
			if (Player.platWallet.balance < Cost)
			{
				SoundManager.PlayAudio("MenuError");
				if (parentNpc != null)
				{
					parentNpc.PlayEmote(EmoteType.No);
				}
				return false;
			}
			Player.platWallet.Withdraw(Cost);
			SoundManager.PlayAudio("MenuBuy");
			CurrentOverheadPrompt = null;
			priceMarker.SetText("x");
			Item.IsUnlocked(itemID, setUnlocked: true);
			GameController.unlockNotifier.Notify(itemID, UnlockNotifier.NoticeType.Relic);
			Player.newItems[LootManager.completeItemDict[itemID].category].Add(itemID);
			// Only the first platinum purchase after ResetSpawnedItems spawns the mimic.
			if (!mimiSpawned)
			{
				mimiSpawned = true;
				SpawnMimi();
			}
		}
		else
		{
			// Checks short-circuit: an owned item is refused before base.Buy runs, and AddItem is
			// tried only after base.Buy succeeds.
			if (player.inventory.ContainsItem(itemID) || !base.Buy(player) || !player.inventory.AddItem(Item.CreateItem(itemID)))
			{
				PlayDenyBuyEffects();
				return false;
			}
			MomentsManager.ScreenShotPlayer(player, MomentType.Store);
			if (cursedOnly)
			{
				SoundManager.PlayAudio("CursedMerchant0");
				RunData.miscCursedStoreFound = true;
				// Buying one cursed item removes every other cursed slot, so only one can be
				// taken.
				foreach (ItemStoreItem cursedItem in cursedItems)
				{
					if (cursedItem != null && cursedItem.transform != null && cursedItem != this && cursedItem.gameObject != null)
					{
						Object.Destroy(cursedItem.gameObject);
					}
				}
			}
			else
			{
				RunData.reqItemStoreFound = true;
			}
		}
		// The artisan line plays once per reset, on the first purchase from a non-cursed slot.
		if (!cursedOnly && !audioPlayed)
		{
			audioPlayed = true;
			SoundManager.PlayAudio(Globals.RandBool ? "Artisan0" : "Artisan1");
		}
		// Platinum and restock slots are replaced by a new slot at the same spot that copies these
		// settings; its own Start picks a new ID.
		if (usePlatinumCost || itemID == StoreRestock.staticID)
		{
			ItemStoreItem itemStoreItem = Globals.ChaosInst<ItemStoreItem>(Prefab, base.transform.parent, base.transform.position);
			itemStoreItem.usePlatinumCost = usePlatinumCost;
			itemStoreItem.priceMarkerYOffset = priceMarkerYOffset;
			itemStoreItem.GetComponent<SortSpriteLayer>().yValueOffset = GetComponent<SortSpriteLayer>().yValueOffset;
			itemStoreItem.parentNpc = parentNpc;
			if (priceMarker != null && priceMarker.gameObject != null)
			{
				Object.Destroy(priceMarker.gameObject);
			}
		}
		if (parentNpc != null)
		{
			parentNpc.PlayDefaultEmote();
		}
		if (base.gameObject != null)
		{
			Object.Destroy(base.gameObject);
		}
		return true;
	}

	public void EnableCursedLight()
	{
		if (lightAux == null)
		{
			// Without lightAux the cursed light is skipped.
			return;
		}
		lightAux.enabled = true;
		lightAux.color = new Color32(92, 0, 0, 255);
		lightAux.intensity = 4f;
		lightAux.range = 3f;
		lightAux.transform.position = new Vector3(lightAux.transform.position.x, lightAux.transform.position.y, -0.5f);
	}

	public void AnnounceSpawnEvent()
	{
		if (spawnEventHandlers != null)
		{
			spawnEventHandlers(this);
		}
	}

	private void SpawnMimi()
	{
		// Fixed world point where the mimic and a four-times-scaled circle attack appear; the
		// attack is destroyed after 0.25 seconds.
		Vector2 mimicSpawnPoint = new Vector2(-14f, 8f);
		PoolManager.GetPoolItem<AnimEffect>("TeleportEffect").Play(mimicSpawnPoint);
		Globals.ChaosInst<MimicNpc>(MimicNpc.Prefab, null, mimicSpawnPoint, null);
		Attack attack = Globals.ChaosInst<Attack>(Attack.CirclePrefab, null, mimicSpawnPoint, null);
		attack.SetAttackInfo("Player", Player.ShootFireball.staticID, 1, newIsUltimate: false);
		attack.transform.localScale = Vector3.one * 4f;
		Object.Destroy(attack.gameObject, 0.25f);
	}
}
