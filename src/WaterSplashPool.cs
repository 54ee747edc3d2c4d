/*
 * Keeps one persistent pool of 20 WaterSplash objects and hands them out in rotation. Awake
 * destroys any duplicate pool object; otherwise it registers the instance, fills the static array
 * and survives scene loads. The static Splash method takes the next splash and fires it, so Awake
 * must have run first.
 */
using UnityEngine;

public class WaterSplashPool : MonoBehaviour
{
    public static int waterSplashIndex;
    public static int waterSplashCount;
    static WaterSplash[] waterSplashes;
    static GameObject waterSplashPrefab;

    static WaterSplashPool instance;
    public static WaterSplashPool Instance
    {
        get
        {
            return instance;
        }
    }

    void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }

        instance = this;
        Initialize();
        DontDestroyOnLoad(gameObject);
    }

    public static void Splash(Vector3 location, float scale = 1f, int particleCount = 4, Vector3 moveVector = default(Vector3))
    {
        // Nudges the splash 0.2 units along the direction of movement.
        if (moveVector != Vector3.zero)
            location += (moveVector.normalized * .2f);

        GetWaterSplash().Splash(location, scale, particleCount);
    }

    public static WaterSplash GetWaterSplash()
    {
        // The index advances before use, so the first call returns slot 1 and slot 0 comes up
        // after the wrap. Each splash is reused after 20 calls, even if it is still playing.
        waterSplashIndex++;
        if (waterSplashIndex == waterSplashCount)
            waterSplashIndex = 0;

        return waterSplashes[waterSplashIndex];
    }

    void Initialize()
    {
        waterSplashPrefab = ChaosBundle.Get("Assets/Prefabs/Effects/WaterSplash.prefab");

        waterSplashIndex = 0;
        waterSplashCount = 20;

        waterSplashes = new WaterSplash[waterSplashCount];

        GameObject newWaterSplash;
        for (int i = 0; i < waterSplashCount; i++)
        {
            newWaterSplash = Instantiate(waterSplashPrefab) as GameObject;
            newWaterSplash.transform.SetParent(transform);
            waterSplashes[i] = newWaterSplash.GetComponent<WaterSplash>();
        }
    }
}
