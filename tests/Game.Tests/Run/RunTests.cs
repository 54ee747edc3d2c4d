using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	/// <summary>A run: starting it, generating its floors, the floor exit and the stage order.</summary>
	public class RunTests
	{
		[Fact]
		public void J16_StartARunTierOrderAndDifficulty()
		{
			RunHost.Begin("TitleScreen");
			GameDataManager.gameData.tutorialCleared = true;
			GameController.totalTime = 99f;

			// Title "1 Player": the run's stats are cleared and the player room loads, which resets
			// the run and shuffles the tier order.
			MenuHost.TitleScreen().StartGame();
			Assert.True(RunHost.RunUntilScene("PlayerRoom"));
			Assert.Equal(0f, GameController.totalTime);
			List<string> order = new List<string>(GameController.levelNameList);
			Assert.Equal(new[] { "Earth", "Fire", "Ice" }, order.OrderBy(n => n));

			// The loading screen's board lays the tiers out in that order.
			GameProgressBoard board = GameController.loadingScreen.gameProgressBoard;
			Assert.Equal(order.Select(n => board.transform.Find(n + "Boss")), board.bossesInOrder);

			// The player room's exit leads to the hub, the hub's to the first tier.
			global::Player player = PlayerHost.Spawn();
			RunHost.TakeExit("Hub", player);
			Assert.True(RunHost.RunUntilScene("Hub"));
			RunHost.TakeExit(string.Empty, player);
			Assert.True(RunHost.RunUntilScene(order[0]));

			// Stage 1 of tier 0 at difficulty 0: enemy health -10 (20 a step less 10), gold at its solo
			// rate (no co-op modifier), the tier's element, and the run's records begun with the
			// player's start loadout.
			Assert.Equal(1, GameController.stageCount);
			Assert.Equal(0, GameController.CurrentDifficulty);
			Assert.Equal(-10f, Enemy.GlobalHealthAddMod.modValue);
			Assert.Equal(order[0], GameController.lastTierName);
			Assert.Equal(-1, LootManager.GlobalGoldModifier.GetModIndex("CoopGoldMod"));
			Assert.Equal(new Dictionary<string, ElementType> { { "Ice", ElementType.Water }, { "Earth", ElementType.Earth }, { "Fire", ElementType.Fire } }[order[0]], Level.element);
			Assert.Equal(new[] { 0 }, RunData.prdDict.Keys);
			Assert.Same(player, GameController.activePlayers.Single());
		}

		[Fact]
		public void J17_GenerateAFloorProcedurally()
		{
			RunHost.Begin("Hub");
			global::Player player = PlayerHost.Spawn();
			int generated = 0;
			LevelGenerator.levelGeneratedEventHandlers += () => generated++;

			// The hub's exit loads a tier: the scene's load starts the generator.
			GameController.LoadLevel("Ice");
			Assert.True(EngineLoop.RunUntil(() => generated > 0, 600));
			Assert.Equal(1, generated);
			Assert.Equal("Ice", SceneManager.GetActiveScene().name);

			// The architect's rooms from the room list, one of each fixed kind, instantiated from their
			// prefabs under the level's container.
			List<Room> rooms = Level.GridRoomTupleList.Select(t => t.Second).ToList();
			HashSet<string> listed = new HashSet<string>(RoomStub.LoadAll().Select(s => s.name));
			Assert.All(rooms, r => Assert.Contains(r.name, listed));
			foreach (RoomType type in new[] { RoomType.Start, RoomType.Exit, RoomType.ItemStore, RoomType.SkillStore, RoomType.Misc })
			{
				Assert.Single(rooms, r => r.type == type);
			}
			Assert.All(rooms, r => Assert.Same(Level.levelContainer, r.transform.parent.parent));
			Assert.NotEmpty(Level.GridHallTupleList);

			// The exit and the store portals are recorded from the rooms' children.
			Room exit = rooms.Single(r => r.type == RoomType.Exit);
			Assert.Equal((Vector2)exit.transform.Find("Enemies/ExitRoomEventHandler").position, Level.exitPosition);
			Room itemStore = rooms.Single(r => r.type == RoomType.ItemStore);
			Assert.Equal((Vector2)itemStore.transform.Find("Interactables/Portal/Spawn").position, Level.itemStorePortalInPosition);

			// The floor: the start room's tiles on the 512-square grid, walls, meshes, checkpoints, the
			// minimap's sections, the pathfinder's nodes and the enemies placed.
			Assert.Equal(512, Level.tileGrid.RowCount);
			Assert.Equal(Tile.TerrainType.Floor, Level.tileGrid[(int)-Level.startPosition.y, (int)Level.startPosition.x].terrain);
			Assert.NotEqual(0, Level.levelContainer.Find("Colliders/Walls").childCount);
			Assert.NotEqual(0, Level.levelContainer.Find("Colliders/Checkpoints").childCount);
			Assert.True(Minimap.sectionCount > 0);
			Assert.Equal(Minimap.sectionCount, Level.levelContainer.Find("Meshes/Minimap").childCount);
			Assert.NotEmpty(Pathfinder.nodeMap);
			Assert.True(Level.totalEnemyCount > 0);

			// The player stands at the start, which is also the checkpoint; the loading screen then
			// fades, the player resumes and the stage is announced.
			Assert.Equal((Vector3)Level.startPosition, player.transform.position);
			Assert.Equal(Level.startPosition, (Vector2)player.lastCheckpoint);
			Assert.True(EngineLoop.RunUntil(() => !LoadingScreen.loading, 120));
			EngineLoop.Step(2);
			Assert.Equal("Idle", player.fsm.currentStateName);
			Assert.Equal(GameController.stageTitle, StageTitleUI.stageTitle);
		}

		[Fact]
		public void J18_StageProgression()
		{
			RunHost.Begin("Hub");
			global::Player player = PlayerHost.Spawn();
			string tier0 = GameController.levelNameList[0];
			string tier1 = GameController.levelNameList[1];
			RunHost.TakeExit(string.Empty, player);
			Assert.True(RunHost.RunUntilScene(tier0));

			// A floor's exit portal leads to the tier's second stage...
			RunHost.TakeExitPortal(player);
			Assert.True(EngineLoop.RunUntil(() => GameController.stageCount == 2 && !LoadingScreen.loading, 900));
			Assert.Equal(tier0, SceneManager.GetActiveScene().name);
			EngineLoop.Step(2);
			Assert.Equal(TextManager.GetUIText("gameController-stageTitle") + " 1-2", StageTitleUI.stageTitle);

			// ...then to the tier's boss level...
			RunHost.TakeExitPortal(player);
			Assert.True(RunHost.RunUntilScene(GameController.bossLevelNameDict[tier0]));

			// ...whose portal opens the next tier at its first stage, one step harder.
			RunHost.TakeExitPortal(player);
			Assert.True(RunHost.RunUntilScene(tier1));
			Assert.Equal(1, GameController.tierCount);
			Assert.Equal(1, GameController.stageCount);
			Assert.Equal(10f, Enemy.GlobalHealthAddMod.modValue);
		}

		[Fact]
		public void LastBossLeadsToTheFinalBossThenTheEnding()
		{
			RunHost.Begin("Hub");
			global::Player player = PlayerHost.Spawn();
			string tier2 = GameController.levelNameList[2];
			GameController.tierCount = 2;
			GameController.LoadLevel(GameController.bossLevelNameDict[tier2]);
			Assert.True(RunHost.RunUntilScene(GameController.bossLevelNameDict[tier2]));

			RunHost.TakeExitPortal(player);
			Assert.True(RunHost.RunUntilScene("FinalBossLevel"));
			Assert.Equal(3, GameController.tierCount);
			// Difficulty 3 and over caps the enemies' health bonus at 50.
			Assert.Equal(50f, Enemy.GlobalHealthAddMod.modValue);

			RunHost.TakeExitPortal(player);
			Assert.True(RunHost.RunUntilScene("Ending"));
			Assert.Equal(4, GameController.tierCount);
		}

		[Fact]
		public void J39_MinimapFullScreenMapAndCompass()
		{
			RunHost.Begin("Hub");
			global::Player player = PlayerHost.Spawn();
			RunHost.AddMinimapRevealer(player);
			RunHost.LoadFloor("Ice");
			Text revealText = GameController.minimap.transform.Find("TransparentBGCanvas/RevealPercentage").GetComponent<Text>();

			// The corner map is on in a tier; the sections round the start are revealed as the player
			// stands there, the rest stay hidden.
			Assert.True(GameController.minimap.IsActive());
			int revealedAtStart = Minimap.revealedSectionCount;
			Assert.InRange(revealedAtStart, 1, Minimap.sectionCount - 1);
			Assert.Equal(revealedAtStart, MinimapSection.MinimapSections.Count(s => s.GetComponent<MeshRenderer>().enabled));
			Assert.Equal(Minimap.RevealedPercentage, revealText.text);

			// Walking to the exit reveals more of the map and finds the exit's marker.
			CompassIndicatorTrigger exitMarker = CompassIndicatorTrigger.Triggers.Single(t => t != null && t.indicatorType == Compass.CompassIndicatorType.Exit);
			Assert.False(exitMarker.revealed);
			player.transform.position = exitMarker.transform.position;
			EngineLoop.Step(3);
			Assert.True(exitMarker.revealed);
			Assert.True(Minimap.revealedSectionCount > revealedAtStart);

			// Back at the start, the compass points at the exit.
			player.transform.position = Level.startPosition;
			EngineLoop.RunFor(2f);
			Image arrow = GameController.compass.transform.Find("Exit").GetComponent<Image>();
			Assert.True(arrow.enabled);
			Vector2 toExit = ((Vector2)exitMarker.transform.position - (Vector2)GameController.cameraController.transform.position).normalized;
			Assert.True(Vector2.Distance(toExit * GameController.compass.edgeRadius, arrow.rectTransform.anchoredPosition) < 1f);

			// Map opens the full-screen map over the corner map and the compass, and closes it again.
			HubHost.Press(KeyCode.M);
			Assert.True(GameController.minimapFullscreen.IsActive);
			Assert.False(GameController.minimap.IsActive());
			Assert.False(GameController.compass.gameObject.activeSelf);
			HubHost.Press(KeyCode.M);
			Assert.False(GameController.minimapFullscreen.IsActive);
			Assert.True(GameController.minimap.IsActive());
			Assert.True(GameController.compass.gameObject.activeSelf);
		}

		[Fact]
		public void J29_FloorExitMiniBossWaveAndRewards()
		{
			RunHost.Begin("Hub");
			global::Player player = PlayerHost.Spawn();
			RunHost.AddMinimapRevealer(player);
			RunHost.LoadFloor("Ice");
			int cleared = 0;
			ExitRoomEventHandler.floorClearedHandlers += () => cleared++;

			// The player looks into the item store, at its merchant's stands, and not the others.
			Room itemStore = Level.GridRoomTupleList.Select(t => t.Second).Single(r => r.type == RoomType.ItemStore);
			player.transform.position = itemStore.GetComponentInChildren<ItemStoreItem>().transform.position;
			EngineLoop.Step(3);

			// Then steps onto the exit room's altar circle, which finds the exit, and presses Interact.
			Room exitRoom = Level.GridRoomTupleList.Select(t => t.Second).Single(r => r.type == RoomType.Exit);
			Transform circle = exitRoom.transform.Find("Interactables/MiniBossActivationCircle");
			player.transform.position = circle.position;
			EngineLoop.Step(3);
			HubHost.Press(KeyCode.F);

			// The altar breaks first (its skulls flash, then its break plays through); the circle
			// hides only after that.
			MiniBossAltar altar = exitRoom.GetComponentInChildren<MiniBossAltar>();
			Animator circleAnim = circle.GetComponent<Animator>();
			Assert.True(EngineLoop.RunUntil(() => altar.breakAnimStarted, 300));
			Assert.False(circleAnim.GetCurrentAnimatorStateInfo(0).IsName("Hide"));
			Assert.True(EngineLoop.RunUntil(() => circleAnim.GetCurrentAnimatorStateInfo(0).IsName("Hide"), 300));
			Assert.True(altar.anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f);

			// The wave: a survival room in the exit room with a factory per enemy, led by a "Super"
			// one; with no floor enemy defeated it is the hardest wave (six).
			SurvivalRoom wave = exitRoom.GetComponentInChildren<SurvivalRoom>();
			Assert.NotNull(wave);
			EnemyFactory[] factories = wave.GetComponentsInChildren<EnemyFactory>();
			Assert.Equal(6, factories.Length);
			Assert.StartsWith("Super", factories[0].enemyPrefabKey);
			Assert.True(EngineLoop.RunUntil(() => factories.All(f => f.spawnedEnemies.Count == 1), 600));
			Assert.Equal(0, cleared);

			// The player defeats them all: the floor is cleared, a victory is announced, then the mini-boss
			// chest and the exit portal appear.
			foreach (EnemyFactory factory in factories)
			{
				Enemy enemy = factory.spawnedEnemies[0];
				Assert.True(EngineLoop.RunUntil(() => GameController.enemies.Contains(enemy.gameObject), 300));
				enemy.health.TakeDamage(new AttackInfo { skillID = "Test", damage = 9999 }, player);
			}
			Assert.True(EngineLoop.RunUntil(() => cleared == 1, 600));
			Assert.True(wave.roomCleared);
			// (The clear freezes time a moment, then the victory banner, the chest and, three seconds
			// on, the portal come.)
			Assert.True(EngineLoop.RunUntil(() => Object.FindObjectOfType<ExitPortal>() != null, 600));
			Assert.Equal(TextManager.GetUIText("exitRoom-victory"), StageTitleUI.stageTitle);
			Assert.Equal("TreasureChestMiniBoss", exitRoom.GetComponentInChildren<TreasureChest>().lootTableName);
			ExitPortal portal = Object.FindObjectOfType<ExitPortal>();
			Assert.Equal(exitRoom.transform.Find("Enemies/ExitRoomEventHandler").position, portal.transform.position);
			Assert.Equal(1, cleared);

			// Beside it, a portal to the item store alone (with its way back in the store); taking it
			// lands the player at the store's spawn point.
			global::Portal[] portals = Object.FindObjectsOfType<global::Portal>();
			Assert.Equal(2, portals.Length);
			global::Portal toStore = portals.Single(p => (Vector2)p.targetLocation == Level.itemStorePortalOutPosition);
			player.transform.position = toStore.transform.position;
			Assert.True(EngineLoop.RunUntil(() => (Vector2)player.transform.position == Level.itemStorePortalInPosition, 120));
			Assert.Equal(itemStore.name, Level.tileGrid[(int)-player.transform.position.y, (int)player.transform.position.x].roomStub.name);
		}

		[Fact]
		public void AnExitWaveResetByDeathSpawnsNothingUntilStartedAgain()
		{
			RunHost.Begin("Hub");
			global::Player player = PlayerHost.Spawn();
			RunHost.LoadFloor("Ice");
			Assert.True(player.inventory.AddItem(ResurrectRing.staticID));
			Room exitRoom = Level.GridRoomTupleList.Select(t => t.Second).Single(r => r.type == RoomType.Exit);
			player.transform.position = exitRoom.transform.Find("Interactables/MiniBossActivationCircle").position;
			EngineLoop.Step(3);
			HubHost.Press(KeyCode.F);
			EnemyFactory[] factories = exitRoom.GetComponentInChildren<SurvivalRoom>().GetComponentsInChildren<EnemyFactory>();
			Assert.True(EngineLoop.RunUntil(() => factories.All(f => f.spawnedEnemies.Count == 1), 600));

			// The player falls: the wave is reset, its enemies gone, and none comes back while the
			// player lies there.
			WorldHost.Wound(player, 10000);
			Assert.True(EngineLoop.RunUntil(() => factories.All(f => f.spawnedEnemies.Count == 0), 300));
			EngineLoop.RunFor(4f);
			Assert.All(factories, f => Assert.Empty(f.spawnedEnemies));

			// Up again with the relic, in the room: the wave starts over.
			Assert.True(EngineLoop.RunUntil(() => player.overheadPrompt.gameObject.activeSelf, 600));
			HubHost.Press(KeyCode.Space);
			Assert.True(EngineLoop.RunUntil(() => factories.All(f => f.spawnedEnemies.Count == 1), 600));
		}
	}
}
