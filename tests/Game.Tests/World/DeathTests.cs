using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	/// <summary>The player's death: getting up with a relic, the death summary and its choices.</summary>
	public class DeathTests
	{
		[Fact]
		public void J33_DeathResurrectRelicThenSummaryConfirmToPlayerRoom()
		{
			global::Player player = Begin();
			Assert.True(player.inventory.AddItem(ResurrectRing.staticID));
			EngineLoop.Step(1);

			// Killed with the relic: after a moment it offers to get up; Confirm does, at a quarter
			// of its health, and the relic is spent. The death is not counted.
			WorldHost.Wound(player, 10000);
			EngineLoop.Step(2);
			Assert.Equal("Dead", player.fsm.currentStateName);
			Assert.True(EngineLoop.RunUntil(() => player.overheadPrompt.gameObject.activeSelf, 600));
			Press(KeyCode.Space);
			Assert.True(EngineLoop.RunUntil(() => player.fsm.currentStateName == "Idle", 300));
			Assert.Equal(PlayerHost.PlayerMaxHealth * 0.25f, player.health.healthStat.CurrentValue);
			Assert.False(player.inventory.ContainsItem(ResurrectRing.staticID));
			Assert.Equal(0, GameDataManager.gameData.GetIntStat(GameData.Stat.Death));

			// Killed again: the death is counted and saved, and the summary shows the run.
			WorldHost.Wound(player, 10000);
			ShowSummary();
			Assert.Equal(1, GameDataManager.gameData.GetIntStat(GameData.Stat.Death));
			Assert.Equal("1-0", SummaryValue("Stage"));
			Assert.Equal("0", SummaryValue("Enemy"));
			Assert.Empty(player.inventory.GetItemIDList());

			// Confirm: back to the player room, a new run.
			Press(KeyCode.Space);
			Assert.True(EngineLoop.RunUntil(() => Application.loadedLevelName == "PlayerRoom", 30));
			Assert.True(player == null);
			GameDataManager.Load();
			Assert.Equal(1, GameDataManager.gameData.GetIntStat(GameData.Stat.Death));
		}

		[Fact]
		public void DeathSummaryCancelGoesToTheTitleScreen()
		{
			global::Player player = Begin();
			WorldHost.Wound(player, 10000);
			ShowSummary();
			Press(KeyCode.Escape);
			Assert.True(EngineLoop.RunUntil(() => Application.loadedLevelName == "TitleScreen", 30));
		}

		private static global::Player Begin()
		{
			WorldHost.Begin("Earth");
			global::Player player = PlayerHost.Spawn();
			WorldHost.Controller();
			return player;
		}

		/// <summary>Steps until the death summary has revealed its rows and waits for a choice.</summary>
		private static void ShowSummary()
		{
			Transform cancel = GameUI.deathSummary.transform.Find("ButtonPrompts/Cancel");
			Assert.True(EngineLoop.RunUntil(() => cancel.gameObject.activeSelf, 600));
			// The prompt's own moment, then it takes a choice.
			EngineLoop.RunFor(0.2f);
		}

		private static string SummaryValue(string row)
		{
			return GameUI.deathSummary.transform.Find("RunStats/" + row + "/Value").GetComponent<Text>().text;
		}

		private static void Press(KeyCode key)
		{
			Input.SetKey(key, true);
			EngineLoop.Step(2);
			Input.SetKey(key, false);
		}
	}
}
