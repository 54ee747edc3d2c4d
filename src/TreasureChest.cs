/*
 * Runs a treasure chest whose look and animations depend on a type derived from its loot table
 * name. On Start, an unopened standard chest may be swapped for an elemental chest instead.
 * Opening goes through Break, which drops loot and confetti without calling base.Break, and Update
 * then holds the opened animation.
 */
using UnityEngine;
using Chaos;

public class TreasureChest : Destructible
{
    private static GameObject prefab;
    protected Vector2 spawnLocation;
    public static GameObject confettiExplosionPrefab;
    public static GameObject Prefab => prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Environment/Destructibles/TreasureChest.prefab"));
    /// <summary>
    /// Gives a 12% chance, per Start, that an eligible chest becomes elemental.
    /// </summary>
    private static float elementalChestSpawnChance = 0.12f;

    public bool opened;
    public TreasureChestType chestType;
    public bool preventElemental;

    public override void Start()
    {
        // An empty name or the generic "Destructible" table falls back to "TreasureChest", which
        // maps to the Standard type.
        if (lootTableName == string.Empty || lootTableName == "Destructible")
            lootTableName = "TreasureChest";

        SetChestType();

        // Only an unopened Standard chest without preventElemental can be replaced. The
        // replacement goes under the same parent at the same position, and returning here skips
        // base.Start and the spawn animation.
        if(!opened && !preventElemental && chestType == TreasureChestType.Standard && UnityEngine.Random.value < elementalChestSpawnChance)
        {
            Destroy(gameObject);
            Globals.ChaosInst<TreasureChestElemental>(TreasureChestElemental.Prefab, transform.parent, transform.position);
            return;
        }

        base.Start();
        if (opened)
        {
            // Animation names are the prefix plus the type name. For example,
            // "TreasureChestIceBoss" maps to Boss, giving "SpawningBoss".
            anim.Play("OpenIdle" + chestType.ToString(), -1, 0f);
            
        }
        else
        {
            anim.Play("Spawning" + chestType.ToString(), -1, 0f);
            SoundManager.PlayAudioWithDistance("StandardChestSpawn", transform.position, null, 24f, -1f, 1f, false);
        }
    }

    /// <summary>
    /// Every boss table maps to Boss. Any name not listed becomes Standard.
    /// </summary>
    public void SetChestType()
    {
        if (lootTableName == "TreasureChestEarthBoss" || lootTableName == "TreasureChestIceBoss" || lootTableName == "TreasureChestFireBoss" ||
            lootTableName == "TreasureChestFinalBoss" || lootTableName == "TreasureChestBoss")
            chestType = TreasureChestType.Boss;
        else if (lootTableName == "TreasureChestMiniBoss")
            chestType = TreasureChestType.MiniBoss;
        else if (lootTableName == "TreasureChestSmall")
            chestType = TreasureChestType.Mini;
        else if (lootTableName == "TreasureChestElemental")
            chestType = TreasureChestType.Elemental;
        else
            chestType = TreasureChestType.Standard;
    }


    /// <summary>
    /// Once opened, the chest skips base.Update entirely. After it is destroyed, the opened
    /// animation is replayed every frame.
    /// </summary>
    public override void Update()
    {
        if (opened)
            return;
        base.Update();
        if (destroyed)
            anim.Play("Opened" + chestType.ToString());
    }

    /// <summary>
    /// The empty override turns off the base trigger handling for chests.
    /// </summary>
    public override void OnTriggerEnter2D(Collider2D col)  { }

    
    /// <summary>
    /// Marks the chest destroyed and plays the open sound even when dropLoot is off. Loot drops at
    /// the chest's position, with 55 confetti particles 1.2 units above it.
    /// </summary>
    public override void Break()
    {
        destroyed = true;
        SoundManager.PlayAudioWithDistance("StandardChestOpen", transform.position, null, 24f, -1f, 1f,  false);

        if (!dropLoot)
            return;

        spawnLocation = transform.position;
        LootManager.DropLoot(lootTableName, spawnLocation);
        spawnLocation.y += 1.2f;
        PoolManager.GetPoolItem<ConfettiEffect>().EmitSingle(particleCount: 55, position: spawnLocation);
    }

    public void PlaySpawnEffect()
    {
        // Sparkles burst half a unit below the sprite's position.
        PoolManager.GetPoolItem<ParticleEffect>("SparkleAura").Emit(particleCount: 10, position: spriteRenderer.transform.position - Vector3.up * 0.5f, overrides: ParticleEffectOverrides.Radius1p5);
    }
}
