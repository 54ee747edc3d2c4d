/*
 * Runs the child enemy factories only while PvP is on, starting or stopping them all when the mode
 * changes and restarting any factory whose enemies are all cleared.
 */
using UnityEngine;

public class PvpEnemySpawner : MonoBehaviour
{
	private bool 			isSpawning;
	private EnemyFactory[] 	enemyFactories;

	void Awake ()
	{
		enemyFactories = GetComponentsInChildren<EnemyFactory> ();
	}

	void Start ()
	{
		if (enemyFactories == null || enemyFactories.Length == 0)
		{
			// With no factories the component is disabled so Update never runs, though the health
			// modifiers below are still set.
			enabled = false;
		}

		// Global health nerf.
		Enemy.GlobalHealthAddMod.modValue = 0;
		Enemy.GlobalHealthMultiMod.modValue = -0.5f;
    }

	void Update ()
	{
		if (GameController.pvpOn)
        {
            // isSpawning holds the last seen mode, so Reset runs once per switch rather than every
            // frame.
            if (!isSpawning)
            {
                isSpawning = true;
                Reset(true);
            }
            else
            {
                foreach (EnemyFactory enemyFactory in enemyFactories)
                {
                    if (enemyFactory != null && enemyFactory.AllEnemiesCleared())
                    {
                        enemyFactory.ResetFactory();
                        enemyFactory.spawning = true;
                    }
                }
            }
        }
        else
        {
            if (isSpawning)
            {
                isSpawning = false;
                Reset(false);
            }
        }
	}

	void Reset (bool givenStatus)
	{
		foreach (EnemyFactory enemyFactory in enemyFactories)
		{
			if (enemyFactory != null)
			{
				enemyFactory.ResetFactory();
				enemyFactory.spawning = givenStatus;
			}
		}
	}

}
