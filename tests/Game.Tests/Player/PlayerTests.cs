using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The player character: joining, moving, casting, overdrive and arcana pickups.</summary>
	public class PlayerTests
	{
		[Fact]
		public void J09_CreateAndJoinPlayerCharacters()
		{
			PlayerHost.Begin();
			GameDataManager.gameData.playerData[0].skills[4] = "UseWindBall";
			Host.Prefab("Assets/Prefabs/UI/CharacterSelectUI.prefab", typeof(Canvas), typeof(CharacterSelectUI));
			GameController.characterSelectUI = Object.Instantiate(ChaosBundle.Get("Assets/Prefabs/UI/CharacterSelectUI.prefab")).GetComponent<CharacterSelectUI>();

			// GameController.Update while no player is active; the keyboard presses Confirm.
			GameController.characterSelectUI.Activate();
			Input.SetKey(KeyCode.Return, true);
			Assert.True(EngineLoop.RunUntil(() => GameController.activePlayers.Length == 1, 10));
			EngineLoop.Step(2);

			global::Player player = GameController.activePlayers[0];
			Assert.Same(player, GameController.playerScripts[0]);
			Assert.Equal(0, player.playerID);
			Assert.Equal("Player0", player.name);
			Assert.Contains(player.gameObject, GameController.players);
			Assert.Contains(player.inputDevice, InputController.claimedInputDevices);
			Assert.Equal(ChaosInputDevice.InputScheme.Keyboard, player.inputDevice.inputScheme);
			Assert.Same(GameUI.P1Hud, player.lowerHUD);
			Assert.Same(GameController.playerStatusBars[0], player.statusBar);
			Assert.Equal("Idle", player.fsm.currentStateName);
			Assert.Equal(new[] { "WindSlashBasic", "Dash", "ShootFireArc", "ShootFireball", "UseWindBall" },
				System.Array.ConvertAll(player.assignedSkills[0..5], s => s.skillID));
			Assert.True(player.assignedSkills[3].isSignature);
			Assert.Equal("Hope", player.outfitID);
			Assert.True(player.inventory.ContainsItem(Globals.startingItemID));
			Assert.True(GameController.p1Joined);
			Assert.False(GameController.characterSelectUI.isActive);
		}

		[Fact]
		public void J19_MoveSlideDashAndBasicAttack()
		{
			PlayerHost.Begin();
			global::Player player = PlayerHost.Spawn();
			float walkSpeed = player.movement.moveSpeedStat.CurrentValue;

			// Run right; with a dash equipped the run speeds up after a delay; letting go slides.
			Input.SetKey(KeyCode.D, true);
			EngineLoop.Step(5);
			Assert.Equal("Run", player.fsm.currentStateName);
			Assert.True(player.transform.position.x > 0.1f);
			EngineLoop.RunFor(player.runSpeedupStat.CurrentValue + 0.1f);
			Assert.True(player.movement.moveSpeedStat.CurrentValue > walkSpeed);
			Input.SetKey(KeyCode.D, false);
			EngineLoop.Step(2);
			Assert.Equal(global::Player.SlideState.staticID, player.fsm.currentStateName);
			Assert.True(EngineLoop.RunUntil(() => player.fsm.currentStateName == "Idle", 60));

			// Dash (Space, slot 1) along the facing direction (the mouse's side), then slide out of it.
			float x = player.transform.position.x;
			PlayerHost.AimAt(player.transform.position + Vector3.right * 4f);
			EngineLoop.Step(1);
			PlayerHost.Press(KeyCode.Space);
			Assert.Equal(global::Player.DashState.staticID, player.fsm.currentStateName);
			Assert.True(EngineLoop.RunUntil(() => player.fsm.currentStateName == "Idle", 60));
			Assert.True(player.transform.position.x > x + 2f);
			Assert.False(player.GetDashSkill().cooldownRef.Ready);

			// Basic attack (Mouse0, slot 0) aimed right: the first hit of the combo spawns its hitbox.
			PlayerHost.AimAt(player.transform.position + Vector3.right * 4f);
			PlayerHost.Press(KeyCode.Mouse0);
			Assert.Equal(global::Player.WindSlashBasic.staticID, player.fsm.currentStateName);
			Assert.True(EngineLoop.RunUntil(() => Object.FindObjectOfType<MeleeAttackObject>() != null, 30));
			MeleeAttackObject slash = Object.FindObjectOfType<MeleeAttackObject>();
			Assert.Equal("WindSlashBasic", slash.attackScript.atkInfo.skillID);
			Assert.True(slash.attackVector.x > 0.9f);
			Assert.True(EngineLoop.RunUntil(() => player.fsm.currentStateName == "Idle", 120));
		}

		[Fact]
		public void J20_CastArcanaByElementFamily()
		{
			PlayerHost.Begin();
			global::Player player = PlayerHost.Spawn();

			// One arcana per element family, each put in slot 2 (Mouse1) and cast aimed right.
			var families = new (string skillID, System.Type spawned)[]
			{
				(global::Player.ShootFireball.staticID, typeof(Fireball)),
				(global::Player.SummonTornadoState.staticID, typeof(Tornado)),
				(global::Player.UseEarthDrill.staticID, typeof(EarthDrill)),
				(global::Player.UseIonSpike.staticID, typeof(IonSpike)),
				(global::Player.UseIceChakram.staticID, typeof(IceChakram)),
				(global::Player.UseChaosCluster.staticID, typeof(ChaosPillar)),
			};
			foreach ((string skillID, System.Type spawned) in families)
			{
				player.AssignSkillSlot(2, skillID);
				global::Player.SkillState skill = player.assignedSkills[2];
				Assert.True(skill.cooldownRef.Ready, skillID);
				PlayerHost.AimAt(player.transform.position + Vector3.right * 4f);
				PlayerHost.Press(KeyCode.Mouse1);
				Assert.Equal(skillID, player.fsm.currentStateName);
				Assert.True(EngineLoop.RunUntil(() => Object.FindObjectOfType(spawned) != null, 180), skillID + " spawns no " + spawned.Name);
				Assert.True(skill.cooldownRef.IsCharging, skillID);
				Assert.False(skill.cooldownRef.Ready, skillID);
				Assert.True(EngineLoop.RunUntil(() => player.fsm.currentStateName == "Idle", 120), skillID);
			}

			// A held shock nova, empowered, charges from three to five, a charge every 0.2 s.
			player.AssignSkillSlot(2, global::Player.UseShockNova.staticID);
			player.assignedSkills[2].SetEmpowered(true, EmpowerStatMods.DebugEmpowerMod);
			Input.SetKey(KeyCode.Mouse1, true);
			Assert.True(EngineLoop.RunUntil(() => Object.FindObjectOfType<ShockNova>() != null, 60));
			ShockNova nova = Object.FindObjectOfType<ShockNova>();
			Assert.Equal(3, nova.currentCharge);
			EngineLoop.RunFor(0.45f);
			Assert.Equal(5, nova.currentCharge);
			Input.SetKey(KeyCode.Mouse1, false);
			Assert.True(EngineLoop.RunUntil(() => player.fsm.currentStateName == "Idle", 120));
		}

		[Fact]
		public void J21_Overdrive()
		{
			PlayerHost.Begin();
			global::Player player = PlayerHost.Spawn();
			TrainingDummy dummy = PlayerHost.TrainingDummy(player.transform.position + Vector3.right * 1.5f);
			PlayerHost.AimAt(dummy.transform.position);
			EngineLoop.Step(1);

			// A hit on an enemy fills the meter by a quarter of the damage dealt.
			PlayerHost.Press(KeyCode.Mouse0);
			Assert.True(EngineLoop.RunUntil(() => player.OverdriveProgress > 0.01f, 30));
			float dealt = 99999f - dummy.health.healthStat.CurrentValue;
			Assert.True(dealt > 0f);
			Assert.Equal(0.25f * dealt, player.OverdriveProgress, 3);

			// Keep hitting until the meter is full: overdrive is ready.
			int frame = 0;
			Assert.True(EngineLoop.RunUntil(() =>
			{
				Input.SetKey(KeyCode.Mouse0, frame++ % 2 == 0);
				return player.overdriveReady;
			}, 3000));
			Input.SetKey(KeyCode.Mouse0, false);
			Assert.True(EngineLoop.RunUntil(() => player.fsm.currentStateName == "Idle", 120));

			// Holding the signature arcana's button (ShootFireball in slot 3, Q) casts its ultimate.
			global::Player.SkillState signature = player.GetSignatureSkill();
			Assert.Equal(global::Player.ShootFireball.staticID, signature.skillID);
			Input.SetKey(KeyCode.Q, true);
			EngineLoop.Step(2);
			Input.SetKey(KeyCode.Q, false);
			Assert.Equal(signature.skillID, player.fsm.currentStateName);
			Assert.True(signature.isUltimate);
			Assert.True(player.OverdriveProgress < 1f);
			// The ultimate fireball is a volley of three.
			Assert.True(EngineLoop.RunUntil(() => Object.FindObjectsOfType<Fireball>().Length == 3, 120));
			Assert.True(EngineLoop.RunUntil(() => player.fsm.currentStateName == "Idle", 120));
			EngineLoop.Step(1);
			Assert.False(signature.isUltimate);
			Assert.False(player.overdriveReady);
		}

		[Fact]
		public void J22_PickUpAndManageArcana()
		{
			PlayerHost.Begin();
			global::Player player = PlayerHost.Spawn();
			Assert.Null(player.assignedSkills[4]);
			Assert.Null(player.assignedSkills[5]);

			// Drops fill the empty slots, then a signature drop with the loadout full becomes the
			// stock arcana, unlocks its signature variant and saves it.
			PickUpDrop(player, global::Player.UseWindBall.staticID);
			Assert.Equal(global::Player.UseWindBall.staticID, player.assignedSkills[4].skillID);
			PickUpDrop(player, global::Player.UseEarthDrill.staticID);
			Assert.Equal(global::Player.UseEarthDrill.staticID, player.assignedSkills[5].skillID);
			string tornado = global::Player.SummonTornadoState.staticID;
			Assert.False(GameDataManager.gameData.CheckSkillDataEntry(tornado, true));
			PickUpDrop(player, tornado, 1f);
			Assert.Equal(tornado, player.stockSkill.skillID);
			Assert.True(player.stockSkill.signatureUnlocked);
			Assert.True(player.stockSkill.IsEmpowered);
			GameDataManager.gameData = null;
			Assert.True(GameDataManager.Load());
			Assert.True(GameDataManager.gameData.CheckSkillDataEntry(tornado, true));

			// The next drop takes the stock slot and the old stock arcana drops to the floor.
			PickUpDrop(player, global::Player.UseIonSpike.staticID);
			Assert.Equal(global::Player.UseIonSpike.staticID, player.stockSkill.skillID);
			Assert.Contains(Object.FindObjectsOfType<SkillDrop>(), d => d.skillID == tornado && d.isEmpowered);

			// Tab opens the equip menu, the player paused, with the relics held in its inventory.
			Assert.True(player.inventory.AddItem(ArmorUp.staticID));
			PlayerHost.Press(KeyCode.Tab);
			Transform hud = GameObject.Find("P1LowerHUD").transform;
			Assert.True(hud.Find("EquipMenu").gameObject.activeSelf);
			Assert.Equal("Paused", player.fsm.currentStateName);
			Assert.NotNull(hud.Find("InventoryMenu/ItemArea/" + ArmorUp.staticID));
		}

		/// <summary>
		/// An arcana drop spawned by the loot manager next to the player (a signature one at the given
		/// rate), which the player stands on and takes with Interact.
		/// </summary>
		private static void PickUpDrop(global::Player player, string skillID, float signatureRate = 0f)
		{
			LootManager.DropSkill(player.transform.position, 1, skillID, 0f, signatureRate);
			SkillDrop drop = System.Array.Find(Object.FindObjectsOfType<SkillDrop>(), d => d.skillID == skillID);
			Assert.NotNull(drop);
			EngineLoop.RunFor(1f);
			player.transform.position = drop.transform.position;
			EngineLoop.Step(2);
			PlayerHost.Press(KeyCode.F);
			Assert.False(drop.gameObject.activeSelf, skillID + " was not picked up");
		}
	}
}
