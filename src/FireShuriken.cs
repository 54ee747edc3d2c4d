/*
 * Shuriken variant loaded from its own prefab that adds a small fire explosion where it ends,
 * after the base reset has run.
 */
using UnityEngine;

public class FireShuriken : Shuriken
{
    private static GameObject prefab;

    public static GameObject Prefab
    {
        get
        {
            return prefab ??= ChaosBundle.Get("Assets/Prefabs/Projectiles/FireShuriken.prefab");
        }
    }

    public override void ResetProjectile()
    {
        base.ResetProjectile();
        FireExplosion.SpawnExplosion(transform.position, 0.5f, 0.5f, 0, 0);
    }
}
