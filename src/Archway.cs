/*
 * Rolls once at start whether to place a barricaded door over this archway. The barricade prefab
 * is loaded from the asset bundle on first use and then kept in a static field that every archway
 * shares.
 */
using UnityEngine;

public class Archway : MonoBehaviour
{
    public float barricadeChance;
    public static GameObject _barricadePrefab;
    public static GameObject BarricadePrefab
    {
        get
        {
            if (_barricadePrefab == null)
            {
                _barricadePrefab = ChaosBundle.Get("Assets/Prefabs/Environment/CastleBase/BarricadedDoor.prefab");
            }
            return _barricadePrefab;
        }
        set { }
    }

    void Start()
    {
        // A chance of 0 skips the roll. Otherwise a roll of at most the chance spawns, so 0.3
        // spawns about three times in ten and 1 always spawns. The door is placed 0.375 units
        // above the archway.
        if (barricadeChance != 0 && UnityEngine.Random.value <= barricadeChance)
        {
            GameObject go = Instantiate(BarricadePrefab, transform.position + new Vector3(0, 0.375f, 0), Quaternion.identity);
        }
    }
}
