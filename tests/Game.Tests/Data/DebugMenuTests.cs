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
			DebugHost.Begin("Money", "ClearGameData", "PrintGameData");
			DebugMenu menu = GameController.debugMenu;
			GameDataManager.gameData.tutorialCleared = true;
			EngineLoop.Step(1);
			Assert.False(menu.gameObject.activeSelf);

			Press(KeyCode.Backspace);
			Assert.True(menu.paused);
			Assert.True(menu.gameObject.activeSelf);
			Assert.Equal(0f, Time.timeScale);
			Assert.True(GameController.cameraController.blur.enabled);

			// Down moves to the second option; Confirm runs it and closes the menu.
			Press(KeyCode.S);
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
