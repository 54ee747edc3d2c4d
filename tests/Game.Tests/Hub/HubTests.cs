using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	/// <summary>The hub, the museum and the player room: talks, trades and the room's screens.</summary>
	public class HubTests
	{
		[Fact]
		public void J10_MuseumWorkersGrantTheArcanaAndTheLastOneClearsTheTutorial()
		{
			global::Player player = HubHost.Begin("Tutorial");
			Assert.All(player.assignedSkills, s => Assert.Null(s));
			new GameObject("Museum").AddComponent<MuseumTutorial>();

			// Each worker grants on leaving the talk: dash, then the basic attack and Fire Arc, then Fireball as the signature.
			HubHost.Talk(HubHost.Npc<MuseumNpc>("MuseumWorker-Lobby", new Vector2(4f, 0f)));
			Assert.Equal(global::Player.DashState.staticID, player.assignedSkills[1].skillID);
			HubHost.Talk(HubHost.Npc<MuseumNpc>("MuseumWorker-Arcana", new Vector2(8f, 0f)));
			Assert.Equal(global::Player.WindSlashBasic.staticID, player.assignedSkills[0].skillID);
			Assert.Equal(global::Player.ShootFireArc.staticID, player.assignedSkills[2].skillID);
			HubHost.Talk(HubHost.Npc<MuseumNpc>("MuseumWorker-Signature", new Vector2(12f, 0f)));
			Assert.Equal(global::Player.ShootFireball.staticID, player.assignedSkills[3].skillID);
			Assert.True(player.assignedSkills[3].isSignature);

			// The course's dummy takes the new basic attack and resets itself after the hit.
			TrainingDummy dummy = PlayerHost.TrainingDummy(player.transform.position + Vector3.right * 1.5f);
			PlayerHost.AimAt(dummy.transform.position);
			HubHost.Press(KeyCode.Mouse0);
			Assert.True(EngineLoop.RunUntil(() => dummy.health.healthStat.CurrentValue < 99999f, 30));
			Assert.True(EngineLoop.RunUntil(() => dummy.health.healthStat.CurrentValue == 99999f, 300));

			// The last worker starts the adventure: cleared and saved, the players leave, the tutorial's player room loads.
			MuseumNpc last = HubHost.Npc<MuseumNpc>("MuseumFinalEventNpc", new Vector2(16f, 0f));
			HubHost.Talk(last);
			Assert.False(last.enabled);
			Assert.True(GameDataManager.gameData.tutorialCleared);
			EngineLoop.RunFor(2f);
			Assert.Equal("PlayerRoomTutorial", GameController.queuedLevelName);
			GameDataManager.Load();
			Assert.True(GameDataManager.gameData.tutorialCleared);
		}

		[Fact]
		public void J10_MirrorSendsThePlayerBackToTheTutorialOnYes()
		{
			global::Player player = HubHost.Begin("PlayerRoom");
			MirrorNpc mirror = HubHost.Npc<MirrorNpc>("Mirror-PlayerRoom", player.transform.position);
			EngineLoop.Step(2);
			HubHost.Press(KeyCode.F);
			HubHost.Next();
			Assert.Equal(string.Empty, GameController.queuedLevelName);
			HubHost.Next();
			HubHost.Next();
			Assert.False(mirror.isSpeaking);
			Assert.Equal("Tutorial", GameController.queuedLevelName);
		}

		[Fact]
		public void J11_SpellBookSwapsTheStandardArcanaAndSavesTheLoadout()
		{
			global::Player player = HubHost.Begin("PlayerRoom",
				save => save.skillDataDictionary[global::Player.SummonFireWall.staticID] = new GameData.StoredSkillData { isUnlocked = true });
			SpellBookNpc book = HubHost.Npc<SpellBookNpc>("SpellBook-PlayerRoom", player.transform.position);
			HubHost.Talk(book);
			Assert.True(PlayerRoomUI.CurrentUI.IsUsingSpellBook(player));
			Assert.Equal("Paused", player.fsm.currentStateName);
			SpellBookUI ui = Object.FindObjectOfType<SpellBookUI>();
			EngineLoop.RunUntil(() => !ui.InTransition, 120);

			// The player page: right twice to the standard slot, Confirm opens its info page.
			HubHost.Press(KeyCode.D);
			HubHost.Press(KeyCode.D);
			HubHost.Press(KeyCode.Return);
			Assert.Equal(SpellBookUI.SBFocus.Info, ui.currentFocus);
			EngineLoop.RunUntil(() => !ui.InTransition, 120);

			// Fire Arc's info card; right to Fire Wall, the other unlocked fire standard, and equip it.
			HubHost.Press(KeyCode.D);
			Assert.Equal("Fire Wall", ui.GetComponentInChildren<SBCardInfoPageUI>().titleText.text);
			HubHost.Press(KeyCode.Return);
			EngineLoop.RunUntil(() => !ui.InTransition, 300);
			Assert.Equal(global::Player.SummonFireWall.staticID, player.assignedSkills[2].skillID);
			Assert.Equal(SpellBookUI.SBFocus.Player, ui.currentFocus);
			GameDataManager.Load();
			Assert.Contains(global::Player.SummonFireWall.staticID, GameDataManager.gameData.playerData[0].skills);
			Assert.DoesNotContain(global::Player.ShootFireArc.staticID, GameDataManager.gameData.playerData[0].skills);

			// Cancel on the player page closes the book and gives the player back.
			HubHost.Press(KeyCode.Escape);
			Assert.False(PlayerRoomUI.CurrentUI.SpellBookIsOpen);
			Assert.Equal("Idle", player.fsm.currentStateName);
		}

		[Fact]
		public void J12_OutfitStandUnlocksTheOutfitForPlatinum()
		{
			global::Player player = HubHost.Begin("Hub");
			global::Player.platWallet.Deposit(HubHost.OutfitCost + 1);
			OutfitMerchantNpc merchant = HubHost.Npc<OutfitMerchantNpc>("OutfitMerchant-Hub", Vector2.zero, "OutfitSpawnLocation");
			EngineLoop.Step(2);
			OutfitStoreItem stand = System.Array.Find(merchant.GetComponentsInChildren<OutfitStoreItem>(), s => s.outfitID == "Vigor");
			Assert.False(Outfit.OutfitIsAvailable("Vigor"));

			// Interact at the stand buys it with platinum: unlocked, saved, sold out, and the wardrobe appears.
			player.transform.position = stand.transform.position;
			EngineLoop.Step(2);
			HubHost.Press(KeyCode.F);
			Assert.Equal(1, global::Player.platWallet.balance);
			Assert.True(Outfit.OutfitIsAvailable("Vigor"));
			Assert.True(stand == null);
			Assert.NotNull(Object.FindObjectOfType<WardrobeNpc>());
			GameDataManager.Load();
			Assert.True(GameDataManager.gameData.outfitDataDictionary["Vigor"]);
			Assert.Equal(1, GameDataManager.gameData.GetPlatinumBalance());
		}

		[Fact]
		public void J12_WardrobeEquipsAnUnlockedOutfit()
		{
			global::Player player = HubHost.Begin("PlayerRoom", save => save.outfitDataDictionary["Vigor"] = true);
			float health = player.health.healthStat.ModifiedValue;
			HubHost.Talk(HubHost.Npc<WardrobeNpc>("Wardrobe-PlayerRoom", player.transform.position));
			Assert.True(PlayerRoomUI.CurrentUI.IsUsingWardrobe(player));

			// It opens on the outfit worn (Hope); right past Patience to Vigor, Confirm wears it.
			HubHost.Press(KeyCode.D);
			HubHost.Press(KeyCode.D);
			HubHost.Press(KeyCode.Return);
			Assert.Equal("Vigor", player.outfitID);
			Assert.True(player.health.healthStat.ModifiedValue > health);
			GameDataManager.Load();
			Assert.Equal("Vigor", GameDataManager.gameData.playerData[0].outfitName);

			HubHost.Press(KeyCode.Escape);
			Assert.False(PlayerRoomUI.CurrentUI.WardrobeIsOpen);
			Assert.Equal("Idle", player.fsm.currentStateName);
		}

		[Fact]
		public void J13_RelicChestDesignatesTheStartingRelic()
		{
			// The chest lists the offense relics in the game's order; the second one is unlocked in the save.
			string relic = null;
			global::Player player = HubHost.Begin("PlayerRoom", save =>
			{
				relic = LootManager.completeItemDict.Values.Where(i => i.category == Item.Category.Offense && !i.isCursed && !i.combineOnly)
					.Select(i => i.ID).ElementAt(1);
				save.UpdateItemDataEntry(relic, true);
			});
			string before = player.designatedItemID;
			HubHost.Talk(HubHost.Npc<MimicNpc>("Mimic-PlayerRoom", player.transform.position));
			Assert.True(PlayerRoomUI.CurrentUI.IsUsingRelicChest(player));

			// The offense drawer's grid, one to the right, Confirm: the relic swaps in for the one held.
			HubHost.Press(KeyCode.Return);
			EngineLoop.Step(30);
			HubHost.Press(KeyCode.D);
			HubHost.Press(KeyCode.Return);
			EngineLoop.Step(30);
			Assert.Equal(relic, player.designatedItemID);
			Assert.True(player.inventory.ContainsItem(relic));
			Assert.False(player.inventory.ContainsItem(before));
			GameDataManager.Load();
			Assert.Equal(relic, GameDataManager.gameData.playerData[0].designatedItemName);

			// Cancel closes the type page and the chest, and gives the player back.
			HubHost.Press(KeyCode.Escape);
			Assert.False(PlayerRoomUI.CurrentUI.RelicChestIsOpen);
			Assert.Equal("Idle", player.fsm.currentStateName);
		}

		[Fact]
		public void J14_NpcTalkThroughTheDialogBoxWithYesAndNo()
		{
			global::Player player = HubHost.Begin("PlayerRoom");
			Npc npc = HubHost.Npc<Npc>("Mirror-PlayerRoom", player.transform.position);
			EngineLoop.Step(2);
			Assert.Same(player, npc.player);
			Assert.True(npc.CurrentOverheadPrompt.gameObject.activeSelf);

			// Interact opens the box, pauses the player and types the first message out.
			HubHost.Press(KeyCode.F);
			Assert.True(npc.isSpeaking);
			Assert.True(GameUI.dialogManager.IsActive);
			Assert.Equal("Paused", player.fsm.currentStateName);
			Assert.True(EngineLoop.RunUntil(() => !GameUI.dialogManager.GhostWriterActive, 600));
			Assert.Equal("I am the mirror of your room.", HubHost.Message.text);
			Assert.Equal("Mirror", GameUI.dialogManager.transform.Find("DialogArea/Name").GetComponent<Text>().text);

			// Confirm shows the question; a second Confirm only ends its typing and shows the options.
			HubHost.Press(KeyCode.Return);
			Assert.True(GameUI.dialogManager.GhostWriterActive);
			HubHost.Press(KeyCode.Return);
			EngineLoop.Step(1);
			Assert.Equal("Would you like to play the tutorial again?", HubHost.Message.text);
			Assert.True(GameUI.dialogManager.transform.Find("DialogArea/Options").gameObject.activeSelf);

			// Yes goes on to the next message, and a press past the end closes the talk.
			HubHost.Press(KeyCode.Return);
			EngineLoop.RunUntil(() => !GameUI.dialogManager.GhostWriterActive, 600);
			Assert.Equal("Then step through the mirror.", HubHost.Message.text);
			HubHost.Press(KeyCode.Return);
			EngineLoop.Step(1);
			Assert.False(npc.isSpeaking);
			Assert.False(DialogManager.dialogInProgress);
			Assert.False(GameUI.dialogManager.IsActive);
			Assert.Equal("Idle", player.fsm.currentStateName);

			// A second talk: No (Cancel) at the question closes it and rewinds the dialog.
			EngineLoop.Step(2);
			HubHost.Press(KeyCode.F);
			HubHost.Press(KeyCode.Return);
			HubHost.Press(KeyCode.Return);
			Assert.Equal(2, npc.CurrentDialogIndex);
			HubHost.Press(KeyCode.Escape);
			Assert.False(npc.isSpeaking);
			Assert.False(GameUI.dialogManager.IsActive);
			Assert.Equal(0, npc.CurrentDialogIndex);
			Assert.Equal("Idle", player.fsm.currentStateName);
		}

		/// <summary>A scripted event (a boss room's intro, say): it runs its dialog through HandleDialog until the box closes.</summary>
		private class ScriptedEvent : MonoBehaviour
		{
			public bool done;

			private IEnumerator Start()
			{
				while (!GameUI.dialogManager.HandleDialog("FireBoss-Intro", true, true))
				{
					yield return null;
				}
				done = true;
			}
		}

		[Fact]
		public void J14_ScriptedEventRunsItsDialogThroughHandleDialog()
		{
			global::Player player = HubHost.Begin("Hub");
			ScriptedEvent scripted = new GameObject("Event").AddComponent<ScriptedEvent>();
			EngineLoop.Step(2);
			Assert.True(GameUI.dialogManager.IsActive);
			Assert.Equal("Paused", player.fsm.currentStateName);

			HubHost.Next();
			EngineLoop.RunUntil(() => !GameUI.dialogManager.GhostWriterActive, 600);
			Assert.Equal("Prepare to fight!", HubHost.Message.text);
			HubHost.Next();
			Assert.True(scripted.done);
			Assert.False(GameUI.dialogManager.IsActive);
			Assert.Equal(0, DialogManager.dialogDict["FireBoss-Intro"].CurrentIndex);
			Assert.Equal("Idle", player.fsm.currentStateName);

			// A message naming two speakers by their tags shows both names; one whose speaker is
			// not listed keeps the box's last name.
			DialogEntry meeting = JsonUtility.FromJson<DialogEntries>("{\"entries\":[{\"ID\":\"Meeting\",\"messages\":["
				+ "{\"leftSpeakerID\":\"Jeweler\",\"leftActive\":true,\"message\":\"[Mirror] meets [Tailor].\"},"
				+ "{\"leftSpeakerID\":\"Stranger\",\"message\":\"Hello.\"}]}]}").entries[0];
			meeting.Initialize();
			DialogManager.dialogDict.Add(meeting.ID, meeting);
			Assert.True(GameUI.dialogManager.DisplayDialog("Meeting", 0, skipGhostWriter: true));
			Assert.Matches("^<color=[^>]*>Mirror</color> meets <color=[^>]*>Tailor</color>\\.$", HubHost.Message.text);
			Assert.True(GameUI.dialogManager.DisplayDialog("Meeting", 1, skipGhostWriter: true));
			Assert.Equal("Hello.", HubHost.Message.text);
			Assert.Equal("Jeweler", GameUI.dialogManager.transform.Find("DialogArea/Name").GetComponent<Text>().text);
		}

		[Fact]
		public void J15_JewelerTradesPlatinumForGoldOncePerVisit()
		{
			global::Player player = HubHost.Begin("Hub");
			global::Player.platWallet.Deposit(25);
			JewelerNpc jeweler = HubHost.Npc<JewelerNpc>("Jeweler-Hub", player.transform.position);
			EngineLoop.Step(2);

			// Welcome, then the offer (20 platinum is enough), then yes: the trade, saved at once.
			HubHost.Press(KeyCode.F);
			HubHost.Next();
			EngineLoop.RunUntil(() => !GameUI.dialogManager.GhostWriterActive, 600);
			Assert.Equal("Trade 20 platinum for 200 gold?", HubHost.Message.text);
			HubHost.Next();
			Assert.Equal(200, global::Player.goldWallet.balance);
			Assert.Equal(5, global::Player.platWallet.balance);
			HubHost.Next();
			Assert.False(jeweler.isSpeaking);
			GameDataManager.Load();
			Assert.Equal(5, GameDataManager.gameData.GetPlatinumBalance());

			// Once per visit: the next talk goes straight to the closing line.
			global::Player.platWallet.Deposit(20);
			EngineLoop.Step(2);
			HubHost.Press(KeyCode.F);
			EngineLoop.RunUntil(() => !GameUI.dialogManager.GhostWriterActive, 600);
			Assert.Equal("Here is your gold. One trade per visit.", HubHost.Message.text);
			HubHost.Next();
			Assert.False(jeweler.isSpeaking);
			Assert.Equal(200, global::Player.goldWallet.balance);
			Assert.Equal(25, global::Player.platWallet.balance);
		}

		[Fact]
		public void J15_OutfitMerchantSellsTheBuffOutfitForFivePlatinum()
		{
			global::Player player = HubHost.Begin("Hub");
			global::Player.platWallet.Deposit(5);
			float speed = player.movement.moveSpeedStat.ModifiedValue;
			OutfitMerchantNpc merchant = HubHost.Npc<OutfitMerchantNpc>("OutfitMerchant-Hub", player.transform.position, "OutfitSpawnLocation");
			EngineLoop.Step(2);

			HubHost.Press(KeyCode.F);
			HubHost.Next();
			HubHost.Next();
			EngineLoop.RunUntil(() => !GameUI.dialogManager.GhostWriterActive, 600);
			Assert.Equal("Buy it for 5 platinum?", HubHost.Message.text);
			HubHost.Next();
			Assert.Equal(0, global::Player.platWallet.balance);
			Assert.True(player.movement.moveSpeedStat.ModifiedValue > speed);
			HubHost.Next();
			HubHost.Next();
			Assert.False(merchant.isSpeaking);
			GameDataManager.Load();
			Assert.Equal(0, GameDataManager.gameData.GetPlatinumBalance());

			// Changing outfit drops the buff.
			player.EquipOutfit("Patience");
			Assert.Equal(speed, player.movement.moveSpeedStat.ModifiedValue, 3);
		}
	}
}
