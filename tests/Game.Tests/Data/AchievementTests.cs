using System.Reflection;
using Galaxy.Api;
using Xunit;

namespace Game.Tests
{
	public class AchievementTests
	{
		[Fact]
		public void J40_SignInLoadsStatsThenUnlocksAchievementsOnce()
		{
			DataHost.Begin();
			FreshSession();
			GameDataManager.gameData = new GameData();
			GameController.activePlayers = new global::Player[0];

			Assert.True(GOGManager.Init());
			// GameController.Update pumps the SDK once a frame: the sign-in answers, then the stats.
			GalaxyInstance.ProcessData();
			Assert.True(GOGManager.signedIn);
			GalaxyInstance.ProcessData();
			Assert.True(GOGManager.statsLoaded);

			// A boss's death: its dead state counts the kill, then IceBoss asks for the achievement.
			AchievementManager.UnlockAchievement(Achievement.DefeatIceBoss);
			Assert.False(Unlocked("iceboss"));
			GameDataManager.gameData.gameStats.EnemyDefeated("IceBoss");
			AchievementManager.UnlockAchievement(Achievement.DefeatIceBoss);
			Assert.True(Unlocked("iceboss"));
			AchievementManager.UnlockAchievement(Achievement.HitSpellCombo, true);
			Assert.True(Unlocked("boss_50_combo"));
			Assert.False(Unlocked("fireboss"));

			// Reported once a session: a second report of the same one is not sent.
			GalaxyInstance.Stats().ClearAchievement("iceboss");
			AchievementManager.UnlockAchievement(Achievement.DefeatIceBoss);
			Assert.False(Unlocked("iceboss"));
		}

		private static bool Unlocked(string id)
		{
			bool unlocked = false;
			uint time = 0;
			GalaxyInstance.Stats().GetAchievement(id, ref unlocked, ref time);
			return unlocked;
		}

		/// <summary>
		/// A program start as far as the SDK and the achievement table go: the SDK shut down (as
		/// GameController.OnApplicationQuit does) with nothing unlocked, and the managers not yet
		/// started (their flags are statics that outlive a test).
		/// </summary>
		private static void FreshSession()
		{
			GalaxyInstance.Shutdown();
			GalaxyInstance.Stats().ResetStatsAndAchievements();
			GOGManager.initialized = GOGManager.signedIn = GOGManager.statsLoaded = false;
			typeof(AchievementManager).GetField("initialized", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
		}
	}
}
