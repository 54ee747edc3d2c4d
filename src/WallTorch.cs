/*
 * Torch variant that only adds a Prefab property, which loads the wall torch prefab from the asset
 * bundle on first use and caches it.
 */
using UnityEngine;

public class WallTorch : Torch
{
    #region Properties
    private static GameObject _prefab;
    public static GameObject Prefab
    {
        get
        {
            if (_prefab == null)
            {
                _prefab = ChaosBundle.Get("Assets/Prefabs/Environment/WallTorch.prefab");
            }
            return _prefab;
        }
    }
    #endregion
}
