using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>Two players on one machine: the shared camera, the ghost's revive, the duel after a boss.</summary>
	public class CoopTests
	{
		[Fact]
		public void J34_CoopCameraAndGhostReviveWithSouls()
		{
			WorldHost.Begin("Earth");
			GameController.coopOn = true;
			global::Player p1 = PlayerHost.Spawn(0);
			global::Player p2 = WorldHost.SpawnSecondPlayer();
			Assert.Equal(2, GameController.activePlayers.Length);
			Assert.Same(GameController.playerStatusBars[1], p2.statusBar);

			// The camera follows the middle of the two.
			p1.transform.position = new Vector3(-4f, 0f, 0f);
			p2.transform.position = new Vector3(4f, 2f, 0f);
			EngineLoop.RunFor(2f);
			Assert.True(Vector2.Distance(new Vector2(0f, 1f), Camera.main.transform.position) < 0.1f);

			// Player 2 falls: its ghost rises.
			WorldHost.Wound(p2, 10000);
			EngineLoop.Step(3);
			Assert.Equal("Dead", p2.fsm.currentStateName);
			Ghost ghost = Ghost.currentGhost;
			Assert.Same(p2, ghost.parentPlayer);
			Assert.Contains(ghost.gameObject, GameController.ghosts);

			// Enemies slain meanwhile leave souls; the ghost gathers them, and with three player 2
			// comes back where the ghost floats.
			WorldHost.EnemyPrefab("Knight", typeof(Knight), 1f);
			Vector2 spot = Vector2.zero;
			for (int i = 0; i < 10 && p2.IsDead; i++)
			{
				Knight knight = (Knight)Enemy.Spawn(Enemy.EName.Knight, new Vector3(-4f, 3f, 0f));
				EngineLoop.RunUntil(() => knight.gameObject.activeSelf, 300);
				EngineLoop.Step(2);
				WorldHost.Wound(knight, p1, 10);
				EngineLoop.Step(60);
				foreach (SoulPowerup soul in Object.FindObjectsOfType<SoulPowerup>())
				{
					if (ghost == null)
					{
						break;
					}
					ghost.transform.position = soul.transform.position;
					spot = soul.transform.position;
					EngineLoop.Step(3);
					Assert.False(soul.gameObject.activeSelf);
				}
			}
			Assert.Equal("Idle", p2.fsm.currentStateName);
			Assert.Equal(PlayerHost.PlayerMaxHealth * 0.25f, p2.health.healthStat.CurrentValue);
			Assert.True(Vector2.Distance(spot, p2.transform.position) < 0.5f);
			Assert.True(ghost == null);
			Assert.Empty(GameController.ghosts);
		}

		[Fact]
		public void TeleportToPartnerExcludingItsSpotNeverLandsThere()
		{
			WorldHost.Begin("Earth");
			GameController.coopOn = true;
			global::Player p1 = PlayerHost.Spawn(0);
			global::Player p2 = WorldHost.SpawnSecondPlayer();
			p1.transform.position = new Vector3(2f, 1f, 0f);
			for (int i = 0; i < 40; i++)
			{
				p2.transform.position = new Vector3(-4f, 0f, 0f);
				Assert.True(p2.TeleportToPartner(0, false, true));
				Assert.NotEqual(new Vector2(2f, 1f), (Vector2)p2.transform.position);
			}
		}

		[Fact]
		public void PostBossDuelOfCoopPlayersThenTheExit()
		{
			WorldHost.Begin("IceBossLevel");
			GameController.coopOn = true;
			global::Player p1 = PlayerHost.Spawn(0);
			global::Player p2 = WorldHost.SpawnSecondPlayer();
			p1.transform.position = new Vector3(-1f, -8f, 0f);
			p2.transform.position = new Vector3(1f, -8f, 0f);
			RunData.Reset();
			RunData.InitRun();
			WorldHost.IceBossPrefab(1f);
			WorldHost.BossRoom("IceBoss");
			EngineLoop.Step(1);

			// Player 1 walks in: player 2 is brought along, the boss comes and is beaten at once.
			p1.transform.position = new Vector3(0.5f, 0f, 0f);
			Assert.True(EngineLoop.RunUntil(() => GameController.bosses.Count == 1, 300));
			IceBoss boss = GameController.bosses[0].GetComponent<IceBoss>();
			Assert.True(Vector2.Distance(p1.transform.position, p2.transform.position) < 3f);
			Assert.True(WorldHost.SkipDialog(() => !boss.health.invulnerable));
			float p2Health = p2.health.healthStat.CurrentValue;
			WorldHost.Wound(boss, p1, 10);
			Assert.True(WorldHost.SkipDialog(() => boss == null));

			// Both alive: a duel, where spells hit players too.
			string skill = p1.assignedSkills[0].skillID;
			Assert.True(EngineLoop.RunUntil(() => StatManager.data["Skills"][p1.skillCategory][skill].GetValue<List<string>>("targetNames", 0).Contains("AllyHurtBox"), 1200));
			Assert.True(GameController.pvpOn);

			// Player 2 wins it; the loser gets up, both keep their health from before, and the exit opens.
			WorldHost.Wound(p1, 10000);
			Assert.True(EngineLoop.RunUntil(() => GameObject.Find("ExitPortal(Clone)") != null, 600));
			Assert.False(GameController.pvpOn);
			Assert.Equal(1, RunData.GetWinnerData().playerID);
			Assert.Equal("Idle", p1.fsm.currentStateName);
			Assert.Equal(p2Health, p2.health.healthStat.CurrentValue);
			Assert.DoesNotContain("AllyHurtBox", StatManager.data["Skills"][p1.skillCategory][skill].GetValue<List<string>>("targetNames", 0));
		}
	}
}
