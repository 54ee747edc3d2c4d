/*
 * Singleton that prebuilds one pool of PickupItem objects per PoolType and hands them out
 * round-robin. SpawnItem resets the next pooled item, fills in type-specific data, places it
 * directly or at a random wall-free point, then activates it, and the count, chance and gold
 * helpers all go through it. When a pool runs out, the oldest item is reused even if still in
 * play.
 */
using Chaos.VectorExtensions;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ItemSpawner : MonoBehaviour
{
	public enum PoolType
	{
		Gold,
		HealthPowerup,
		ManaPowerup,
		SkillDrop,
		SoulPowerup,
		ItemDrop,
		Platinum
	}

	[System.Serializable]
	public class ItemPoolEntry
	{
		public GameObject itemPrefab;

		public int itemPoolCount;

		public PoolType poolType;

		public int currentPoolIndex;

		[HideInInspector]
		public PickupItem[] itemArray;
	}

	public List<ItemPoolEntry> itemPrefabs;

	private static ItemSpawner instance = null;

	public Dictionary<PoolType, ItemPoolEntry> itemPoolDict;

	private Collider2D[] spawnLocationCheck;

	public static ItemSpawner Instance => instance;

	private void Awake()
	{
		// A second spawner destroys itself so the persistent first instance stays the only one.
		if (instance != null && instance != this)
		{
			Object.Destroy(base.gameObject);
			return;
		}
		instance = this;
		Object.DontDestroyOnLoad(base.gameObject);
		spawnLocationCheck = new Collider2D[50];
		itemPoolDict = new Dictionary<PoolType, ItemPoolEntry>();
	}

	private void Start()
	{
		foreach (ItemPoolEntry itemPrefab in itemPrefabs)
		{
			// Null or prefab-less entries are skipped; a repeated poolType overwrites the earlier
			// dictionary entry.
			if (itemPrefab != null && !(itemPrefab.itemPrefab == null))
			{
				GameObject gameObject = new GameObject();
				gameObject.transform.SetParent(base.transform);
				itemPrefab.itemArray = new PickupItem[itemPrefab.itemPoolCount];
				gameObject.name = itemPrefab.poolType.ToString() + "Pool";
				for (int i = 0; i < itemPrefab.itemPoolCount; i++)
				{
					GameObject gameObject2 = Object.Instantiate(itemPrefab.itemPrefab);
					itemPrefab.itemArray[i] = gameObject2.GetComponent<PickupItem>();
					gameObject2.transform.SetParent(gameObject.transform);
				}
				itemPoolDict[itemPrefab.poolType] = itemPrefab;
			}
		}
		// Every pooled copy starts disabled until SpawnItem activates it.
		Reset();
	}

	public void Reset()
	{
		foreach (ItemPoolEntry value in itemPoolDict.Values)
		{
			PickupItem[] itemArray = value.itemArray;
			foreach (PickupItem pickupItem in itemArray)
			{
				pickupItem.Disable();
			}
		}
	}

	public PickupItem GetCurrentItem(PoolType poolType)
	{
		ItemPoolEntry itemPoolEntry = null;
		if (!itemPoolDict.ContainsKey(poolType) || itemPoolDict[poolType] == null)
		{
			return null;
		}
		itemPoolEntry = itemPoolDict[poolType];
		// Round-robin: with itemPoolCount 3 the indexes run 0, 1, 2, 0, whether or not that item
		// is still active.
		if (itemPoolEntry.currentPoolIndex >= itemPoolEntry.itemPoolCount)
		{
			itemPoolEntry.currentPoolIndex = 0;
		}
		int currentPoolIndex = itemPoolEntry.currentPoolIndex;
		itemPoolEntry.currentPoolIndex++;
		return itemPoolEntry.itemArray[currentPoolIndex];
	}

	public PickupItem SpawnItem(PoolType poolType, Vector2 spawnLocation, bool randomizeSpawnLocation = true, float randomRange = 1.5f, string otherValue = "", bool useMinDist = false, bool useLifeTime = false, bool randomizeMovement = true, bool disableActivationSFX = false)
	{
		PickupItem pickupItem = GetCurrentItem(poolType);
		pickupItem.Reset();
		pickupItem.useLifeTime = useLifeTime;
		switch (poolType)
		{
		case PoolType.ItemDrop:
			(pickupItem as ItemDrop).itemID = otherValue;
			break;
		case PoolType.SkillDrop:
		{
			SkillDrop skillDrop = (SkillDrop)pickupItem;
			string skillID = otherValue;
			// Prefix and suffix flags are peeled off the ID: "NewXSignature" sets
			// lockedSkillSelected and isSignature and leaves skillID "X"; 3 and 9 are the lengths
			// of "New" and of "Signature" or "Empowered".
			if (otherValue.StartsWith("New"))
			{
				skillDrop.lockedSkillSelected = true;
				skillID = skillID.Substring(3);
			}
			if (otherValue.EndsWith("Signature"))
			{
				skillDrop.isSignature = true;
				skillID = skillID.Substring(0, skillID.Length - 9);
			}
			if (otherValue.EndsWith("Empowered"))
			{
				skillDrop.isEmpowered = true;
				skillID = skillID.Substring(0, skillID.Length - 9);
			}
			skillDrop.skillID = skillID;
			break;
		}
		case PoolType.SoulPowerup:
			pickupItem.useLifeTime = true;
			break;
		}
		pickupItem.transform.position = spawnLocation;
		if (randomizeSpawnLocation)
		{
			Vector2 randomSpawnLocation = GetRandomSpawnLocation(spawnLocation, randomRange, useMinDist);
			randomSpawnLocation = Entity.GetAvailableNearbyLocation(randomSpawnLocation);
			// A zero result from GetAvailableNearbyLocation counts as no usable spot, so the item
			// stays where it was placed and is marked finished.
			if (randomSpawnLocation != Vector2.zero)
			{
				pickupItem.targetVector = randomSpawnLocation;
				pickupItem.SetInitDistance();
				pickupItem.finishedMoving = false;
			}
			else
			{
				pickupItem.finishedMoving = true;
			}
		}
		else
		{
			pickupItem.finishedMoving = true;
		}
		// Activate comes after itemID and the other fields are set, since ItemDrop.Activate reads
		// itemID to choose its icon.
		pickupItem.Activate(disableActivationSFX);
		if (randomizeMovement && pickupItem.rigidbody2D != null && pickupItem.finishedMoving)
		{
			pickupItem.rigidbody2D.MovePosition(spawnLocation.Randomize(1f, 0.125f));
		}
		return pickupItem;
	}

	public void SpawnItemWithCount(PoolType poolType, Vector2 spawnLocation, int count, bool randomizedSpawnLocation = true, float randomRange = 1.5f)
	{
		for (int i = 0; i < count; i++)
		{
			SpawnItem(poolType, spawnLocation, randomizedSpawnLocation, randomRange);
		}
	}

	public void SpawnItemBetweenMinMax(PoolType poolType, Vector2 spawnOrigin, int minCount = 1, int maxCount = 1)
	{
		// Unity's integer Random.Range excludes the maximum, so minCount 1 and maxCount 3 give one
		// or two spawns; equal values give exactly minCount.
		int count = Random.Range(minCount, maxCount);
		for (int i = 0; i < count; i++)
		{
			SpawnItem(poolType, spawnOrigin);
		}
	}

	public void SpawnItemWithChance(PoolType poolType, Vector2 spawnOrigin, float spawnChance)
	{
		// With spawnChance 0.25 the roll must exceed 0.75, so about one call in four spawns.
		if (Random.Range(0f, 1f) > 1f - spawnChance)
		{
			SpawnItem(poolType, spawnOrigin);
		}
	}

	public Vector2 GetRandomSpawnLocation(Vector2 spawnOrigin, float range = 1.5f, bool useMinDist = false)
	{
		float offsetX;
		float offsetY;
		if (useMinDist)
		{
			// Each axis offset has magnitude between 1 and range with a random sign; with range
			// 1.5, x lies in [-1.5, -1] or [1, 1.5].
			offsetX = ((Random.Range(0, 2) != 0) ? Random.Range(1f, range) : Random.Range(0f - range, -1f));
			offsetY = ((Random.Range(0, 2) != 0) ? Random.Range(1f, range) : Random.Range(0f - range, -1f));
		}
		else
		{
			offsetX = Random.Range(0f - range, range);
			offsetY = Random.Range(0f - range, range);
		}
		Vector2 spawnLocation = new Vector2(spawnOrigin.x + offsetX, spawnOrigin.y + offsetY);
		// Cleared first because the non-allocating query only overwrites slots for the colliders
		// it finds, leaving stale ones from earlier calls.
		System.Array.Clear(spawnLocationCheck, 0, spawnLocationCheck.Length);
		Physics2D.OverlapPointNonAlloc(spawnLocation, spawnLocationCheck);
		foreach (Collider2D collider2D in spawnLocationCheck)
		{
			// Any hit on the Wall layer makes the item fall back to the origin point.
			if ((bool)collider2D && collider2D.gameObject.layer == LayerMask.NameToLayer("Wall"))
			{
				return spawnOrigin;
			}
		}
		return spawnLocation;
	}

	public void SpawnGoldValue(int value, Vector2 spawnOrigin, bool randomizeSpawnLocation = true, float spawnRange = 1.5f)
	{
		StartCoroutine(SpawnGoldVal(value, spawnOrigin, randomizeSpawnLocation, spawnRange));
	}

	private IEnumerator SpawnGoldVal(int val, Vector2 origin, bool randomSpawnLoc = true, float range = 1.5f)
	{
		// Splits val into random coins, allowing Silver only while at least 5 remains and Gold
		// only while at least 10 remains; with val 7 a roll of 2 yields Silver.
		while (val > 0)
		{
			CoinType value;
			switch (Random.Range(0, 3))
			{
			case 0:
				value = CoinType.Bronze;
				break;
			case 1:
				value = ((val >= 5) ? CoinType.Silver : CoinType.Bronze);
				break;
			case 2:
				value = ((val >= 10) ? CoinType.Gold : ((val >= 5) ? CoinType.Silver : CoinType.Bronze));
				break;
			default:
				value = CoinType.Bronze;
				break;
			}
			Gold gold = GameController.itemSpawner.SpawnItem(PoolType.Gold, origin, randomSpawnLoc, range) as Gold;
			gold.SetValue(value);
			val -= gold.value;
		}
		// There is no yield inside the loop, so all coins are spawned during the StartCoroutine
		// call.
		yield break;
	}
}
