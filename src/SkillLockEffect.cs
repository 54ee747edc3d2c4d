/*
 * Loads the effect prefab from ChaosBundle on first access and keeps it in a static field.
 */
using UnityEngine;

public class SkillLockEffect : BaseEffect
{
    private static GameObject prefab;
    public static GameObject Prefab
    {
        get
        {
            return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Effects/SkillLockEffect.prefab"));
        }
    }
}
