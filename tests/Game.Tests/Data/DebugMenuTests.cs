using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class DebugMenuTests
	{
		[Fact]
		public void J43_BackspaceOpensTheDebugMenuAndConfirmRunsTheChosenOption()
		{
			DebugHost.Begin();
			DebugMenu menu = GameController.debugMenu;
			GameDataManager.gameData.tutorialCleared = true;
			EngineLoop.Step(1);
			Assert.False(menu.gameObject.activeSelf);

			Press(KeyCode.Backspace);
			Assert.True(menu.paused);
			Assert.True(menu.gameObject.activeSelf);
			Assert.Equal(0f, Time.timeScale);
			Assert.True(GameController.cameraController.blur.enabled);

			// Up from the first option wraps to the last; with Shift held it goes five back, to
			// "ClearGameData". Confirm runs it and closes the menu.
			Press(KeyCode.W);
			Input.SetKey(KeyCode.LeftShift, true);
			Press(KeyCode.W);
			Input.SetKey(KeyCode.LeftShift, false);
			Press(KeyCode.Space);

			Assert.False(menu.paused);
			Assert.False(menu.gameObject.activeSelf);
			Assert.Equal(1f, Time.timeScale);
			Assert.False(GameDataManager.gameData.tutorialCleared);
			Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "GameData.gd")));
		}

		private static void Press(KeyCode key)
		{
			Input.SetKey(key, true);
			EngineLoop.Step(2);
			Input.SetKey(key, false);
			EngineLoop.Step(2);
		}
	}
}
