using System;
using System.Collections.Generic;
using System.Reflection;
using InControl;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

namespace Game.Tests
{
	/// <summary>
	/// The host's part for the menus: the first scene with its camera and GameController, and the
	/// prefabs GameController instantiates (the input controller, the sound manager, the mouse
	/// cursor, the confirm window, GameUI with its pause menu and options menu, the loading screen,
	/// the minimap, the time-scale controller, the character select), each with the children its
	/// Awake looks up. Nothing in src places the GlobalDialog notice nor the MomentsManager: they
	/// are put in GameUI. The title screen is a scene object of "TitleScreen".
	/// Keys through UnityEngine.Input.SetKey (keyboard profile: Space/Return confirm, Escape
	/// cancel/menu, W/S or the arrows up/down).
	/// </summary>
	public static class MenuHost
	{
		/// <summary>The master mixer of the sound manager and the title screen.</summary>
		public static readonly AudioMixer Mixer = new AudioMixer();

		// What other hosts registered: set aside while a menu test runs (so only these prefabs serve),
		// then put back by End.
		private static readonly Dictionary<string, UnityEngine.Object> Registered =
			(Dictionary<string, UnityEngine.Object>)typeof(AssetBundle).GetField("registered", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		private static Dictionary<string, UnityEngine.Object> setAside;

		/// <summary>
		/// A fresh engine and program in the given scene with its camera and GameController, stepped
		/// until the game's dependencies are loaded. End() after the test.
		/// </summary>
		public static string Begin(string sceneName = "TitleScreen")
		{
			string dir = Host.Begin(sceneName);
			FreshProgram();
			if (setAside == null)
			{
				setAside = new Dictionary<string, UnityEngine.Object>(Registered, StringComparer.OrdinalIgnoreCase);
			}
			Registered.Clear();
			RegisterPrefabs();

			GameObject cam = AssetBundle.CreatePrefab("Main Camera");
			cam.tag = "MainCamera";
			cam.AddComponent<Camera>();
			cam.AddComponent<Blur>();
			cam.AddComponent<CameraController>();
			Nodes(cam, typeof(CameraHurtEffect), "CameraHurtEffect");
			Nodes(cam, null, "CameraWorldPosition");
			UnityEngine.Object.Instantiate(cam);
			new GameObject("GameController").AddComponent<GameController>();
			EngineLoop.Step(1);
			EngineLoop.RunUntil(() => GameController.secondaryDependenciesLoaded, 200);
			return dir;
		}

		/// <summary>
		/// After a test: the game's statics as a program start finds them (the default keys, no
		/// loading, no queued pause...), and the prefabs other hosts registered put back.
		/// </summary>
		public static void End()
		{
			FreshProgram();
			if (setAside == null)
			{
				return;
			}
			Registered.Clear();
			foreach (KeyValuePair<string, UnityEngine.Object> pair in setAside)
			{
				Registered[pair.Key] = pair.Value;
			}
			setAside = null;
		}

		/// <summary>The title screen of scene "TitleScreen", as the scene holds it, stepped through its Start.</summary>
		public static TitleScreen TitleScreen()
		{
			GameObject prefab = AssetBundle.CreatePrefab("TitleScreen");
			prefab.AddComponent<Animator>();
			TitleScreen title = prefab.AddComponent<TitleScreen>();
			title.masterMixer = Mixer;
			title.enabledFontSize = 40;
			title.disabledFontSize = 32;
			Nodes(prefab, typeof(Text), "BGImage/StartPrompt/Text", "BGImage/ExtraInfo/Version", "TitleMenu/SinglePlayer",
				"TitleMenu/TwoPlayers", "TitleMenu/Versus", "TitleMenu/Options", "TitleMenu/Credits", "TitleMenu/Exit");
			Nodes(prefab, typeof(Image), "BGImage/Overlay", "Logo");
			title = UnityEngine.Object.Instantiate(prefab).GetComponent<TitleScreen>();
			EngineLoop.Step(1);
			return title;
		}

		/// <summary>Presses the key for one frame and releases it for one frame, the given number of times.</summary>
		public static void Press(KeyCode key, int times = 1)
		{
			for (int i = 0; i < times; i++)
			{
				Input.SetKey(key, true);
				EngineLoop.Step(1);
				Input.SetKey(key, false);
				EngineLoop.Step(1);
			}
		}

		// The game's statics that a program start finds unset (they outlive a test in one process).
		private static void FreshProgram()
		{
			GameController.coreDependenciesLoaded = false;
			GameController.secondaryDependenciesLoaded = false;
			GameController.effectsPoolsLoaded = false;
			// GameController.InstantiateIfNotPresent keeps a reference that is set (a plain null check).
			GameController.soundManager = null;
			GameController.mouseCursor = null;
			GameController.gameUI = null;
			GameController.loadingScreen = null;
			GameController.minimap = null;
			GameController.minimapFullscreen = null;
			GameController.itemSpawner = null;
			GameController.characterSelectUI = null;
			GameController.levelSummary = null;
			GameController.stageTitleUI = null;
			GameController.unlockNotifier = null;
			GameController.overlayEffects = null;
			GameController.compass = null;
			GameController.debugMenu = null;
			GameController.playerScripts = null;
			CharacterSelectUI.P1CharacterSelectUI = null;
			CharacterSelectUI.P2CharacterSelectUI = null;
			GameController.activePlayers = new global::Player[0];
			GameController.playerStatusBars = null;
			GameController.coopOn = false;
			GameController.pvp = false;
			GameController.queuedLevelName = string.Empty;
			GameController.currentLevelName = string.Empty;
			GameController.resetGameDataQueued = false;
			GameController.pauseQueued = false;
			GameController.pausePressed = false;
			GameController.loadingPauseQueued = false;
			LoadingScreen.loading = false;
			Credits.transitionToTitle = false;
			ConfirmHandlerUI.ForceQuitConfirmation();
			DefaultKeyboard();
		}

		// The keyboard profile is made once (Chaos.ChaosDeviceProfiles.KeyboardProfile); rebinding edits it.
		private static void DefaultKeyboard()
		{
			typeof(Chaos.ChaosDeviceProfiles).GetField("_keyboardProfile", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		}

		// ---- Prefabs ----------------------------------------------------------------------------

		private static void RegisterPrefabs()
		{
			Host.Prefab("Assets/Prefabs/InputController.prefab", typeof(InControlManager), typeof(InputController));
			Host.Prefab("Assets/Prefabs/SoundManager.prefab", typeof(SoundManager)).GetComponent<SoundManager>().masterMixer = Mixer;
			Host.Prefab("Assets/Prefabs/UI/ChaosMouseCursor.prefab", typeof(ChaosMouseCursor));
			Host.Prefab("Assets/Prefabs/TimeScaleController.prefab", typeof(TimeScaleController));
			Host.Prefab("Assets/Prefabs/UI/CharacterSelectUI.prefab", typeof(Canvas), typeof(CharacterSelectUI));
			Host.Prefab("Assets/Prefabs/UI/LoadingScreen.prefab", typeof(Canvas), typeof(LoadingScreen));

			GameObject confirm = Host.Prefab("Assets/Prefabs/UI/ConfirmHandlerUI.prefab", typeof(ConfirmHandlerUI));
			Nodes(confirm, typeof(Text), "ConfirmWindow/Title/Text", "ConfirmWindow/Options/Cancel/Text", "ConfirmWindow/Options/Confirm/Text");

			GameObject minimap = Host.Prefab("Assets/Prefabs/Environment/MinimapCamera.prefab", typeof(Camera), typeof(Minimap));
			Nodes(minimap, typeof(Text), "TransparentBGCanvas/RevealPercentage", "TransparentBGCanvas/FloorIndicator", "TransparentBGCanvas/EnemyIndicator");
			Nodes(minimap, typeof(RectTransform), "TransparentBGCanvas/EnemyIndicator/Skulls");

			GameUIPrefab();
		}

		private static void GameUIPrefab()
		{
			GameObject ui = Host.Prefab("Assets/Prefabs/UI/GameUI.prefab", typeof(GameUI));
			Nodes(ui, typeof(Text), "MoneyCount/GoldText", "MoneyCount/PlatinumText", "NoticeBox/Text");
			Nodes(ui, typeof(Image), "MoneyCount/GoldIcon");

			GameObject pause = Nodes(ui, typeof(PauseMenuUI), "PauseMenu");
			Nodes(pause, typeof(Text), "Title", "Resume/Text", "TitleScreen/Text", "Options/Text", "Quit/Text");

			// The lower HUDs stay hidden (LowerHUD.Release) while no player claims them.
			foreach (string hud in new[] { "P1LowerHUD", "P2LowerHUD" })
			{
				GameObject hudObj = Nodes(ui, null, hud);
				hudObj.SetActive(false);
				Nodes(hudObj, typeof(CooldownUI), "CooldownUI");
				Nodes(hudObj, typeof(EquipMenu), "EquipMenu");
				Nodes(hudObj, typeof(StockSkillUI), "StockSkill");
				Nodes(hudObj, typeof(InventoryMenu), "InventoryMenu");
				Nodes(hudObj, typeof(Text), "Info/TitleBar/Text", "Info/InfoText");
			}

			GameObject dialog = Nodes(ui, typeof(Image), "DialogBox");
			dialog.AddComponent<DialogManager>();
			Nodes(dialog, typeof(Image), "LeftPortraitFill", "RightPortraitFill", "LeftBackground", "RightBackground", "LeftPortrait",
				"RightPortrait", "LeftPlayerPortrait", "RightPlayerPortrait", "LeftPortraitBorder", "RightPortraitBorder",
				"DialogArea/ContinuePrompt", "DialogArea/Options/ConfirmButton", "DialogArea/Options/CancelButton");
			Nodes(dialog, typeof(Text), "DialogArea/Name", "DialogArea/Message", "DialogArea/Options/ConfirmText", "DialogArea/Options/CancelText");

			GameObject moments = Nodes(ui, typeof(Image), "Moments");
			moments.AddComponent<MomentsManager>();
			Nodes(moments, typeof(RawImage), "MomentsViewer1", "MomentsViewer2");

			// Not on the menus' path: kept inactive, so it is not set up.
			Nodes(ui, typeof(DeathSummaryUI), "DeathSummary").SetActive(false);

			GameObject notice = Nodes(ui, typeof(Animator), "GlobalDialog");
			notice.AddComponent<GlobalDialog>().noticeText = Nodes(notice, typeof(Text), "Text").GetComponent<Text>();

			GameObject options = Nodes(ui, typeof(OptionsMenu), "OptionsMenu");
			Nodes(options, typeof(Text), "Title", "ResetText", "BackText",
				"VideoSettings/TitleText", "VideoSettings/Resolution/Text", "VideoSettings/Resolution/ValueText", "VideoSettings/FullScreen/Text",
				"VideoSettings/Brightness/Text", "VideoSettings/VSync/Text", "VideoSettings/SystemCursor/Text",
				"AudioSettings/TitleText", "AudioSettings/Music/Text", "AudioSettings/SFX/Text",
				"GameplaySettings/TitleText", "GameplaySettings/CameraShake/Text", "GameplaySettings/MinimapSize/Text",
				"GameplaySettings/Numbers/Text", "GameplaySettings/Gamepad/Text", "GameplaySettings/Gamepad/ValueText",
				"SystemSettings/TitleText", "SystemSettings/Language/Text", "SystemSettings/Language/ValueText",
				"SystemSettings/ConfigText", "SystemSettings/ResetData");
			Nodes(options, null, "VideoSettings/FullScreen/ButtonToggle/Fill", "VideoSettings/VSync/ButtonToggle/Fill",
				"VideoSettings/SystemCursor/ButtonToggle/Fill", "GameplaySettings/Numbers/ButtonToggle/Fill");
			Nodes(options, typeof(Slider), "VideoSettings/Brightness/Slider", "AudioSettings/Music/Slider", "AudioSettings/SFX/Slider",
				"GameplaySettings/CameraShake/Slider", "GameplaySettings/MinimapSize/Slider");

			GameObject config = Nodes(options, typeof(ConfigMenu), "ConfigMenu");
			var rows = new List<string> { "Movement/Move0", "Movement/Move1", "Movement/Move2", "Movement/Move3", "Other/Interact", "Other/Menu", "Other/Map" };
			for (int i = 0; i < 6; i++)
			{
				rows.Add("Spells/Skill" + i);
			}
			foreach (string row in rows)
			{
				Nodes(config, typeof(Text), row + "/Text", row + "/FieldValue");
			}
			Nodes(config, typeof(Text), "Other/MouseAim/Text", "ResetText", "BackText", "Title", "PressAnyKey/Text");
			Nodes(config, typeof(Image), "Other/MouseAim/ButtonToggle/Fill");
		}

		/// <summary>
		/// Makes (or finds) the children at the given paths below a prefab, the last part of each
		/// holding a component of the given type; answers the last one.
		/// </summary>
		public static GameObject Nodes(GameObject root, Type component, params string[] paths)
		{
			GameObject node = root;
			foreach (string path in paths)
			{
				node = root;
				foreach (string part in path.Split('/'))
				{
					Transform child = node.transform.Find(part);
					if (child == null)
					{
						GameObject made = AssetBundle.CreatePrefab(part);
						made.transform.SetParent(node.transform, false);
						child = made.transform;
					}
					node = child.gameObject;
				}
				if (component != null && node.GetComponent(component) == null)
				{
					node.AddComponent(component);
				}
			}
			return node;
		}
	}
}
