using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Pools of prefab copies made once and handed out again and again, so effects and prompts are
/// not instantiated during play. A pool is named after its prefab's file ("Assets/Prefabs/
/// Effects/Earth/FloorRift.prefab" is "FloorRift"); the last pool made for a component type is
/// also that type's pool for GetPoolItem without a name.
///
/// Items are handed out in turn: an inactive one (a hidden prompt) is taken first; when every
/// item is active the next in turn is reused. The pooled effects stay active and restart on each
/// call, and callers rely on the turn order (EnemyHPBars visits each of its bars with one call
/// each). The copies live under one object kept across scene loads; a copy destroyed meanwhile is
/// made anew when its turn comes.
/// </summary>
public static class PoolManager
{
	private class Pool
	{
		public GameObject prefab;
		public List<GameObject> items = new List<GameObject>();
		public int nextIndex;
	}

	private static Dictionary<string, Pool> namedPools = new Dictionary<string, Pool>();
	private static Dictionary<Type, Pool> typePools = new Dictionary<Type, Pool>();
	private static Transform poolRoot;

	/// <summary>
	/// Makes count copies of the prefab at the path. A pool of that name that exists already is
	/// grown to count.
	/// </summary>
	public static void CreatePool<T>(string prefabPath, int count) where T : Component
	{
		string poolName = System.IO.Path.GetFileNameWithoutExtension(prefabPath);

		Pool pool;
		if (!namedPools.TryGetValue(poolName, out pool))
		{
			pool = new Pool();
			pool.prefab = ChaosBundle.Get(prefabPath);
			namedPools[poolName] = pool;
		}

		typePools[typeof(T)] = pool;

		if (pool.prefab == null)
		{
			Debug.LogWarning("PoolManager: no prefab at " + prefabPath);
			return;
		}

		// A prefab the bundle doesn't hold comes as a blank placeholder: it is given the component
		// its pool hands out.
		if (pool.prefab.GetComponent<T>() == null)
		{
			pool.prefab.AddComponent<T>();
		}

		while (pool.items.Count < count)
		{
			pool.items.Add(CreateItem(pool));
		}
	}

	/// <summary>
	/// The next item of the named pool, or of T's pool when no name is given; null when there is
	/// no such pool.
	/// </summary>
	public static T GetPoolItem<T>(string poolName = null) where T : Component
	{
		Pool pool;
		bool found = poolName == null ? typePools.TryGetValue(typeof(T), out pool) : namedPools.TryGetValue(poolName, out pool);

		if (!found || pool.items.Count == 0)
		{
			Debug.LogWarning("PoolManager: no pool " + (poolName ?? typeof(T).Name));
			return null;
		}

		int index = pool.nextIndex;
		for (int i = 0; i < pool.items.Count; i++)
		{
			int candidate = (pool.nextIndex + i) % pool.items.Count;
			GameObject item = pool.items[candidate];

			if (item == null || !item.activeSelf)
			{
				index = candidate;
				break;
			}
		}

		if (pool.items[index] == null)
		{
			pool.items[index] = CreateItem(pool);
		}

		pool.nextIndex = (index + 1) % pool.items.Count;

		return pool.items[index].GetComponent<T>();
	}

	private static GameObject CreateItem(Pool pool)
	{
		if (poolRoot == null)
		{
			GameObject root = new GameObject("PoolManager");
			Object.DontDestroyOnLoad(root);
			poolRoot = root.transform;
		}

		return Object.Instantiate(pool.prefab, poolRoot);
	}
}
