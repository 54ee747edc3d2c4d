using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>Enemies: spawning, their AI toward a player, and their death.</summary>
	public class EnemyTests
	{
		[Fact]
		public void J30_EnemyChasesAttacksAndDiesIntoLootAndKillStats()
		{
			WorldHost.Begin();
			global::Player player = PlayerHost.Spawn();
			player.transform.position = Vector3.zero;
			GameObject prefab = WorldHost.EnemyPrefab("Knight", typeof(Knight), 20f);
			// The sword's reach, at the knight's attack radius.
			prefab.transform.Find("EnemyAttack").GetComponent<CircleCollider2D>().radius = 2f;

			// Spawned behind its card, which wakes it after the flip.
			Knight knight = (Knight)Enemy.Spawn(Enemy.EName.Knight, new Vector3(5f, 0f, 0f));
			Assert.False(knight.gameObject.activeSelf);
			Assert.True(EngineLoop.RunUntil(() => knight.gameObject.activeSelf, 300));
			EngineLoop.Step(1);
			Assert.Contains(knight.gameObject, GameController.enemies);

			// Sees the player, runs to its attack radius and swings.
			Assert.True(EngineLoop.RunUntil(() => knight.fsm.currentStateName == "Chase", 120));
			Assert.True(EngineLoop.RunUntil(() => knight.fsm.currentStateName == "Attack", 240));
			Assert.Equal(2f, Vector2.Distance(knight.transform.position, player.transform.position), 1);
			Assert.Equal("NeutralKnightAttack", knight.attack.atkInfo.skillID);
			float health = player.health.healthStat.CurrentValue;
			// The swing's frames of the attack clip.
			knight.attack.collider.enabled = true;
			EngineLoop.Step(3);
			knight.attack.collider.enabled = false;
			Assert.True(player.health.healthStat.CurrentValue < health);

			// The player's basic attack until it dies (the loot's rolls seeded).
			Random.InitState(30);
			for (int i = 0; i < 20 && !knight.fsm.currentStateName.Contains("Dead"); i++)
			{
				WorldHost.Strike(player, knight);
			}
			Assert.Equal("Dead", knight.fsm.currentStateName);
			Assert.DoesNotContain(knight.gameObject, GameController.enemies);
			Assert.Equal(1, Level.enemiesDefeatedCount);
			Assert.Equal(1, GameDataManager.gameData.gameStats.GetEnemyDefeatedCount("Knight"));
			Assert.Equal(1, player.stats.GetStatValue(PlayerEndStats.Stat.Enemies));
			EngineLoop.Step(60);
			Assert.Contains(GameController.itemSpawner.itemPoolDict[ItemSpawner.PoolType.Gold].itemArray, coin => coin.gameObject.activeSelf);
			// Its death clip over, it is gone.
			Assert.True(knight == null);
		}
	}
}
