using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
	/// <summary>Relics, combat, loot, currencies, shops and the special rooms.</summary>
	public class ItemTests
	{
		[Fact]
		public void J23_RelicsApplyAndRemoveTheirMods()
		{
			global::Player player = ItemsHost.Begin();
			StatData basic = StatManager.GetSkillData(player.skillCategory, "WindSlashBasic");
			float crit = basic.GetValue<float>("criticalHitChance");
			float armor = player.health.armorStat.CurrentValue;

			// Stat relics: their mods are on while held and gone once removed.
			Assert.True(player.inventory.AddItem(ArmorUp.staticID));
			Assert.True(player.inventory.AddItem(CritChanceUp.staticID));
			Assert.Equal(armor + 0.05f, player.health.armorStat.CurrentValue, 4);
			Assert.Equal(crit + 0.08f, basic.GetValue<float>("criticalHitChance"), 4);
			Assert.True(player.inventory.RemoveItem(ArmorUp.staticID));
			Assert.True(player.inventory.RemoveItem(CritChanceUp.staticID));
			Assert.Equal(armor, player.health.armorStat.CurrentValue, 4);
			Assert.Equal(crit, basic.GetValue<float>("criticalHitChance"), 4);

			// A relic that wards off hurt while a spell is cast: taken away mid-cast, the ward goes
			// with it.
			Assert.True(player.inventory.AddItem(IgnoreHurtDuringCast.staticID));
			player.AssignSkillSlot(2, global::Player.ShootFireball.staticID);
			PlayerHost.AimAt(player.transform.position + Vector3.right * 4f);
			PlayerHost.Press(KeyCode.Mouse1);
			Assert.Equal(global::Player.ShootFireball.staticID, player.fsm.currentStateName);
			Assert.True(player.health.IgnoreHurtState);
			Assert.True(player.inventory.RemoveItem(IgnoreHurtDuringCast.staticID));
			Assert.False(player.health.IgnoreHurtState);

			// A behaviour relic: every fifth kill in a row drops 20 gold at the last enemy.
			Assert.True(player.inventory.AddItem(GoldOnKillStreak.staticID));
			Enemy enemy = ItemsHost.Enemy(new Vector3(20f, 0f, 0f));
			for (int i = 0; i < 5; i++)
			{
				player.OnEnemyKill(enemy);
			}
			EngineLoop.Step(1);
			int dropped = 0;
			foreach (Gold coin in Object.FindObjectsOfType<Gold>())
			{
				dropped += coin.value;
			}
			Assert.Equal(20, dropped);
		}

		[Fact]
		public void J24_HitResolvesElementKnockbackHurtAndOverdrive()
		{
			global::Player player = ItemsHost.Begin();
			Enemy enemy = ItemsHost.Enemy(new Vector3(30f, 0f, 0f), ElementType.Fire);
			float overdrive = player.OverdriveProgress;

			// A water basic (10 damage) from the enemy's left, on a fire enemy: the counter element.
			Hit(player, "WaterArcBasic", enemy.hurtBoxTransform.position + Vector3.left * 0.5f);

			Assert.Equal(88, enemy.health.CurrentHealthValue);
			Assert.Same(player, enemy.health.lastAttack.entity);
			Assert.Equal("Hurt", enemy.fsm.currentStateName);
			Assert.True(enemy.rigidbody2D.velocity.x > 0f);
			Assert.Equal(overdrive + 3f, player.OverdriveProgress, 3);

			// A hit scaled down (as a part-charged spell's is) is scaled for every target it
			// reaches: 10 x 0.5, then x 1.2 on each of two fire enemies.
			Enemy left = ItemsHost.Enemy(new Vector3(40f, 0f, 0f), ElementType.Fire);
			Enemy right = ItemsHost.Enemy(new Vector3(41f, 0f, 0f), ElementType.Fire);
			Hit(player, "WaterArcBasic", (left.hurtBoxTransform.position + right.hurtBoxTransform.position) * 0.5f, a => a.damageModifier = 0.5f);
			Assert.Equal(94, left.health.CurrentHealthValue);
			Assert.Equal(94, right.health.CurrentHealthValue);
		}

		[Fact]
		public void J24_EvadeSameElementCritBurnAndDeath()
		{
			global::Player player = ItemsHost.Begin();
			Enemy enemy = ItemsHost.Enemy(new Vector3(30f, 0f, 0f), ElementType.Water);
			Vector3 at = enemy.hurtBoxTransform.position + Vector3.left * 0.5f;

			// A sure evade takes nothing.
			enemy.health.evadeStat = new SyncedNumVarStat(1f);
			Hit(player, "WaterArcBasic", at);
			Assert.Equal(100, enemy.health.CurrentHealthValue);
			enemy.health.evadeStat = new SyncedNumVarStat(0f);

			// Water on water is the same element: 10 x 0.8. A sure crit multiplies by its modifier
			// first: 10 x 1.5 x 0.8.
			Hit(player, "WaterArcBasic", at);
			Assert.Equal(92, enemy.health.CurrentHealthValue);
			Hit(player, "WaterArcBasic", at, a => a.atkInfo.critHitChance = 1f);
			Assert.Equal(80, enemy.health.CurrentHealthValue);

			// Fire on water, whose element beats fire: 10 x 0.9; a sure burn then ticks BurnStatus
			// (3 x 0.9, rounded up) at once and twice more a second apart.
			Hit(player, "FlameStrikeBasic", at, a => a.atkInfo.burnChance = 1f);
			Assert.Equal(68, enemy.health.CurrentHealthValue);
			Assert.True(enemy.dotManager.HasDoT("BurnStatus"));
			EngineLoop.RunFor(3.5f);
			Assert.Equal(62, enemy.health.CurrentHealthValue);
			Assert.False(enemy.dotManager.HasDoT("BurnStatus"));

			// A lethal hit: the enemy dies and the kill is the player's.
			Hit(player, "WaterArcBasic", at, a => a.damageOverride = 500);
			Assert.Equal(0, enemy.health.CurrentHealthValue);
			Assert.Equal("Dead", enemy.fsm.currentStateName);
			Assert.Equal(1, player.stats.GetStatValue(PlayerEndStats.Stat.Enemies));
		}

		[Fact]
		public void J25_ChestLootFliesToThePlayer()
		{
			global::Player player = ItemsHost.Begin();
			player.health.CurrentHealthValue = 400;
			int platinum = global::Player.platWallet.balance;

			// A mini-boss chest: 30-50 gold (x1.1, x1.5 while the stage's gold is short), two gems,
			// one or two hearts, a relic and an arcana.
			TreasureChest chest = ItemsHost.Chest(new Vector3(1f, 0f, 0f), "TreasureChestMiniBoss");
			chest.Break();
			EngineLoop.Step(1);
			int gold = 0;
			foreach (Gold coin in ItemsHost.Active<Gold>())
			{
				gold += coin.value;
			}
			Assert.InRange(gold, 50, 83);
			Assert.Equal(2, ItemsHost.Active<Platinum>().Count);
			Assert.Single(ItemsHost.Active<SkillDrop>());
			ItemDrop relic = Assert.Single(ItemsHost.Active<ItemDrop>());
			string relicID = relic.itemID;
			Assert.True(LootManager.completeItemDict.ContainsKey(relicID));

			// Coins, gems and hearts in reach fly to the player and are taken on touch.
			ItemsHost.Collect(player);
			Assert.Equal(gold, global::Player.goldWallet.balance);
			Assert.Equal(platinum + 2, global::Player.platWallet.balance);
			Assert.Equal(gold, GameController.levelGold);
			Assert.Equal(2, GameController.levelPlat);
			Assert.True(player.health.CurrentHealthValue > 400);

			// The relic waits on the floor for Interact.
			player.transform.position = relic.transform.position;
			EngineLoop.Step(5);
			Assert.False(player.inventory.ContainsItem(relicID));
			PlayerHost.Press(KeyCode.F);
			Assert.True(player.inventory.ContainsItem(relicID));
			Assert.Empty(ItemsHost.Active<ItemDrop>());
		}

		[Fact]
		public void J26_GoldPaysTheLoanFirstPlatinumIsCappedAndSaved()
		{
			global::Player player = ItemsHost.Begin();

			// The loan relic drops 250 gold; its debt comes with the next stage, plus 10% interest.
			Assert.True(player.inventory.AddItem(BankLoan.staticID));
			ItemsHost.Collect(player);
			Assert.Equal(250, global::Player.goldWallet.balance);
			SceneManager.LoadScene("Fire");
			EngineLoop.Step(2);
			Assert.Equal(275, global::Player.goldDebtWallet.balance);

			// Coins pay the debt first; once it is paid the loan relic leaves.
			LootManager.DropGold(player.transform.position, 300);
			ItemsHost.Collect(player);
			Assert.Equal(0, global::Player.goldDebtWallet.balance);
			Assert.Equal(275, global::Player.goldWallet.balance);
			Assert.False(player.inventory.ContainsItem(BankLoan.staticID));
			Assert.False(global::Player.goldWallet.Withdraw(276));

			// Platinum stops at 999 and is kept in the save.
			global::Player.platWallet.Deposit(997);
			LootManager.DropPlat(player.transform.position, 3);
			ItemsHost.Collect(player);
			Assert.Equal(999, global::Player.platWallet.balance);
			GameDataManager.Save();
			GameDataManager.gameData = new GameData();
			Assert.True(GameDataManager.Load());
			Assert.Equal(999, GameDataManager.gameData.GetPlatinumBalance());
		}

		[Fact]
		public void J27_ShopStandsSellRelicsArcanaAndHealing()
		{
			global::Player player = ItemsHost.Begin();
			global::Player.goldWallet.Deposit(1000);
			player.health.CurrentHealthValue = 200;

			// A relic stand: the relic's price in StorePrices.json, x25 in gold (25 less on sale).
			ItemStoreItem relicStand = ItemsHost.Stand<ItemStoreItem>(new Vector3(4f, 0f, 0f));
			string relicID = relicStand.ID;
			int cost = relicStand.Cost;
			Assert.Equal(Price(relicID) * 25 - (relicStand.isOnSale ? 25 : 0), cost);
			ItemsHost.Buy(player, relicStand);
			Assert.True(player.inventory.ContainsItem(relicID));
			Assert.Equal(1000 - cost, global::Player.goldWallet.balance);
			Assert.True(relicStand == null);

			// An arcana stand rolls its arcana once a player comes near.
			SkillStoreItem arcanaStand = ItemsHost.Stand<SkillStoreItem>(new Vector3(8f, 0f, 0f));
			EngineLoop.Step(2);
			string skillID = arcanaStand.skillID;
			Assert.NotEqual(string.Empty, skillID);
			int gold = global::Player.goldWallet.balance;
			cost = arcanaStand.Cost;
			Assert.Equal(Price(skillID) * 25 - (arcanaStand.isOnSale ? 25 : 0), cost);
			ItemsHost.Buy(player, arcanaStand);
			Assert.True(player.HasSkill(skillID));
			Assert.Equal(gold - cost, global::Player.goldWallet.balance);

			// A potion stand heals half of max health; too little gold buys nothing.
			HealStoreItem potion = ItemsHost.Stand<HealStoreItem>(new Vector3(12f, 0f, 0f), 100f);
			potion.healPercentage = 0.5f;
			gold = global::Player.goldWallet.balance;
			global::Player.goldWallet.Withdraw(gold - 99);
			ItemsHost.Buy(player, potion);
			Assert.Equal(200, player.health.CurrentHealthValue);
			global::Player.goldWallet.Deposit(1);
			ItemsHost.Buy(player, potion);
			Assert.Equal(450, player.health.CurrentHealthValue);
			Assert.Equal(0, global::Player.goldWallet.balance);
		}

		[Fact]
		public void J28_SlotsRollFor25GoldUntilThreeOfAKind()
		{
			global::Player player = ItemsHost.Begin();
			SlotsNpc slots = ItemsHost.Npc<SlotsNpc>("Slots-Misc", new Vector3(20f, 0f, 0f));
			player.transform.position = slots.transform.position + Vector3.down;
			global::Player.goldWallet.Deposit(24);

			// Too little gold: the machine says so and takes nothing.
			ItemsHost.Talk();
			ItemsHost.Talk();
			Assert.Equal(24, global::Player.goldWallet.balance);
			PlayerHost.Press(KeyCode.Escape);
			EngineLoop.Step(2);

			// Each roll takes 25 gold; three of a kind drops a prize and closes the machine.
			global::Player.goldWallet.Deposit(726);
			int rolls = 0;
			while (slots.gameObject.activeSelf && rolls < 30)
			{
				ItemsHost.Talk();
				ItemsHost.Talk();
				rolls++;
				Assert.Equal(750 - 25 * rolls, global::Player.goldWallet.balance);
				EngineLoop.RunFor(4f);
			}
			Assert.False(slots.gameObject.activeSelf);
			Assert.NotEmpty(ItemsHost.Active<PickupItem>());
		}

		[Fact]
		public void J28_ShufflerDealsATakenArcanaBack()
		{
			global::Player player = ItemsHost.Begin();
			ShufflerNpc shuffler = ItemsHost.Npc<ShufflerNpc>("Shuffler-Misc", new Vector3(20f, 0f, 0f));
			player.transform.position = shuffler.transform.position + Vector3.up;
			EngineLoop.Step(2);

			// Asked and agreed: one of the player's standard arcana goes into the deck of five, which
			// is shuffled.
			var standard = new System.Collections.Generic.List<string>();
			foreach (global::Player.SkillState skill in player.assignedSkills)
			{
				if (skill != null && !skill.isBasic && !skill.isDash && !skill.isSignature)
				{
					standard.Add(skill.skillID);
				}
			}
			ItemsHost.Talk();
			ItemsHost.Talk();
			ItemsHost.Talk();
			string taken = standard.Find(id => !player.HasSkill(id));
			Assert.NotNull(taken);
			EngineLoop.RunFor(12f);

			// The player picks the card that holds it, for free, and has it back empowered.
			int gold = global::Player.goldWallet.balance;
			SkillStoreItem card = System.Array.Find(shuffler.GetComponentsInChildren<SkillStoreItem>(), c => c.skillID == taken);
			Assert.NotNull(card);
			ItemsHost.Buy(player, card);
			Assert.True(player.HasSkill(taken));
			Assert.True(player.GetSkill(taken).IsEmpowered);
			Assert.Equal(gold, global::Player.goldWallet.balance);
		}

		[Fact]
		public void J28_RelicWellTurnsADroppedRelicIntoGold()
		{
			global::Player player = ItemsHost.Begin();
			RelicWell well = ItemsHost.Well(new Vector3(20f, 0f, 0f));
			player.transform.position = well.transform.position + Vector3.down * 0.5f;
			EngineLoop.Step(2);

			// ArmorUp is priced 3 (x25 = 75 gold): the well pays 40% of it, rounded up.
			Assert.True(player.inventory.AddItem(ArmorUp.staticID));
			Assert.True(player.inventory.DropItem(ArmorUp.staticID));
			EngineLoop.RunFor(3f);
			Assert.Empty(ItemsHost.Active<ItemDrop>());
			ItemsHost.Collect(player);
			Assert.Equal(30, global::Player.goldWallet.balance);
			Assert.False(player.inventory.ContainsItem(ArmorUp.staticID));
		}

		[Fact]
		public void SpecialRoomsUsedShowInTheEpilogue()
		{
			global::Player player = ItemsHost.Begin();
			RunData.Reset();
			RunData.InitRun();

			// A relic dropped into the collector's well, and the party room's piñata broken.
			RelicWell well = ItemsHost.Well(new Vector3(20f, 0f, 0f));
			player.transform.position = well.transform.position + Vector3.down * 0.5f;
			EngineLoop.Step(2);
			Assert.True(player.inventory.AddItem(ArmorUp.staticID));
			Assert.True(player.inventory.DropItem(ArmorUp.staticID));
			EngineLoop.RunFor(3f);
			Enemy pinata = ItemsHost.Enemy(new Vector3(-10f, 0f, 0f), enemyType: typeof(Pinata));
			WorldHost.Wound(pinata, player, 9999);
			EngineLoop.Step(2);

			// The epilogue's museum paints them, in its order, and covers the rest.
			Epilogue museum = EndingTests.EpilogueScene();
			EngineLoop.Step(1);
			Assert.Equal(new[] { IconManager.GetPainting("CollectorPainting"), IconManager.GetPainting("PinataPainting"), null },
				museum.npcPaintingSprites.Take(3).Select(s => s.sprite));
		}

		/// <summary>The base price StorePrices.json gives an item or skill.</summary>
		private static int Price(string id)
		{
			StorePrices prices = JsonUtility.FromJson<StorePrices>(ChaosBundle.Get<TextAsset>("Assets/Data/Loot/StorePrices.json").text);
			return System.Array.Find(prices.storePrices, p => p.name == id).price;
		}

		/// <summary>A player's skill hitbox (no status chances unless set) that hits what is at the position, then goes.</summary>
		private static void Hit(global::Player player, string skillID, Vector3 at, System.Action<Attack> set = null)
		{
			Attack attack = ItemsHost.Hitbox(player.skillCategory, skillID, at);
			attack.atkInfo.slowChance = 0f;
			attack.atkInfo.burnChance = 0f;
			attack.atkInfo.freezeChance = 0f;
			if (set != null)
			{
				set(attack);
			}
			EngineLoop.Step(2);
			Object.Destroy(attack.gameObject);
			EngineLoop.Step(1);
		}
	}
}
