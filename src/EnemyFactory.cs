using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Spawns waves of one enemy type while `spawning` is set: after spawnTimer it spawns
/// enemiesPerCycle enemies, and each later cycle waits until the previous one is cleared, up to
/// maxSpawnCycles. Survival rooms, the exit wave and versus mode drive it and read
/// AllEnemiesCleared.
/// </summary>
public class EnemyFactory : MonoBehaviour
{
    private static GameObject prefab;

    public static GameObject Prefab
    {
        get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Enemies/EnemyFactory.prefab")); }
    }

    /// <summary>
    /// An Enemy.EName name, a key of Enemy.enemyPrefabPaths.
    /// </summary>
    public string enemyPrefabKey = string.Empty;
    /// <summary>
    /// Seconds before each cycle spawns.
    /// </summary>
    public float spawnTimer = 1f;
    public int maxSpawnCycles = 1;
    public int enemiesPerCycle = 1;
    /// <summary>
    /// Size of the box, centred on the factory, that enemies spawn in; zero spawns on the factory.
    /// </summary>
    public Vector2 spawnArea = Vector2.zero;
    /// <summary>
    /// Size of a centred box inside spawnArea where no enemy spawns.
    /// </summary>
    public Vector2 invalidSpawnArea = Vector2.zero;
    public bool enemiesDropLoot = true;
    public bool disableCountDeath;
    public bool spawning;

    /// <summary>
    /// Every enemy this factory made, plus whatever they spawned into it (a split blob adds
    /// itself through parentFactoryList).
    /// </summary>
    [HideInInspector]
    public List<Enemy> spawnedEnemies = new List<Enemy>();

    private int spawnCycleCount;
    private int spawnStopwatchID = -1;
    private bool cycleQueued;
    private const int maxPositionTries = 10;

    private void Update()
    {
        if (!spawning || spawnCycleCount >= maxSpawnCycles)
        {
            return;
        }

        if (!cycleQueued)
        {
            // The first cycle is queued at once; later ones only once the last is cleared.
            if (spawnCycleCount > 0 && !CurrentEnemiesCleared())
            {
                return;
            }
            cycleQueued = true;
            spawnStopwatchID = ChaosStopwatch.Begin(spawnTimer);
            return;
        }

        if (ChaosStopwatch.Check(spawnStopwatchID))
        {
            cycleQueued = false;
            SpawnCycle();
        }
    }

    private void SpawnCycle()
    {
        spawnCycleCount++;
        for (int i = 0; i < enemiesPerCycle; i++)
        {
            Enemy newEnemy = Enemy.Spawn(enemyPrefabKey, GetSpawnPosition(), transform.parent, enemiesDropLoot, true, true, true, disableCountDeath);
            newEnemy.parentFactoryList = spawnedEnemies;
            spawnedEnemies.Add(newEnemy);
        }
    }

    private Vector2 GetSpawnPosition()
    {
        Vector2 center = transform.position;
        if (spawnArea == Vector2.zero)
        {
            return center;
        }

        Vector2 halfArea = spawnArea * 0.5f;
        Vector2 halfInvalid = invalidSpawnArea * 0.5f;
        Vector2 offset = Vector2.zero;
        for (int i = 0; i < maxPositionTries; i++)
        {
            offset = new Vector2(Random.Range(-halfArea.x, halfArea.x), Random.Range(-halfArea.y, halfArea.y));
            if (Mathf.Abs(offset.x) >= halfInvalid.x || Mathf.Abs(offset.y) >= halfInvalid.y)
            {
                return center + offset;
            }
        }
        // The invalid box covers the spawn box: fall back to its edge.
        return center + new Vector2(offset.x >= 0f ? halfInvalid.x : -halfInvalid.x, offset.y);
    }

    private bool CurrentEnemiesCleared()
    {
        for (int i = 0; i < spawnedEnemies.Count; i++)
        {
            if (!IsCleared(spawnedEnemies[i]))
            {
                return false;
            }
        }
        return true;
    }

    private static bool IsCleared(Enemy enemy)
    {
        return enemy == null || (enemy.fsm != null && enemy.fsm.currentStateName == "Dead");
    }

    /// <summary>
    /// True once every cycle has spawned and none of the spawned enemies is left alive.
    /// </summary>
    public bool AllEnemiesCleared()
    {
        return spawnCycleCount >= maxSpawnCycles && CurrentEnemiesCleared();
    }

    /// <summary>
    /// Removes any enemy still alive and starts the cycles over; nothing spawns until `spawning` is
    /// set again.
    /// </summary>
    public void ResetFactory()
    {
        for (int i = 0; i < spawnedEnemies.Count; i++)
        {
            Enemy enemy = spawnedEnemies[i];
            if (IsCleared(enemy))
            {
                continue;
            }
            enemy.ReleaseSurroundPoint();
            GameController.enemies.Remove(enemy.gameObject);
            Destroy(enemy.gameObject);
        }
        spawnedEnemies.Clear();
        ChaosStopwatch.Stop(spawnStopwatchID);
        spawnCycleCount = 0;
        cycleQueued = false;
        spawning = false;
    }
}
