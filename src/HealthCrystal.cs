/*
 * Caches its prefab in a static field on first use. Start plays the spawn animation, sparkles and
 * a sound; the first qualifying touch in OnTriggerEnter2D heals the players, marks the crystal
 * used and destroys it.
 */
using UnityEngine;

/// <summary>
/// Crystal dropped before the final boss's chaos form. The first player to touch it shatters it,
/// and every living player is restored to full health for the last fight.
/// </summary>
public class HealthCrystal : MonoBehaviour
{
    private static GameObject prefab;

    public static GameObject Prefab
    {
        // Loads from the bundle only while the cache is null, so a null result is retried on the
        // next read.
        get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Items/HealthCrystal.prefab")); }
    }

    private Animator anim;
    private bool used;

    private void Awake()
    {
        anim = GetComponent<Animator>();
    }

    private void Start()
    {
        if (anim != null)
        {
            anim.Play("Spawn", -1, 0f);
        }
        PoolManager.GetPoolItem<ParticleEffect>("SparkleEffect").Emit(10, transform.position);
        SoundManager.PlayAudioWithDistance("HealSpawn", transform.position);
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        // A collider counts only if it is named AllyHurtBox and its parent has a Player. The used
        // flag stops a second touch from healing again, because Destroy only takes effect at the
        // end of the frame.
        if (used || other.gameObject.name != "AllyHurtBox" || other.transform.parent == null)
        {
            return;
        }
        if (other.transform.parent.GetComponent<Player>() == null)
        {
            return;
        }

        used = true;
        foreach (Player player in GameController.activePlayers)
        {
            if (player == null || player.IsDead)
            {
                continue;
            }
            player.health.RestoreHealth(0, true, false, true);
            Instantiate(HealthPowerup.EffectPrefab, player.transform.position, Quaternion.identity, player.transform);
        }

        SoundManager.PlayAudio("Powerup");
        PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(30, transform.position);
        Destroy(gameObject);
    }
}
