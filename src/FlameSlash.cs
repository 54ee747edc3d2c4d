/*
 * Fire slash projectile whose particle trail is thrown free when it ends. On reset the particle
 * systems stop, and their parent transform is detached and pushed along the slash direction by a
 * new Rigidbody2D. That transform is destroyed after 0.75 seconds.
 */
using UnityEngine;

public class FlameSlash : Projectile
{
    private static GameObject prefab;

    public Transform partSysTrans;

    public ParticleSystem[] firePartSystems;

    private bool partSysReset;

    public static GameObject Prefab
    {
        get
        {
            return prefab ??= ChaosBundle.Get("Assets/Prefabs/Projectiles/FlameSlash.prefab");
        }
    }

    public override void Start()
    {
        base.Start();
        SoundManager.PlayAudioWithDistance("VacuumExplosion", transform.position, overridePitch: Random.Range(0.85f, 0.95f));
    }

    public override void ResetProjectile()
    {
        // Guarded so that repeated resets detach and push the trail only once, though
        // base.ResetProjectile still runs on every call. The push force is moveVector times
        // moveSpeed times 35.
        if (!partSysReset)
        {
            partSysReset = true;

            for (int i = 0; i < firePartSystems.Length; i++)
            {
                if (firePartSystems[i] != null)
                {
                    firePartSystems[i].Stop();
                }
            }

            partSysTrans.SetParent(null);
            partSysTrans.gameObject.AddComponent<Rigidbody2D>().AddForce(moveVector * moveSpeed * 35f);
            Destroy(partSysTrans.gameObject, 0.75f);
            SoundManager.PlayAudioWithDistance("FireBlastODEnd", transform.position);
        }
        base.ResetProjectile();
    }
}
