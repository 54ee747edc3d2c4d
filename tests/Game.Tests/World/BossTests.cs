using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>Boss rooms: the intro, the fight's rules, the defeat and the way out.</summary>
	public class BossTests
	{
		[Fact]
		public void J31_BossRoomIntroFightForcedUltimateDefeatChestAndExit()
		{
			WorldHost.Begin("IceBossLevel");
			global::Player player = PlayerHost.Spawn();
			player.transform.position = new Vector3(0f, -8f, 0f);
			WorldHost.IceBossPrefab(20f);
			BossRoomEventHandler room = WorldHost.BossRoom("IceBoss");
			GameObject wall = room.transform.Find("TriggerWall").gameObject;
			EngineLoop.Step(1);
			Assert.False(wall.activeSelf);

			// The player walks in: the room seals and the boss appears, untouchable while it speaks.
			player.transform.position = Vector3.zero;
			Assert.True(EngineLoop.RunUntil(() => GameController.bosses.Count == 1, 300));
			IceBoss boss = GameController.bosses[0].GetComponent<IceBoss>();
			Assert.True(wall.activeSelf);
			Assert.True(boss.health.invulnerable);
			Assert.Equal("Intro", boss.fsm.currentStateName);
			Assert.True(WorldHost.SkipDialog(() => !boss.health.invulnerable));

			// A hit takes it below 60%: its next pattern is the ultimate's, which it casts in the
			// pattern's last slot (the ice sword's otherwise).
			player.transform.position = new Vector3(0f, 0.5f, 0f);
			WorldHost.Strike(player, boss);
			Assert.Equal(0.5f, boss.health.HealthPercentage);
			// Its named bar at the top of the screen shows it.
			EngineLoop.Step(1);
			Assert.True(boss.healthBar.gameObject.activeSelf);
			Assert.Equal(TextManager.GetUIText("enemyName-bossIce"), boss.healthBar.transform.Find("EnemyName").GetComponent<UnityEngine.UI.Text>().text);
			Assert.Equal(0.5f, boss.healthBar.transform.Find("HealthBarFill").GetComponent<UnityEngine.UI.Image>().fillAmount);
			Assert.True(EngineLoop.RunUntil(() => boss.fsm.currentStateName == "IceBossWaterBarrage", 600));
			Assert.Equal(0, boss.attackPatternIndex);
			Assert.Equal(2, boss.attackIndex);

			// Beaten: the defeat is counted, then after its words a boss chest and the exit appear.
			WorldHost.Strike(player, boss);
			Assert.Equal("Dead", boss.fsm.currentStateName);
			Assert.Equal(1, GameDataManager.gameData.gameStats.GetEnemyDefeatedCount("IceBoss"));
			Assert.True(WorldHost.SkipDialog(() => GameObject.Find("ExitPortal(Clone)") != null));
			Assert.True(boss == null);
			Assert.Equal(room.transform.Find("ExitPosition").position, GameObject.Find("ExitPortal(Clone)").transform.position);
			Assert.Equal("TreasureChestBoss", Object.FindObjectOfType<TreasureChest>().lootTableName);
		}
	}
}
