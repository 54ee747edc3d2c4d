/*
 * Tests GameDataManager's progress and settings files in a temp folder made for each test. One
 * test saves, clears the in-memory copies and checks that loading restores them, then checks that
 * ResetAllData leaves a first-run save on disk. The other checks that unreadable or incomplete
 * files make the loads return false and fall back to defaults.
 */
using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class SaveTests
	{
		[Fact]
		public void J08_SaveAndLoadProgressAndSettings()
		{
			string dir = PlayerHost.Begin();
			DataHost.PointSaves();
			// The folder is new and empty, so both loads return false before anything has been
			// saved.
			Assert.False(GameDataManager.LoadSettings());
			Assert.False(GameDataManager.Load());
			global::Player player = PlayerHost.Spawn();
			string relicSkill = global::Player.UseFlameSwirl.staticID;
			player.skillsDict[relicSkill].isUnlocked = true;
			global::Player.platWallet.Deposit(150);
			GameDataManager.gameData.tutorialCleared = true;
			GameDataManager.gameData.gameStats.EnemyDefeated("IceBoss");
			GameDataManager.gameSettings.chaosLang = ChaosLang.Korean;
			GameDataManager.gameSettings.bgmVolume = 0.8f;

			// As GameController.LoadLevel does on leaving the PlayerRoom, and OptionsMenu on closing.
			GameDataManager.Save(true, true);
			GameDataManager.SaveSettings();
			// The skill is locked again and both statics are nulled, so the checks below can pass
			// only with values read back from the files.
			player.skillsDict[relicSkill].isUnlocked = false;
			GameDataManager.gameData = null;
			GameDataManager.gameSettings = null;

			Assert.True(GameDataManager.LoadSettings());
			Assert.True(GameDataManager.Load());
			// The check on the player's skillsDict runs after PullSkillData has applied the loaded
			// skill data.
			GameDataManager.gameData.PullSkillData();
			GameData data = GameDataManager.gameData;
			Assert.True(File.Exists(Path.Combine(dir, "GameData.gd")));
			Assert.Equal(ChaosLang.Korean, GameDataManager.gameSettings.chaosLang);
			Assert.Equal(0.8f, GameDataManager.gameSettings.bgmVolume);
			Assert.True(data.tutorialCleared);
			Assert.Equal(150, data.GetPlatinumBalance());
			Assert.Equal(1, data.gameStats.GetEnemyDefeatedCount("IceBoss"));
			Assert.True(player.skillsDict[relicSkill].isUnlocked);
			Assert.Equal(player.GetBasicSkill().skillID, data.playerData[0].skills[player.GetBasicSkill().skillSlot]);

			// DebugMenu.ClearGameData's path: everything back to a first run, saved at once.
			GameDataManager.ResetAllData();
			Assert.True(GameDataManager.Load());
			Assert.False(GameDataManager.gameData.tutorialCleared);
			Assert.Equal(0, GameDataManager.gameData.GetPlatinumBalance());
			// After the reset, the relic skill has no entry but the basic attack does, as on a
			// first run.
			Assert.False(GameDataManager.gameData.CheckSkillDataEntry(relicSkill));
			Assert.True(GameDataManager.gameData.CheckSkillDataEntry(global::Player.WindSlashBasic.staticID));
		}

		[Fact]
		public void J08_UnreadableOrIncompleteSaveFilesFallBackToDefaults()
		{
			string dir = DataHost.Begin();
			File.WriteAllText(Path.Combine(dir, "GameSettings.gs"), "not a save");
			File.WriteAllText(Path.Combine(dir, "GameData.gd"), "not a save");

			Assert.False(GameDataManager.LoadSettings());
			Assert.False(GameDataManager.Load());
			Assert.Equal(0.5f, GameDataManager.gameSettings.bgmVolume);
			Assert.NotNull(GameDataManager.gameData.platinumWallet);

			// A file that reads but misses a part (IsValid) is dropped too.
			GameDataManager.gameData.tutorialCleared = true;
			// A null wallet gives a file that reads but fails the validity check. Load returns
			// false, so tutorialCleared is back at its default.
			GameDataManager.gameData.platinumWallet = null;
			GameDataManager.Save(false);
			Assert.False(GameDataManager.Load());
			Assert.False(GameDataManager.gameData.tutorialCleared);
		}
	}
}
