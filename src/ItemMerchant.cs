/*
 * Lays out a merchant's shop. On Start it finds the child Merchant Npc and spawns one store item
 * per fixed slot, linking each to the merchant. Every slot but the last gets the item prefab, and
 * the last gets the heal prefab. The slot offsets and prefabs are created on first access. The
 * prefab dictionary is static, so it is loaded once and shared by all merchants.
 */
using UnityEngine;
using System.Collections.Generic;

public class ItemMerchant : MonoBehaviour
{
    private Npc merchantNpc;
    public static string itemPrefabPath = "Assets/Prefabs/Items/";
    public static string itemPrefabName = "ItemStoreItem.prefab";
    public static string healPrefabName = "HealStoreItem.prefab";
    private Vector2[] spawnPositions;
    private static Dictionary<string, GameObject> prefabDict;

    public Vector2[] SpawnPositions
    {
        // Five offsets from the merchant's position, all at y -0.25.
        get { return spawnPositions ?? (spawnPositions = new Vector2[] { new Vector2(-3.25f, -0.25f), new Vector2(-1.7f, -0.25f), new Vector2(-0.15f, -0.25f), new Vector2(1.4f, -0.25f), new Vector2(3.25f, -0.25f)}); }
    }

    public static Dictionary<string, GameObject> PrefabDict
    {
        get { return prefabDict ?? (prefabDict = new Dictionary<string, GameObject> { { itemPrefabName, ChaosBundle.Get(itemPrefabPath + itemPrefabName) }, { healPrefabName, ChaosBundle.Get(itemPrefabPath + healPrefabName) } }); }
    }

    void Start()
    {
        merchantNpc = transform.Find("Merchant").GetComponent<Npc>();
        // With five slots arrayMinusOne is 4: indices 0–3 get the item prefab and index 4 the heal
        // prefab.
        int arrayMinusOne = SpawnPositions.Length - 1;
        for (int i = 0; i < arrayMinusOne; i++)
        {
            SpawnStoreItem(SpawnPositions[i], itemPrefabName, i);
        }
        SpawnStoreItem(SpawnPositions[arrayMinusOne], healPrefabName, arrayMinusOne);
    }

    private void SpawnStoreItem(Vector2 storeItemPos, string storeItemKey, int itemIndex)
    {
        // The offset is added to the world position rather than transformed, so the merchant's
        // rotation and scale do not change the layout.
        StoreItem storeItem = Globals.ChaosInst<StoreItem>(PrefabDict[storeItemKey], transform, (Vector2) (transform.position) + storeItemPos);
        storeItem.parentNpc = merchantNpc;
    }
}
