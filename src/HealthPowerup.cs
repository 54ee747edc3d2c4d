/*
 * World pickup that heals a touching player by 10% of max health, but only when that player is
 * damaged or allowed to overheal. FixedUpdate turns auto-pickup on or off for the closest player
 * using the same test. While active, a compass indicator follows the pickup, and Reset removes it.
 * EffectPrefab is loaded once and shared by the other healing items.
 */
using UnityEngine;

public class HealthPowerup : PickupItem
{
    public static GameObject EffectPrefab
    {
        get
        {
            // Loaded from the bundle on first access and cached in the static field afterwards.
            if (effectPrefab == null)
            {
                effectPrefab = ChaosBundle.Get("Assets/Prefabs/Effects/HealEffect.prefab");
            }

            return effectPrefab;
        }
    }
    private static GameObject effectPrefab;

    Player player;
    FollowTransform compassFollowTrans;

    // healing values
    public float healPercentage = 0.1f;
    
    public override void Awake()
    {
        base.Awake();
        Reset();
    }

    public override void FixedUpdate()
    {
        targetPlayerInfo = Entity.GetClosestTarget(GameController.players, transform.position, autoPickupRange);

        // if target is a player, only autopickup if player is not full health
        if (targetPlayerInfo != null && targetPlayerInfo.entity is Player)
        {
            // Auto-pickup stays on only if overheal is allowed or current health differs from max
            // health, so full-health players do not pull it in.
            autoPickup = (targetPlayerInfo.entity.health.allowOverheal.CurrentValue ||
                          targetPlayerInfo.entity.health.healthStat.CurrentValue != targetPlayerInfo.entity.health.healthStat.ModifiedValue);
        }

        base.FixedUpdate();
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        // check if touch a player
        if (other.gameObject.name == "AllyHurtBox" && other.transform.parent != null && other.transform.parent.GetComponent<Player>() != null)
        {
            player = other.transform.parent.GetComponent<Player>();

            // check if player is damaged
            if (player.health.HealthPercentage < 1 || player.health.allowOverheal.CurrentValue)
            {
                // Rounds up: a max health of 95 gives CeilToInt(9.5) = 10.
                player.health.RestoreHealth(Mathf.CeilToInt(player.health.healthStat.ModifiedValue * healPercentage));
                SoundManager.PlayAudio("Powerup");

                // heal effect
                Instantiate(EffectPrefab, player.transform.position, Quaternion.identity, player.transform);
        
                // Disabling right after the heal keeps a second player from using the same pickup.
                Disable();
            }
        }
    }

	public override void Activate(bool disableActivationSFX = false)
    {
        base.Activate();

        CreateMinimapIndicator();

        SoundManager.PlayAudioWithDistance("HealSpawn", (Vector2)transform.position, null, 24f);
        PoolManager.GetPoolItem<ParticleEffect>("SparkleAura").Emit(4, transform.position, SparkleOverride);
    }

    public override void Reset()
    {
        base.Reset();
    
        DestroyMinimapIndicator();
    }

    private void CreateMinimapIndicator()
    {
        if (compassFollowTrans != null)
        {
            return;
        }

        // The indicator follows the pickup, offset along z by the camera's z position.
        compassFollowTrans = CompassIndicatorTrigger.Spawn(Compass.CompassIndicatorType.HealthPowerup, transform.position).gameObject.AddComponent<FollowTransform>();
        compassFollowTrans.followTransform = transform;
        compassFollowTrans.followOffset = Vector3.forward * CompassIndicatorTrigger.cameraZPos;
    }

    private void DestroyMinimapIndicator()
    {
        if (compassFollowTrans != null && compassFollowTrans.gameObject != null)
        {
            Destroy(compassFollowTrans.gameObject);
        }

        // Cleared even when the indicator object is already gone, so the next Activate spawns a
        // fresh one.
        compassFollowTrans = null;
    }
}
