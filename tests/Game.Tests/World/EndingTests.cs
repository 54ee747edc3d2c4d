using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	/// <summary>The end of the game: the ending room, the credits and the epilogue museum.</summary>
	public class EndingTests
	{
		[Fact]
		public void J36_EndingBossesWinRelicCreditsSummaryAndEpilogue()
		{
			WorldHost.Begin("FinalBossLevel");
			WorldHost.Controller();
			WorldHost.TitleUIs();
			// GameController.Awake signs in to the platform, whose stats answer at the next frames.
			GOGManager.Init();
			global::Player player = PlayerHost.Spawn();
			Assert.True(EngineLoop.RunUntil(() => GOGManager.statsLoaded, 30));
			RunData.Reset();
			RunData.InitRun();
			string startRelic = player.designatedItemID;
			GameController.tierCount = 3;
			GameController.totalTime = 20f * 60f + 5f;
			Epilogue museum = null;
			SceneManager.sceneLoaded += (scene, mode) =>
			{
				if (scene.name == "Ending") EndingScene();
				if (scene.name == "Credits") new GameObject("Credits").AddComponent<Animator>().gameObject.AddComponent<Credits>();
				if (scene.name == "Epilogue") museum = EpilogueScene();
			};

			// The final boss beaten in 20 minutes: on to the ending, a speed run.
			GameController.LoadLevel("Ending");
			Assert.True(EngineLoop.RunUntil(() => Application.loadedLevelName == "Ending", 30));
			Assert.Equal(20f * 60f + 5f, GameController.lastTotalTime);
			bool speedRun = false;
			uint when = 0;
			Galaxy.Api.GalaxyInstance.Stats().GetAchievement(GOGManager.achievementIDs[Achievement.SpeedRun], ref speedRun, ref when);
			Assert.True(speedRun);
			Assert.True(EngineLoop.RunUntil(() => !LoadingScreen.loading, 120));

			// The player walks up: the bosses appear and speak, the final boss gives the win relic.
			Transform bosses = GameObject.Find("EndingStage").transform.Find("BossNpcs");
			Assert.False(bosses.Find("FireBoss").gameObject.activeSelf);
			player.transform.position = new Vector3(0f, 5f, 0f);
			EngineLoop.Step(2);
			Assert.Equal("Paused", player.fsm.currentStateName);
			Assert.True(WorldHost.SkipDialog(() => player.fsm.currentStateName == "Idle"));
			Assert.False(GameUI.dialogManager.gameObject.activeSelf);
			Assert.True(bosses.Find("FireBoss").gameObject.activeSelf);
			Assert.True(bosses.Find("IceBoss").gameObject.activeSelf);
			Assert.True(bosses.Find("EarthBoss").gameObject.activeSelf);
			Assert.True(Item.IsUnlocked(PlayerWinItem.staticID));
			// A chaos arcana still locked is given too.
			Assert.Single(LootManager.chaosSkillList, id => player.skillsDict[id].isUnlocked);

			// Out through the exit: the credits, skipped, then the run's summary.
			var exit = new GameObject("NextLevelLoader");
			exit.transform.position = new Vector3(0f, -3f, 0f);
			exit.AddComponent<BoxCollider2D>().isTrigger = true;
			exit.AddComponent<NextLevelLoader>().nextLevelName = "Credits";
			player.transform.position = exit.transform.position;
			EngineLoop.Step(2);
			Press(KeyCode.F);
			Assert.True(EngineLoop.RunUntil(() => Application.loadedLevelName == "Credits", 60));
			EngineLoop.RunFor(2.5f);
			Press(KeyCode.Space);
			Transform confirm = GameUI.deathSummary.transform.Find("ButtonPrompts/Confirm");
			Assert.True(EngineLoop.RunUntil(() => confirm.gameObject.activeSelf, 600));
			Assert.False(GameUI.deathSummary.transform.Find("ButtonPrompts/Cancel").gameObject.activeSelf);
			EngineLoop.RunFor(0.2f);

			// Confirm: the epilogue's museum shows the winning run.
			Press(KeyCode.Space);
			Assert.True(EngineLoop.RunUntil(() => Application.loadedLevelName == "Epilogue", 60));
			EngineLoop.Step(2);
			Assert.Same(IconManager.GetItemIcon(startRelic), museum.relicSpriteTrans.GetComponent<SpriteRenderer>().sprite);
			Transform clock = museum.transform.Find("PlayerData/DigitalClock/Time");
			Assert.Equal("00", clock.Find("Hours").GetComponent<Text>().text);
			Assert.Equal("20", clock.Find("Minutes").GetComponent<Text>().text);
			Assert.Equal("05", clock.Find("Seconds").GetComponent<Text>().text);
			Assert.False(museum.otherDataTrans.gameObject.activeSelf);
		}

		[Fact]
		public void CreditsFromTheTitleAreSkippableAfterTwoSecondsBackToTheTitle()
		{
			WorldHost.Begin("TitleScreen");
			WorldHost.Controller();
			WorldHost.TitleUIs();
			SceneManager.sceneLoaded += (scene, mode) =>
			{
				if (scene.name == "Credits") new GameObject("Credits").AddComponent<Animator>().gameObject.AddComponent<Credits>();
			};
			// The title's Credits option.
			Credits.transitionToTitle = true;
			GameController.LoadLevel("Credits");
			Assert.True(EngineLoop.RunUntil(() => Application.loadedLevelName == "Credits", 30));

			// Too soon: a press is ignored.
			EngineLoop.RunFor(1f);
			Press(KeyCode.Space);
			EngineLoop.RunFor(1.5f);
			Assert.Equal("Credits", Application.loadedLevelName);

			// After two seconds a press skips them: fade to black, then the title screen.
			Press(KeyCode.Space);
			Assert.True(EngineLoop.RunUntil(() => Application.loadedLevelName == "TitleScreen", 120));
		}

		private static void Press(KeyCode key)
		{
			Input.SetKey(key, true);
			EngineLoop.Step(2);
			Input.SetKey(key, false);
		}

		/// <summary>The ending scene: the stage with the four bosses, the room's trigger and the win relic.</summary>
		private static void EndingScene()
		{
			var stage = new GameObject("EndingStage");
			foreach (string boss in new[] { "FinalBoss", "EarthBoss", "IceBoss", "FireBoss" })
			{
				GameObject npc = PlayerHost.Node(stage, "BossNpcs/" + boss);
				npc.transform.position = new Vector3(0f, 12f, 0f);
				if (boss == "IceBoss")
				{
					PlayerHost.Node(npc, "IceWheel", typeof(Animator));
				}
				npc.AddComponent<Animator>();
				npc.AddComponent<BossNpc>();
			}
			var room = new GameObject("EndingRoom");
			room.transform.position = new Vector3(0f, 5f, 0f);
			var trigger = room.AddComponent<BoxCollider2D>();
			trigger.isTrigger = true;
			trigger.size = new Vector2(4f, 2f);
			var item = new GameObject("PlayerWinItem");
			Transform itemSprite = PlayerHost.Node(item, "Sprite", typeof(SpriteRenderer)).transform;
			Animator itemAnim = item.AddComponent<Animator>();
			EndingRoomEventHandler handler = room.AddComponent<EndingRoomEventHandler>();
			handler.playerWinItemTrans = item.transform;
			handler.playerWinItemAnim = itemAnim;
			handler.playerWinItemSpriteTrans = itemSprite;
		}

		/// <summary>
		/// The epilogue scene: the museum of the run (its start outfit, relic and spells, the shop
		/// paintings, the spell and relic rooms, the partner's corner, the run's clock) and its worker.
		/// </summary>
		internal static Epilogue EpilogueScene()
		{
			var root = new GameObject("Epilogue");
			Transform Sprite(string path)
			{
				return PlayerHost.Node(root, path, typeof(SpriteRenderer)).transform;
			}
			SpriteRenderer[] Sprites(string path, int count)
			{
				var sprites = new SpriteRenderer[count];
				for (int i = 0; i < count; i++)
				{
					sprites[i] = Sprite(path + i + "/Sprite").GetComponent<SpriteRenderer>();
				}
				return sprites;
			}
			Sprite("StartOutfit").GetComponent<SpriteRenderer>().sharedMaterial = new Material();
			for (int i = 0; i < 12; i++)
			{
				Sprite("RelicRoom/Podium/Relic" + i + "/ItemIcon");
			}
			foreach (string unit in new[] { "Hours", "Minutes", "Seconds" })
			{
				PlayerHost.Node(root, "PlayerData/DigitalClock/Time/" + unit, typeof(Text));
			}
			var worker = new GameObject("MuseumWorker");
			worker.AddComponent<Animator>();
			Epilogue museum = root.AddComponent<Epilogue>();
			museum.outfitSpriteTrans = root.transform.Find("StartOutfit");
			museum.relicSpriteTrans = Sprite("StartRelic");
			museum.startBasicSpriteTrans = Sprite("StartBasic");
			museum.startDashSpriteTrans = Sprite("StartDash");
			museum.startStandardSpriteTrans = Sprite("StartStandard");
			museum.startSigntaureSpriteTrans = Sprite("StartSignature");
			museum.npcPaintingSprites = Sprites("Paintings/Painting", 8);
			museum.spellRoomGlassSprites = Sprites("SpellRoom/Glass", 4);
			museum.spellRoomIconSprites = Sprites("SpellRoom/Icon", 4);
			museum.otherStatuesTrans = PlayerHost.Node(root, "OtherStatues").transform;
			museum.otherDataTrans = PlayerHost.Node(root, "OtherData").transform;
			museum.otherOutfitSpriteTrans = Sprite("OtherData/Outfit");
			museum.otherRelicSpriteTrans = Sprite("OtherData/Relic");
			museum.otherSignatureSpriteTrans = Sprite("OtherData/Signature");
			museum.epilogueWorkerNpc = worker.AddComponent<Npc>();
			return museum;
		}
	}
}
