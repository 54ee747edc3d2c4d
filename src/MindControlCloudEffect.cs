/*
 * Loads the mind control cloud prefab from the bundle on first access and caches it.
 */
using UnityEngine;

public class MindControlCloudEffect : BaseEffect
{
    private static GameObject prefab;

    public static GameObject Prefab
    {
        get
        {
            return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Effects/MindControlCloudEffect.prefab"));
        }
    }
}
