using UnityEngine;

/// <summary>
/// The earth archer's arrow. Where it breaks it leaves a short puff of poison gas in the colour of
/// its poisonType.
/// </summary>
public class PoisonArrow : Projectile
{
    private static GameObject prefab;

    public static GameObject Prefab
    {
        get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/PoisonArrow.prefab")); }
    }

    [HideInInspector]
    public PoisonType poisonType = PoisonType.Green;

    public float puffRadius = 0.5f;

    public override void ResetProjectile()
    {
        Vector3 impactPosition = transform.position;
        base.ResetProjectile();

        // Play then Stop gives a single burst that fades out; the circle removes itself.
        PoisonCircle puff = Instantiate(PoisonCircle.Prefab, impactPosition, Quaternion.identity).GetComponent<PoisonCircle>();
        puff.destroyOnDisable = true;
        puff.destroyDelay = 1f;
        puff.Play(impactPosition, puffRadius, poisonType);
        puff.Stop();
    }
}
