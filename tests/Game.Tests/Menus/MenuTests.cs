using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	public class MenuTests : IDisposable
	{
		public void Dispose()
		{
			MenuHost.End();
		}

		private static string Scene
		{
			get { return SceneManager.GetActiveScene().name; }
		}

		[Fact]
		public void J03_TitleMenuAsksForASecondControllerAndStartsTheTutorial()
		{
			MenuHost.Begin();
			TitleScreen title = MenuHost.TitleScreen();
			Text twoPlayers = title.transform.Find("TitleMenu/TwoPlayers").GetComponent<Text>();

			MenuHost.Press(KeyCode.Return);
			Assert.Equal(TitleScreen.TitleScreenState.Menu, title.currentState);

			// "2 Players" with the keyboard alone: greyed while selected, and the dialog asks for a pad.
			MenuHost.Press(KeyCode.S);
			Assert.Equal(1, title.currentMenuIndex);
			Assert.Equal(Globals.uiNotSelectedColor, twoPlayers.color);
			MenuHost.Press(KeyCode.Return);
			Assert.Equal(TextManager.GetUIText("titleScreen-connect2ndController"), GlobalDialog.Instance.noticeText.text);
			Assert.False(GameController.coopOn);

			// "1 Player" on a first run (tutorial not cleared) goes to the tutorial.
			MenuHost.Press(KeyCode.W);
			MenuHost.Press(KeyCode.Return);
			Assert.True(EngineLoop.RunUntil(() => Scene == "Tutorial", 30));
		}

		[Fact]
		public void J04_OptionsMenuAppliesAndSavesTheSettings()
		{
			MenuHost.Begin();
			TitleScreen title = MenuHost.TitleScreen();
			MenuHost.Press(KeyCode.Return);
			MenuHost.Press(KeyCode.S, 3);
			MenuHost.Press(KeyCode.Return);
			Assert.Equal(TitleScreen.TitleScreenState.Options, title.currentState);
			Assert.True(GameController.optionsMenu.gameObject.activeSelf);

			// Row 3 (VSync) toggles on Confirm; row 5 (music) moves its slider while Right is held.
			MenuHost.Press(KeyCode.S, 3);
			MenuHost.Press(KeyCode.Return);
			Assert.Equal(1, QualitySettings.vSyncCount);
			MenuHost.Press(KeyCode.S, 2);
			Input.SetKey(KeyCode.D, true);
			EngineLoop.Step(10);
			Input.SetKey(KeyCode.D, false);
			EngineLoop.Step(1);
			float volume;
			Assert.True(MenuHost.Mixer.GetFloat("bgmVolume", out volume));
			Assert.Equal((0.6f - 0.5f) * 30f - 5f, volume, 2);

			// Cancel hands control back to the title screen; the menu closes and saves.
			MenuHost.Press(KeyCode.Escape);
			Assert.Equal(TitleScreen.TitleScreenState.Menu, title.currentState);
			Assert.False(GameController.optionsMenu.gameObject.activeSelf);
			GameDataManager.gameSettings = null;
			Assert.True(GameDataManager.LoadSettings());
			Assert.True(GameDataManager.gameSettings.vSync);
			Assert.Equal(0.6f, GameDataManager.gameSettings.bgmVolume, 2);
		}

		[Fact]
		public void J05_KeyRebindingSwapsATakenKeyAndSavesIt()
		{
			MenuHost.Begin();
			MenuHost.TitleScreen();
			MenuHost.Press(KeyCode.Return);
			MenuHost.Press(KeyCode.S, 3);
			MenuHost.Press(KeyCode.Return);
			MenuHost.Press(KeyCode.S, 12);
			MenuHost.Press(KeyCode.Return);
			Transform config = GameController.optionsMenu.transform.Find("ConfigMenu");
			Assert.True(config.gameObject.activeSelf);

			// Row 7 is Skill3 (Q); E belongs to Skill4, so the two swap.
			MenuHost.Press(KeyCode.S, 7);
			MenuHost.Press(KeyCode.Return);
			Assert.True(config.Find("PressAnyKey").gameObject.activeSelf);
			MenuHost.Press(KeyCode.E);
			Assert.False(config.Find("PressAnyKey").gameObject.activeSelf);
			Assert.Equal("E", config.Find("Spells/Skill3/FieldValue").GetComponent<Text>().text);
			Assert.Equal("Q", config.Find("Spells/Skill4/FieldValue").GetComponent<Text>().text);
			Input.SetKey(KeyCode.E, true);
			EngineLoop.Step(1);
			var keyboard = new ChaosInputDevice(Chaos.ChaosDeviceProfiles.KeyboardDevice);
			Assert.True(keyboard.GetButton("Skill3"));
			Assert.False(keyboard.GetButton("Skill4"));
			Input.SetKey(KeyCode.E, false);

			// Cancel leaves the key menu and saves the keys, with the glyphs that show them.
			MenuHost.Press(KeyCode.Escape);
			Assert.False(config.gameObject.activeSelf);
			Assert.Equal("E", GameUI.InputButtonSprites["Slot3KB"].name);
			GameDataManager.gameSettings = null;
			Assert.True(GameDataManager.LoadSettings());
			Assert.Equal(KeyCode.E, GameDataManager.gameSettings.inputSettings.inputKeyDict["Skill3"]);
			Assert.Equal(KeyCode.Q, GameDataManager.gameSettings.inputSettings.inputKeyDict["Skill4"]);
		}

		[Fact]
		public void J37_PauseFreezesTimeOpensOptionsAndLeavesToTheTitle()
		{
			MenuHost.Begin("Hub");
			PauseMenuUI pause = GameUI.pauseMenu;

			// What GameController.Update does on Menu (and on focus loss or an unplugged pad).
			GameUI.TogglePause();
			EngineLoop.Step(1);
			Assert.True(pause.gameObject.activeSelf);
			Assert.True(pause.paused);
			Assert.Equal(0f, Time.timeScale);
			Assert.True(GameController.cameraController.blur.enabled);

			// Options (third row) takes the focus until it is cancelled.
			MenuHost.Press(KeyCode.S, 2);
			pause.OptionWasClicked();
			EngineLoop.Step(1);
			Assert.True(GameController.optionsMenu.gameObject.activeSelf);
			Assert.False(pause.hasFocus);
			MenuHost.Press(KeyCode.Escape);
			EngineLoop.Step(1);
			Assert.False(GameController.optionsMenu.gameObject.activeSelf);
			Assert.True(pause.hasFocus);

			// Title screen (second row), once the confirm window is answered yes (clicked: with no
			// player in the hub, a Confirm press would join one).
			MenuHost.Press(KeyCode.W);
			pause.OptionWasClicked();
			EngineLoop.Step(2);
			Assert.True(ConfirmHandlerUI.RequestInProgress);
			ConfirmHandlerUI confirm = UnityEngine.Object.FindObjectOfType<ConfirmHandlerUI>();
			confirm.OptionHovered(true);
			confirm.OptionClicked();
			EngineLoop.Step(1);
			Assert.True(EngineLoop.RunUntil(() => Scene == "TitleScreen", 30));
			Assert.False(pause.paused);
			Assert.Equal(1f, Time.timeScale);
			Assert.False(GameController.cameraController.blur.enabled);
		}

		[Fact]
		public void J37_LosingTheFocusPausesAPlayersGame()
		{
			RunHost.Begin("Hub");
			global::Player player = PlayerHost.Spawn();
			Assert.True(EngineLoop.RunUntil(() => !LoadingScreen.loading, 100));

			EngineLoop.SetFocus(false);
			Assert.True(GameUI.pauseMenu.paused);
			Assert.Equal(0f, Time.timeScale);
			Assert.False(player.enabled);

			// Coming back does not resume: the player does.
			EngineLoop.SetFocus(true);
			EngineLoop.Step(1);
			Assert.True(GameUI.pauseMenu.paused);
		}
	}
}
