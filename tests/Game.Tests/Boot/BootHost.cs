using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Game.Tests
{
	/// <summary>
	/// The program's start in a test: the host's part for the first scene is the start's
	/// (start/FirstScene.cs); here, a fresh program for each test and the prefabs that other hosts
	/// registered put back after it.
	///
	/// Use: BootHost.Begin() in place of Host.Begin(), then BootHost.FirstScene() and step frames; the
	/// boot runs through InitialLoad.Start as the program's does.
	/// </summary>
	public static class BootHost
	{
		/// <summary>
		/// A fresh engine and a fresh program: the game's statics that a program start has fresh
		/// (they outlive a test here), and the prefabs registered.
		/// </summary>
		public static string Begin(string sceneName = "InitialLoad")
		{
			string dir = Host.Begin(sceneName);
			ResetGameStatics();
			RegisterPrefabs();
			SceneManager.sceneLoaded += Start.FirstScene.BuildOnLoad;
			return dir;
		}

		/// <summary>The first scene's objects (the start's): the main camera and InitialLoad.</summary>
		public static InitialLoad FirstScene()
		{
			return Start.FirstScene.Build();
		}

		/// <summary>
		/// The program's start run through: the first scene stepped until the title screen is up
		/// (its scene loaded, audio unmuted) and the game's dependencies and pools are loaded.
		/// </summary>
		public static InitialLoad BootToTitle()
		{
			InitialLoad initialLoad = FirstScene();
			EngineLoop.RunUntil(() => !SoundManager.muteAudio && GameController.effectsPoolsLoaded && GameController.secondaryDependenciesLoaded, 600);
			return initialLoad;
		}

		/// <summary>CameraController on a main camera, with what its Awake reads (the start's).</summary>
		public static CameraController AddCameraController(GameObject cam)
		{
			return Start.FirstScene.AddCameraController(cam);
		}

		/// <summary>The music track SoundManager is playing (its private currentBGM).</summary>
		public static AudioSource CurrentBGM()
		{
			return (AudioSource)typeof(SoundManager).GetField("currentBGM", AnyStatic).GetValue(null);
		}

		// ---- A fresh program ------------------------------------------------------------------

		private const BindingFlags AnyStatic = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

		private static void SetStatic(Type type, string field, object value)
		{
			type.GetField(field, AnyStatic).SetValue(null, value);
		}

		/// <summary>
		/// The statics the boot and the scene loads read, back to what a program start has: the
		/// references GameController keeps to its singletons (InstantiateIfNotPresent keeps a set
		/// one), its load flags, run counters and entity lists, the enemies' global health scaling
		/// (set by each game scene's load), PoolManager's pools and SoundManager's dictionaries (built
		/// once per program), and the flags the boot sets.
		/// </summary>
		public static void ResetGameStatics()
		{
			// GameController.InstantiateIfNotPresent keeps a reference that is set (a plain null check).
			foreach (FieldInfo f in typeof(GameController).GetFields(AnyStatic))
			{
				if (typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType))
				{
					f.SetValue(null, null);
				}
			}
			GameController.playerStatusBars = null;
			foreach (string list in new[] { "players", "ghosts", "allies", "enemies", "bosses", "previousPlayers" })
			{
				SetStatic(typeof(GameController), list, null);
			}
			GameController.playerScripts = null;
			GameController.activePlayers = new Player[0];
			GameController.coreDependenciesLoaded = false;
			GameController.secondaryDependenciesLoaded = false;
			GameController.effectsPoolsLoaded = false;
			GameController.resetGameDataQueued = false;
			GameController.queuedLevelName = string.Empty;
			GameController.currentLevelName = string.Empty;
			GameController.prevLevelName = null;
			GameController.coopOn = false;
			GameController.pvp = false;
			GameController.stageCount = 0;
			GameController.tierCount = 0;
			GameController.levelLoadEventHandlers = null;
			GameController.runResetEventHandlers = null;

			SetStatic(typeof(SoundManager), "bgmDict", null);
			SetStatic(typeof(SoundManager), "mixerGroupDict", null);
			SetStatic(typeof(SoundManager), "currentBGM", null);
			SetStatic(typeof(SoundManager), "bgmTransitionInProgress", false);
			SoundManager.muteAudio = false;
			SoundManager.isPaused = false;

			// PoolManager's pools keep the prefab they were made from, across tests.
			((System.Collections.IDictionary)typeof(PoolManager).GetField("namedPools", AnyStatic).GetValue(null)).Clear();
			((System.Collections.IDictionary)typeof(PoolManager).GetField("typePools", AnyStatic).GetValue(null)).Clear();
			SetStatic(typeof(PoolManager), "poolRoot", null);

			Enemy.GlobalHealthAddMod.modValue = 0;
			Enemy.GlobalHealthMultiMod.modValue = 0;
			LoadingScreen.loading = false;
			CharacterSelectUI.P1CharacterSelectUI = null;
			CharacterSelectUI.P2CharacterSelectUI = null;
		}

		// ---- Prefabs --------------------------------------------------------------------------

		private static readonly Dictionary<string, UnityEngine.Object> Registered =
			(Dictionary<string, UnityEngine.Object>)typeof(AssetBundle).GetField("registered", AnyStatic).GetValue(null);
		private static Dictionary<string, UnityEngine.Object> setAside;

		/// <summary>
		/// After a test: the statics back to a program start's, and the prefabs registered before
		/// RegisterPrefabs (other hosts' own copies) put back.
		/// </summary>
		public static void End()
		{
			ResetGameStatics();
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

		/// <summary>
		/// The prefabs the boot instantiates (the start's). Registered on each Begin, so another
		/// host's partial copy of one of them (GameUI say) does not stand in for it; End() puts the
		/// others back.
		/// </summary>
		public static void RegisterPrefabs()
		{
			if (setAside == null)
			{
				setAside = new Dictionary<string, UnityEngine.Object>(Registered, StringComparer.OrdinalIgnoreCase);
			}
			Start.FirstScene.RegisterPrefabs();
		}
	}
}
