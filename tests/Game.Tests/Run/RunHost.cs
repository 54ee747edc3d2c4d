using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

namespace Game.Tests
{
	/// <summary>
	/// The host's part for a run: the objects the first scene holds (GameController, the camera with
	/// its CameraController, and what GameController.LoadCoreDependencies makes: loading screen with
	/// its progress board, minimap cameras, mouse cursor), the UI prefabs LoadSecondaryDependencies
	/// instantiates (character select, stage title, compass), and the room prefabs
	/// (Assets/Data/Rooms/Prefabs/&lt;name&gt;.prefab) that Room.Load instantiates: a Room whose type and
	/// element come from RoomDB.json, its tile grid loaded from Assets/Data/Rooms/TMX/&lt;name&gt;, and
	/// its "Enemies" and "Interactables" children (the exit handler in the exit room, the portal's
	/// spawn and exit points in the store and misc rooms, the item store's merchant).
	///
	/// The program's other prefabs (the pooled effects) are BootHost's, the enemies RunEnemies'.
	///
	/// Use: RunHost.Begin(scene) in place of Host.Begin(), then PlayerHost.Spawn() for a player.
	/// </summary>
	public static class RunHost
	{
		public const string RoomTmxFolder = "Assets/Data/Rooms/TMX/";
		public const string ExitPortalPath = "Assets/Prefabs/Environment/ExitPortal.prefab";

		/// <summary>The prefabs built here (and in RunEnemies), registered again on each Begin.</summary>
		private static readonly Dictionary<string, UnityEngine.Object> prefabs = new Dictionary<string, UnityEngine.Object>();

		/// <summary>
		/// A fresh engine in the given scene with a player's setup (PlayerHost.Begin), the game's
		/// run statics as at a program start, and a GameController stepped through its Awake.
		/// </summary>
		public static GameController Begin(string sceneName = "TitleScreen")
		{
			ResetPools();
			PlayerHost.Begin(sceneName);
			ResetStatics();
			// The program's own prefabs (the effects GameController's loaders pool), then the run's.
			BootHost.RegisterPrefabs();
			RegisterPrefabs();

			// Main Camera (the scene's): CameraController with the parts its Awake reads.
			GameObject cam = Camera.main.gameObject;
			cam.AddComponent<Blur>();
			cam.AddComponent<ColorCorrectionCurves>();
			cam.AddComponent<Movement>();
			Child(cam, "CameraHurtEffect").AddComponent<CameraHurtEffect>();
			Child(cam, "CameraWorldPosition");
			cam.AddComponent<CameraController>();

			// GameController.LoadCoreDependencies (the input controller, sound manager and the player's
			// UI parts are PlayerHost's): the loading screen, the minimaps and the mouse cursor.
			TextManager.SetLanguage(GameDataManager.gameSettings.chaosLang);
			GameController.loadingScreen = Spawn<LoadingScreen>("Assets/Prefabs/UI/LoadingScreen.prefab", "LoadingScreen");
			GameController.minimap = Spawn<Minimap>("Assets/Prefabs/Environment/MinimapCamera.prefab", "MinimapCamera");
			GameController.minimapFullscreen = Spawn<MinimapFullscreen>("Assets/Prefabs/Environment/MinimapFullscreenCamera.prefab", "MinimapFullscreenCamera");
			GameController.mouseCursor = Spawn<ChaosMouseCursor>("Assets/Prefabs/UI/ChaosMouseCursor.prefab", "MouseCursor");
			GameController.coreDependenciesLoaded = true;
			// GameUI's death summary keeps the run's moments, which a run's start resets.
			GameObject moments = new GameObject("Moments", typeof(Image));
			Child(moments, "MomentsViewer1").AddComponent<RawImage>();
			Child(moments, "MomentsViewer2").AddComponent<RawImage>();
			moments.AddComponent<MomentsManager>();
			UnityEngine.Object.DontDestroyOnLoad(moments);

			GameController controller = Host.Make<GameController>("GameController");
			EngineLoop.Step(2);
			return controller;
		}

		/// <summary>
		/// PoolManager's pools: a program start has none (a test before may have made them of blank
		/// prefabs, which a pool keeps).
		/// </summary>
		private static void ResetPools()
		{
			foreach (string pools in new[] { "namedPools", "typePools" })
			{
				System.Reflection.FieldInfo field = typeof(PoolManager).GetField(pools, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
				field.SetValue(null, Activator.CreateInstance(field.FieldType));
			}
		}

		/// <summary>The statics of a program start that a test before may have changed.</summary>
		private static void ResetStatics()
		{
			GameController.queuedLevelName = string.Empty;
			GameController.curSkipLevelLoadFrame = 0;
			GameController.stageCount = 0;
			GameController.tierCount = 0;
			GameController.baseDifficulty = 0;
			GameController.levelNameList = new List<string> { "Ice", "Earth", "Fire" };
			GameController.currentLevelName = string.Empty;
			GameController.pvp = false;
			GameController.resetCameraOnLoadLevel = true;
			GameController.coreDependenciesLoaded = false;
			GameController.secondaryDependenciesLoaded = false;
			GameController.effectsPoolsLoaded = false;
			GameController.cameraController = null;
			GameController.characterSelectUI = null;
			GameController.stageTitleUI = null;
			GameController.compass = null;
			GameController.levelSummary = null;
			GameController.overlayEffects = null;
			GameController.unlockNotifier = null;
			GameController.debugMenu = null;
			GameController.levelLoadEventHandlers = null;
			GameController.runResetEventHandlers = null;
			LevelGenerator.levelGeneratedEventHandlers = null;
			ExitRoomEventHandler.floorClearedHandlers = null;
			MinimapSection.minimapRevealEventHandlers = null;
			MinimapSection.MinimapSections.Clear();
			CompassIndicatorTrigger.Triggers.Clear();
			LoadingScreen.loading = false;
			Level.resetUsedRooms = true;
			Level.LoadedRoomDict.Clear();
			Level.element = ElementType.Neutral;
			Level.tileSetName = string.Empty;
			Enemy.GlobalHealthAddMod.modValue = 0;
			CharacterSelectUI.P1CharacterSelectUI = null;
			CharacterSelectUI.P2CharacterSelectUI = null;

			// The prefabs the game loads once and keeps (another test may have had others registered).
			Enemy._enemyPrefabObjects = null;
			CompassIndicatorTrigger._compassIndicatorTriggerPrefab = null;
			foreach ((Type type, string field) in new[] { (typeof(SurvivalRoom), "prefab"), (typeof(SurvivalRoom), "horGatePrefab"),
				(typeof(SurvivalRoom), "vertGatePrefab"), (typeof(EnemyFactory), "prefab"), (typeof(TreasureChest), "prefab"),
				(typeof(Card), "prefab"), (typeof(global::Portal), "prefab"), (typeof(MultiCard), "_prefab"), (typeof(Arcana), "_prefab"), (typeof(GameProgressBoard), "_gamePiecePrefab") })
			{
				type.GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static).SetValue(null, null);
			}
		}

		// ---- Prefabs --------------------------------------------------------------------------

		/// <summary>
		/// Registers the prefabs (again, should another test have registered others at their paths),
		/// building them the first time.
		/// </summary>
		private static void RegisterPrefabs()
		{
			if (prefabs.Count == 0)
			{
				BuildPrefabs();
				RunEnemies.BuildPrefabs();
			}
			foreach (KeyValuePair<string, UnityEngine.Object> pair in prefabs)
			{
				AssetBundle.RegisterAsset(pair.Key, pair.Value);
			}
		}

		/// <summary>A prefab holding the given components, kept at that path.</summary>
		internal static GameObject Prefab(string assetPath, params Type[] components)
		{
			GameObject prefab = Host.Prefab(assetPath, components);
			prefabs[assetPath] = prefab;
			return prefab;
		}

		/// <summary>A prefab built otherwise, kept at that path.</summary>
		internal static void Keep(string assetPath, UnityEngine.Object prefab)
		{
			AssetBundle.RegisterAsset(assetPath, prefab);
			prefabs[assetPath] = prefab;
		}

		private static void BuildPrefabs()
		{
			// LoadingScreen.prefab: the screen, its texts and the game progress board.
			GameObject loading = Prefab("Assets/Prefabs/UI/LoadingScreen.prefab", typeof(Canvas));
			PlayerHost.Node(loading, "Background", typeof(Image));
			PlayerHost.Node(loading, "PromptText", typeof(Text));
			PlayerHost.Node(loading, "ProgressText", typeof(Text));
			ProgressBoard(PlayerHost.Node(loading, "GameProgressBoard"));
			loading.AddComponent<LoadingScreen>();

			GameObject piece = Prefab("Assets/Prefabs/UI/PlayerGamePiece.prefab", typeof(RectTransform), typeof(Animator));
			PlayerHost.Node(piece, "PlayerPieceBase/PlayerImage", typeof(Image));
			PlayerHost.Node(piece, "PlayerPieceBase/CrownImage", typeof(Image));

			// The two minimap cameras: a camera with the texts of its canvas.
			MinimapCamera<Minimap>("Assets/Prefabs/Environment/MinimapCamera.prefab");
			MinimapCamera<MinimapFullscreen>("Assets/Prefabs/Environment/MinimapFullscreenCamera.prefab");

			GameObject cursor = Prefab("Assets/Prefabs/UI/ChaosMouseCursor.prefab");
			PlayerHost.Node(cursor, "Cursor", typeof(Image));
			cursor.AddComponent<ChaosMouseCursor>();

			// LoadSecondaryDependencies' UI: character select, stage title, compass.
			Prefab("Assets/Prefabs/UI/CharacterSelectUI.prefab", typeof(Canvas), typeof(CharacterSelectUI));
			GameObject title = Prefab("Assets/Prefabs/UI/StageTitleUI.prefab", typeof(Canvas), typeof(Animator));
			StageTitleUI titleUI = title.AddComponent<StageTitleUI>();
			titleUI.stageTitleOutline = PlayerHost.Node(title, "StageTitle", typeof(Text), typeof(Outline)).GetComponent<Outline>();
			titleUI.underlineOutline = PlayerHost.Node(title, "Underline", typeof(Image), typeof(Outline)).GetComponent<Outline>();
			titleUI.numberText = PlayerHost.Node(title, "NumberText", typeof(Text)).GetComponent<Text>();
			titleUI.anim = title.GetComponent<Animator>();
			titleUI.canvas = title.GetComponent<Canvas>();
			Prefab("Assets/Prefabs/UI/Compass.prefab", typeof(RectTransform), typeof(Compass));

			// The minimap's marker for points of interest.
			GameObject trigger = Prefab("Assets/Prefabs/UI/CompassIndicatorTrigger.prefab", typeof(SpriteRenderer), typeof(BoxCollider2D));
			trigger.GetComponent<BoxCollider2D>().isTrigger = true;
			CompassIndicatorTrigger indicator = trigger.AddComponent<CompassIndicatorTrigger>();
			var icons = new List<MinimapIcon>();
			foreach (Compass.CompassIndicatorType type in Enum.GetValues(typeof(Compass.CompassIndicatorType)))
			{
				icons.Add(new MinimapIcon { indicatorType = type, minimapSprite = new Sprite() });
			}
			indicator.minimapIcons = icons.ToArray();

			// The exit portal (ExitRoomEventHandler's, BossRoomEventHandler's): its loader on a trigger.
			GameObject portal = Prefab(ExitPortalPath, typeof(Animator), typeof(ExitPortal));
			GameObject portalLoader = PlayerHost.Node(portal, "NextLevelLoader", typeof(BoxCollider2D));
			portalLoader.GetComponent<BoxCollider2D>().isTrigger = true;
			portalLoader.GetComponent<BoxCollider2D>().size = new Vector2(2f, 2f);
			portalLoader.AddComponent<NextLevelLoader>().nextLevelName = string.Empty;

			// What the exit room's wave and rewards use besides the program's effects: the survival
			// room's gates and the chest.
			foreach (string gate in new[] { "HorGateUnit", "VertGateUnit" })
			{
				GameObject unit = Prefab("Assets/Prefabs/Environment/" + gate + ".prefab");
				foreach (string side in new[] { "North", "South", "East", "West" })
				{
					PlayerHost.Node(unit, side + "Collider", typeof(BoxCollider2D)).SetActive(false);
				}
			}
			Prefab("Assets/Prefabs/Environment/Destructibles/TreasureChest.prefab", typeof(Animator), typeof(BoxCollider2D), typeof(TreasureChest));
			// The portals it opens to the shops, and the item store merchant's stands.
			GameObject shopPortal = Prefab("Assets/Prefabs/Environment/Portal.prefab");
			WorldHost.PortalParts(shopPortal);
			shopPortal.AddComponent<global::Portal>();
			Keep("Assets/Prefabs/Items/ItemStoreItem.prefab", ItemsHost.StandPrefab<ItemStoreItem>());
			Keep("Assets/Prefabs/Items/HealStoreItem.prefab", ItemsHost.StandPrefab<HealStoreItem>());

			RegisterRooms();
		}

		private static void MinimapCamera<T>(string path) where T : Component
		{
			GameObject map = Prefab(path, typeof(Camera));
			PlayerHost.Node(map, "TransparentBGCanvas/RevealPercentage", typeof(Text));
			PlayerHost.Node(map, "TransparentBGCanvas/FloorIndicator", typeof(Text));
			PlayerHost.Node(map, "TransparentBGCanvas/EnemyIndicator", typeof(Text));
			PlayerHost.Node(map, "TransparentBGCanvas/EnemyIndicator/Skulls", typeof(RectTransform));
			map.AddComponent<T>();
		}

		/// <summary>
		/// The board's serialized references: a circle (RectTransform) and a dimmer (Image) for each
		/// stage of each tier, the start and the final boss, and a board position per tier.
		/// </summary>
		private static void ProgressBoard(GameObject board)
		{
			GameProgressBoard b = board.AddComponent<GameProgressBoard>();
			RectTransform Circle(string name) { return (RectTransform)PlayerHost.Node(board, name, typeof(RectTransform)).transform; }
			Image Dimmer(string name) { return PlayerHost.Node(board, name + "/Dimmer", typeof(Image)).GetComponent<Image>(); }
			b.iceLevel0 = Circle("IceLevel0"); b.iceLevel0Dimmer = Dimmer("IceLevel0");
			b.iceLevel1 = Circle("IceLevel1"); b.iceLevel1Dimmer = Dimmer("IceLevel1");
			b.iceBossCircle = Circle("IceBoss"); b.iceBossDimmer = Dimmer("IceBoss");
			b.earthLevel0 = Circle("EarthLevel0"); b.earthLevel0Dimmer = Dimmer("EarthLevel0");
			b.earthLevel1 = Circle("EarthLevel1"); b.earthLevel1Dimmer = Dimmer("EarthLevel1");
			b.earthBossCircle = Circle("EarthBoss"); b.earthBossDimmer = Dimmer("EarthBoss");
			b.fireLevel0 = Circle("FireLevel0"); b.fireLevel0Dimmer = Dimmer("FireLevel0");
			b.fireLevel1 = Circle("FireLevel1"); b.fireLevel1Dimmer = Dimmer("FireLevel1");
			b.fireBossCircle = Circle("FireBoss"); b.fireBossDimmer = Dimmer("FireBoss");
			b.startCircle = Circle("Start"); b.startCircleDimmer = Dimmer("Start");
			b.finalBossCircle = Circle("FinalBoss"); b.finalBossDimmer = Dimmer("FinalBoss");
			b.stagePositions = new[] { new Vector2(-200f, 0f), new Vector2(0f, 0f), new Vector2(200f, 0f) };
		}

		/// <summary>A room prefab for each room of RoomDB.json.</summary>
		private static void RegisterRooms()
		{
			foreach (RoomStub stub in RoomStub.LoadAll())
			{
				GameObject root = AssetBundle.CreatePrefab(stub.name);
				PlayerHost.Node(root, "Enemies");
				PlayerHost.Node(root, "Interactables");
				switch (stub.type)
				{
					case RoomType.Exit:
						PlayerHost.Node(root, "Enemies/ExitRoomEventHandler", typeof(ExitRoomEventHandler)).transform.localPosition = new Vector3(8f, -8f, 0f);
						GameObject circle = PlayerHost.Node(root, "Interactables/MiniBossActivationCircle", typeof(Animator), typeof(BoxCollider2D));
						circle.transform.localPosition = new Vector3(8f, -8f, 0f);
						circle.GetComponent<BoxCollider2D>().isTrigger = true;
						circle.GetComponent<BoxCollider2D>().size = new Vector2(2f, 2f);
						PlayerHost.Node(circle, "AuraEmitterFG", typeof(ParticleSystem));
						PlayerHost.Node(circle, "AuraEmitterBG", typeof(ParticleSystem));
						for (int i = 0; i < EnemyCounterBar.maxSkulls; i++)
						{
							PlayerHost.Node(circle, "Skulls/Skull" + i, typeof(SpriteRenderer));
						}
						circle.AddComponent<MiniBossActivationCircle>();
						GameObject altar = PlayerHost.Node(root, "Interactables/MiniBossAltar", typeof(Animator));
						for (int i = 0; i < EnemyCounterBar.maxSkulls; i++)
						{
							PlayerHost.Node(altar, "Skulls/Skull" + i + "/Sprite", typeof(SpriteRenderer));
							PlayerHost.Node(altar, "Skulls/Skull" + i + "/Light", typeof(Light));
						}
						altar.AddComponent<MiniBossAltar>().skullSprites = new[] { new Sprite { name = "SkullLit" }, new Sprite { name = "SkullDark" } };
						break;
					case RoomType.ItemStore:
					case RoomType.SkillStore:
					case RoomType.Misc:
						PlayerHost.Node(root, "Interactables/Portal/Spawn").transform.localPosition = new Vector3(8f, -10f, 0f);
						PlayerHost.Node(root, "Interactables/Portal/Exit").transform.localPosition = new Vector3(8f, -12f, 0f);
						break;
				}
				if (stub.type == RoomType.ItemStore)
				{
					GameObject merchant = PlayerHost.Node(root, "Interactables/ItemMerchant");
					merchant.transform.localPosition = new Vector3(8f, -6f, 0f);
					PlayerHost.Node(merchant, "Merchant", typeof(Animator), typeof(global::Npc));
					merchant.AddComponent<ItemMerchant>();
				}
				Room room = root.AddComponent<Room>();
				room.name = stub.name;
				room.type = stub.type;
				room.element = stub.element;
				room.tmxPath = RoomTmxFolder + stub.name;
				room.LoadTMXFile(room.tmxPath);
				Keep(Room.prefabPath + stub.name + ".prefab", root);
			}
		}

		// ---- Scene objects ----------------------------------------------------------------------

		/// <summary>
		/// The player prefab's minimap revealer: a trigger round the player, named as the minimap's
		/// sections and markers look for it.
		/// </summary>
		public static void AddMinimapRevealer(global::Player player)
		{
			if (player.transform.Find("AllyMinimapRevealer") != null)
			{
				return;
			}
			GameObject revealer = Child(player.gameObject, "AllyMinimapRevealer");
			CircleCollider2D circle = revealer.AddComponent<CircleCollider2D>();
			circle.isTrigger = true;
			circle.radius = 6f;
		}

		/// <summary>The hub's exit to the given tier, stepped until the floor is generated and its loading screen gone.</summary>
		public static void LoadFloor(string tier)
		{
			bool generated = false;
			LevelGenerator.LevelGeneratedEventHandler done = () => generated = true;
			LevelGenerator.levelGeneratedEventHandlers += done;
			GameController.LoadLevel(tier);
			EngineLoop.RunUntil(() => generated && !LoadingScreen.loading, 900);
			LevelGenerator.levelGeneratedEventHandlers -= done;
			EngineLoop.Step(2);
		}

		/// <summary>Steps frames until the named scene is the active one.</summary>
		public static bool RunUntilScene(string sceneName, int maxFrames = 600)
		{
			return EngineLoop.RunUntil(() => SceneManager.GetActiveScene().name == sceneName, maxFrames);
		}

		/// <summary>
		/// Steps until the player is resumed after a level's load, then until a floor's exit portal
		/// (as the exit room or a boss room opens it) at the player's feet shows its prompt, and
		/// presses Interact on it.
		/// </summary>
		public static ExitPortal TakeExitPortal(global::Player player)
		{
			EngineLoop.RunUntil(() => player.IsAvailable && !LoadingScreen.loading, 300);
			ExitPortal portal = UnityEngine.Object.Instantiate(ChaosBundle.Get(ExitPortalPath), player.transform.position, Quaternion.identity).GetComponent<ExitPortal>();
			EngineLoop.Step(3);
			HubHost.Press(KeyCode.F);
			return portal;
		}

		/// <summary>
		/// A scene's exit (a NextLevelLoader on a trigger) at the player's feet, to the given level
		/// (empty: the loader works it out); the player presses Interact on it once it shows its
		/// prompt. Steps until the player is resumed first (a level's load pauses them).
		/// </summary>
		public static NextLevelLoader TakeExit(string nextLevelName, global::Player player)
		{
			EngineLoop.RunUntil(() => player.IsAvailable && !LoadingScreen.loading, 300);
			GameObject exit = new GameObject("NextLevelLoader");
			exit.transform.position = player.transform.position;
			exit.AddComponent<BoxCollider2D>().isTrigger = true;
			exit.GetComponent<BoxCollider2D>().size = new Vector2(2f, 2f);
			NextLevelLoader loader = exit.AddComponent<NextLevelLoader>();
			loader.nextLevelName = nextLevelName;
			EngineLoop.Step(3);
			HubHost.Press(KeyCode.F);
			return loader;
		}

		/// <summary>The registered prefab instantiated and named as LoadCoreDependencies does.</summary>
		private static T Spawn<T>(string path, string name) where T : Component
		{
			GameObject obj = UnityEngine.Object.Instantiate(ChaosBundle.Get(path));
			obj.name = name;
			return obj.GetComponent<T>();
		}

		/// <summary>A scene child of the given object.</summary>
		public static GameObject Child(GameObject parent, string name)
		{
			var go = new GameObject(name);
			go.transform.SetParent(parent.transform, false);
			return go;
		}
	}
}
