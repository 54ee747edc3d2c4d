/*
 * Preloads itemCount instances of a prefab under one pool object and hands out their T components
 * in a fixed rotation, whether or not an item is still in use.
 */
using UnityEngine;

public class GenericPool<T> where T : class
{
	
	public int itemCount;

	public int itemIndex;
	T[] items;

	GameObject prefab;
	string prefabPath;

	public string name;
    public GameObject poolObj;

	public GenericPool(string prefabPath, int itemCount = 10, string poolName = "", bool dontDestroyOnLoad = true)
	{
        this.prefabPath = prefabPath;
		prefab = ChaosBundle.Get(prefabPath);
		
		itemIndex = 0;
		this.itemCount = itemCount;
		items = new T[ itemCount ];

        poolObj = new GameObject();
        
        if (dontDestroyOnLoad)
            GameObject.DontDestroyOnLoad(poolObj);

        if ( poolName == string.Empty )
            poolObj.name = prefabPath.Substring(prefabPath.LastIndexOf("/") + 1) + "Pool";
        else
            poolObj.name = poolName;

        name = poolObj.name;

        for (int i = 0; i < itemCount; i++)
        {
            var tempGameObj = (GameObject)GameObject.Instantiate(prefab);
            tempGameObj.transform.SetParent(poolObj.transform);
            items[i] = tempGameObj.GetComponentInChildren<T>();
        }
    }


    public T GetItem()
    {
        // Increments before reading, so with itemCount 3, successive calls return items 1, 2, 0,
        // 1.
        itemIndex++;

        if (itemIndex == itemCount)
            itemIndex = 0;

        return items[itemIndex];
    }
}
