using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
	/// <summary>The program's start, scene transitions, sound and music, the camera and time effects.</summary>
	public class BootTests : IDisposable
	{
		public void Dispose()
		{
			BootHost.End();
		}

		[Fact]
		public void J01_BootToTheTitleScreen()
		{
			string dir = BootHost.Begin();
			InitialLoad initialLoad = BootHost.FirstScene();
			EngineLoop.Step(1);

			// InitialLoad.Start: the bundles, audio muted, GameController's Awake and its init chain:
			// settings and save (none yet), skill data with the enemy variants, the core singletons.
			Assert.True(ChaosBundle.bundleLoaded);
			Assert.True(SoundManager.muteAudio);
			Assert.NotNull(GameController.Instance);
			foreach (string category in new[] { "Player", "Enemy", "EnemyFFA", "EnemyOnly", "EnemyScaled", "EnemyAsAlly" })
			{
				Assert.NotEmpty(StatManager.data["Skills"][category]);
			}
			Assert.False(GameDataManager.gameData.tutorialCleared);
			Assert.True(GOGManager.initialized);
			Assert.NotEmpty(InControl.InputManager.Devices);
			Assert.True(GameController.coreDependenciesLoaded);
			Assert.NotNull(GameController.optionsMenu);
			Assert.NotNull(GameController.loadingScreen);
			Assert.Equal("Loading", TextManager.GetUIText("loadingScreen-loading"));
			// The options menu applied the settings (camera shake 0.5 is a multiplier of 1) and saved them.
			Assert.Equal(1f, CameraController.shakeIntensityMultiplier);
			Assert.True(File.Exists(Path.Combine(dir, "GameSettings.gs")));

			// The title screen loads additively, then audio is unmuted, the fade plays and the title
			// music starts; the secondary UI and the effect pools come over frames.
			Assert.True(EngineLoop.RunUntil(() => !SoundManager.muteAudio, 60));
			Assert.True(SceneManager.GetSceneByName("TitleScreen").isLoaded);
			Assert.Equal("InitialLoad", SceneManager.GetActiveScene().name);
			Assert.True(initialLoad.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("FadeOut"));
			EngineLoop.Step(1);
			Assert.Equal("TitleScreen", BootHost.CurrentBGM().clip.name);
			Assert.True(BootHost.CurrentBGM().isPlaying);
			Assert.True(EngineLoop.RunUntil(() => GameController.secondaryDependenciesLoaded && GameController.effectsPoolsLoaded, 300));
			Assert.NotNull(GameController.characterSelectUI);
			Assert.Equal(2, GameController.playerStatusBars.Length);
			Assert.NotNull(PoolManager.GetPoolItem<ParticleEffect>("SparkleEffect"));

			// A data reset (the options menu queues it, the title screen reloads the first scene):
			// InitialLoad runs again under the same GameController and clears the save.
			GameDataManager.gameData.tutorialCleared = true;
			GameDataManager.gameData.UpdateIntStat(GameData.Stat.Death, 3);
			GameController.resetGameDataQueued = true;
			GameController.LoadLevel("InitialLoad");
			Assert.True(EngineLoop.RunUntil(() => !GameController.resetGameDataQueued, 30));
			Assert.False(GameDataManager.gameData.tutorialCleared);
			Assert.Equal(0, GameDataManager.gameData.GetIntStat(GameData.Stat.Death));
			Assert.Single(UnityEngine.Object.FindObjectsOfType<GameController>());
			GameDataManager.Load();
			Assert.False(GameDataManager.gameData.tutorialCleared);
			Assert.Equal(0, GameDataManager.gameData.GetIntStat(GameData.Stat.Death));
			Assert.True(EngineLoop.RunUntil(() => SceneManager.GetSceneByName("TitleScreen").isLoaded && !SoundManager.muteAudio, 120));
			// The title music fades out with the first scene's load and starts again after.
			AudioSource music = BootHost.CurrentBGM();
			Assert.True(music.volume < 0.25f);
			Assert.True(EngineLoop.RunUntil(() => BootHost.CurrentBGM() == music && music.isPlaying && music.volume == 0.25f, 120));
		}

		[Fact]
		public void J02_SceneTransitionsAndTheLoadingScreen()
		{
			// PlayerHost registers the player's prefabs, for the player who joins in the player room.
			PlayerHost.Begin();
			string dir = BootHost.Begin();
			BootHost.BootToTitle();
			GameController.overlayEffects.anim.Play("FadeToBlack");

			// The title screen's "1 Player" asks for the player room: the first call only queues it
			// and shows the loading screen.
			GameController.LoadLevel("PlayerRoom");
			Assert.Equal("PlayerRoom", GameController.queuedLevelName);
			Assert.True(LoadingScreen.loading);
			EngineLoop.Step(2);
			Assert.Equal("InitialLoad", SceneManager.GetActiveScene().name);

			// GameController.Update calls it again once the frames are skipped: the level loads, the
			// game is saved, the overlay hidden, the camera put at its spawn point, the screen faded.
			Assert.True(EngineLoop.RunUntil(() => SceneManager.GetActiveScene().name == "PlayerRoom", 10));
			Assert.Equal(string.Empty, GameController.queuedLevelName);
			Assert.Equal("InitialLoad", GameController.prevLevelName);
			Assert.False(SceneManager.GetSceneByName("TitleScreen").isLoaded);
			Assert.True(File.Exists(Path.Combine(dir, "GameData.gd")));
			Assert.True(GameController.overlayEffects.anim.GetCurrentAnimatorStateInfo(0).IsName("Hidden"));
			Assert.Equal("HomeTileSet", Level.tileSetName);
			Assert.Equal(GameController.cameraController.spawnPos, GameController.cameraController.transform.position);
			Assert.True(EngineLoop.RunUntil(() => !LoadingScreen.loading, 120));

			// Two players join, the second on a pad, each with a status bar; a boss level is a stage
			// of the run: enemy health is scaled from the difficulty, the camera is held to vertical
			// moves and the stage is announced.
			global::Player player = PlayerHost.Spawn();
			GameController.coopOn = true;
			global::Player partner = WorldHost.SpawnSecondPlayer();
			Assert.Same(GameController.playerStatusBars[0], player.statusBar);
			Assert.Same(GameController.playerStatusBars[1], partner.statusBar);
			global::Player.goldWallet.balance = 40;
			GameController.tierCount = 1;
			GameController.LoadLevel("IceBossLevel");
			Assert.True(EngineLoop.RunUntil(() => SceneManager.GetActiveScene().name == "IceBossLevel", 10));
			Assert.Equal(1, GameController.stageCount);
			Assert.Equal(10, Enemy.GlobalHealthAddMod.modValue);
			Assert.True(GameController.cameraController.VertMoveOnly);
			Assert.Equal("CastleBaseTileSet", Level.tileSetName);
			Assert.True(EngineLoop.RunUntil(() => !LoadingScreen.loading, 120));
			string stage = TextManager.GetUIText("gameController-stageTitle") + " 2-1";
			Assert.True(EngineLoop.RunUntil(() => StageTitleUI.stageTitle == stage, 10));
			Assert.Equal("Idle", player.fsm.currentStateName);
			Assert.Equal("Idle", partner.fsm.currentStateName);
			Assert.Equal(40, global::Player.goldWallet.balance);

			// The pause menu's "Title screen" ends the run: the players go, and so do its gold and
			// progress.
			GameController.LoadLevel("TitleScreen");
			Assert.True(EngineLoop.RunUntil(() => SceneManager.GetActiveScene().name == "TitleScreen", 10));
			Assert.True(player == null && partner == null);
			Assert.False(GameController.p1Joined);
			Assert.Equal(0, global::Player.goldWallet.balance);
			Assert.Equal(0, GameController.stageCount);
			Assert.Equal(0, GameController.tierCount);
			Assert.True(EngineLoop.RunUntil(() => !LoadingScreen.loading, 120));
			EngineLoop.Step(1);
			Assert.Empty(GameController.activePlayers);
		}

		[Fact]
		public void J41_SoundEffectsAndMusic()
		{
			BootHost.Begin();
			BootHost.BootToTitle();

			// A menu sound: the clip from the sfx bundle at its listed volume on the UI group; the
			// same sound again within 50 ms is dropped unless the caller bypasses the check.
			AudioSource menuMove = SoundManager.PlayAudio("MenuMove");
			Assert.True(menuMove.isPlaying);
			Assert.Equal("MenuMove", menuMove.clip.name);
			Assert.Equal(0.15f, menuMove.volume, 3);
			Assert.Equal("UI", menuMove.outputAudioMixerGroup.name);
			Assert.Null(SoundManager.PlayAudio("MenuMove"));
			Assert.NotNull(SoundManager.PlayAudio("MenuMove", 1f, true));
			Assert.Null(SoundManager.PlayAudio("NoSuchSound"));

			// A sound in the world falls off with its distance from the camera, to nothing at 24
			// units; a looped one follows its source and stops when the source is gone.
			var bell = new GameObject("Bell");
			bell.transform.position = new Vector3(12f, 0f, 0f);
			AudioSource coin = SoundManager.PlayAudioWithDistance("Coin", null, bell.transform, loop: true);
			Assert.Equal(0.12f * 0.5f, coin.volume, 3);
			Assert.Equal("Game", coin.outputAudioMixerGroup.name);
			bell.transform.position = new Vector3(6f, 0f, 0f);
			EngineLoop.Step(1);
			Assert.Equal(0.12f * 0.75f, coin.volume, 3);
			UnityEngine.Object.Destroy(bell);
			EngineLoop.Step(2);
			Assert.False(coin.isPlaying);
			Assert.Null(SoundManager.PlayAudioWithDistance("Coin", new Vector2(30f, 0f), ignoreTimeRestriction: true));

			// A scene load plays the track named after the scene, cross-fading from the title's.
			AudioSource title = BootHost.CurrentBGM();
			GameController.LoadLevel("Hub");
			Assert.True(EngineLoop.RunUntil(() => BootHost.CurrentBGM() != title, 180));
			Assert.Equal("Hub", BootHost.CurrentBGM().clip.name);
			Assert.True(BootHost.CurrentBGM().isPlaying);
			Assert.Equal(0.25f, BootHost.CurrentBGM().volume, 3);
			Assert.False(title.isPlaying);

			// Boss levels fade the music out for the boss's own.
			GameController.LoadLevel("FireBossLevel");
			Assert.True(EngineLoop.RunUntil(() => BootHost.CurrentBGM() == null, 180));
		}

		[Fact]
		public void J42_CameraFollowShakeAndTimeEffects()
		{
			PlayerHost.Begin("Hub");
			CameraController cam = BootHost.AddCameraController(Camera.main.gameObject);
			Host.Make<TimeScaleController>();
			// The options menu applies the camera-shake setting (0.5 by default) as a multiplier of 1.
			CameraController.shakeIntensityMultiplier = GameDataManager.gameSettings.cameraShakeIntensity * 2f;
			global::Player player = PlayerHost.Spawn();

			// The camera follows the player's camera lock point.
			Input.SetKey(KeyCode.D, true);
			EngineLoop.Step(20);
			Input.SetKey(KeyCode.D, false);
			Assert.True(EngineLoop.RunUntil(() => player.fsm.currentStateName == "Idle", 60));
			EngineLoop.Step(1);
			Vector2 target = player.cameraLockTransform.position;
			Assert.True(target.x > 1f);
			Assert.Equal(target, (Vector2)cam.transform.position);
			Assert.Equal(-10f, cam.transform.position.z);

			// A shake jolts it around that point each frame by the shake intensity (the first jolt
			// stays in the locked offset), then lets go.
			float jolt = CameraController.defaultShakeIntensity * CameraController.shakeIntensityMultiplier * 0.0166f;
			float most = 0f;
			CameraController.ShakeCamera();
			Assert.Equal(1, CameraController.shakeCounter);
			Assert.True(EngineLoop.RunUntil(() =>
			{
				most = Mathf.Max(most, Vector2.Distance(target, cam.transform.position));
				return CameraController.shakeCounter == 0;
			}, 30));
			Assert.InRange(most, jolt * 0.5f, jolt * 2f + 0.001f);
			EngineLoop.Step(1);
			Assert.Equal(target, (Vector2)cam.transform.position);

			// A cutscene move takes the camera to a point over the duration, then the follow resumes.
			cam.OverrideAndMoveCameraToLocation(null, new Vector3(target.x + 10f, target.y, 0f), 0.5f);
			EngineLoop.RunFor(0.25f);
			Assert.True(cam.transform.position.x > target.x + 1f && cam.transform.position.x < target.x + 10f);
			Assert.True(EngineLoop.RunUntil(() => !cam.overrideCameraUpdate, 60));
			Assert.Equal(target.x + 10f, cam.transform.position.x, 3);
			EngineLoop.Step(1);
			Assert.Equal(target, (Vector2)cam.transform.position);

			// Three moves at once: the first gives way, the newest runs, then the follow resumes.
			cam.OverrideAndMoveCameraToLocation(null, new Vector3(target.x + 10f, target.y, 0f), 0.2f);
			cam.OverrideAndMoveCameraToLocation(null, new Vector3(target.x - 10f, target.y, 0f), 0.2f);
			cam.OverrideAndMoveCameraToLocation(null, new Vector3(target.x, target.y + 10f, 0f), 0.2f);
			Assert.True(EngineLoop.RunUntil(() => !cam.overrideCameraUpdate, 120));
			Assert.Equal(target.y + 10f, cam.transform.position.y, 3);
			EngineLoop.Step(1);
			Assert.Equal(target, (Vector2)cam.transform.position);

			// Hit-stop: time nearly frozen for 0.35 s, then eased back to normal over 0.5 s.
			TimeScaleController.StandardFreezeIntoEaseOutTimeScale();
			Assert.Equal(0.01f, Time.timeScale, 4);
			EngineLoop.RunFor(0.3f);
			Assert.Equal(0.01f, Time.timeScale, 4);
			EngineLoop.RunFor(0.3f);
			Assert.True(Time.timeScale > 0.01f && Time.timeScale < 1f);
			EngineLoop.RunFor(0.5f);
			Assert.Equal(1f, Time.timeScale);

			// Freezing for frames stops time for that many frames; pausing stops it until unpaused.
			TimeScaleController.FreezeForFrames(3);
			Assert.Equal(0f, Time.timeScale);
			EngineLoop.Step(4);
			Assert.Equal(1f, Time.timeScale);
			TimeScaleController.Pause(true);
			EngineLoop.Step(5);
			Assert.Equal(0f, Time.timeScale);
			Assert.True(SoundManager.isPaused);
			TimeScaleController.Pause(false);
			Assert.Equal(1f, Time.timeScale);
		}
	}
}
