using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

namespace Game.Tests
{
	/// <summary>
	/// The host's part for items, combat, loot and shops inside a level: a joined player
	/// (PlayerHost), the effect pools and the item spawner that GameController.LoadEffectsPools and
	/// LoadSecondaryDependencies make (with the pickup prefabs the spawner's pools hold), enemies
	/// (a Ghoul prefab: body, health and the children Entity and Enemy look up) and attack hitboxes.
	///
	/// Use: ItemsHost.Begin() in place of Host.Begin(); it answers the player.
	/// </summary>
	public static class ItemsHost
	{
		public const float EnemyMaxHealth = 100f;

		/// <summary>
		/// A fresh engine in a level scene, a joined player standing at the origin, the effect pools
		/// and the item spawner.
		/// </summary>
		public static global::Player Begin()
		{
			PlayerHost.Begin("Level");
			GameController.levelGold = 0;
			GameController.totalGold = 0;
			GameController.levelPlat = 0;
			GameController.totalPlat = 0;

			// GameController.LoadEffectsPools: the pools the paths here take from, beside the
			// player's (PlayerHost's).
			Effect<ConfettiEffect>("Assets/Prefabs/Effects/ConfettiEffect.prefab", 3);
			Effect<ParticleEffect>("Assets/Prefabs/Effects/SparkleAura.prefab", 5);

			// The scene's camera rig, and the moments camera (MomentsManager) the death summary
			// shows: a store purchase takes a snapshot.
			GameObject cam = Camera.main.gameObject;
			cam.AddComponent<Blur>();
			cam.AddComponent<ColorCorrectionCurves>();
			cam.AddComponent<Movement>();
			PlayerHost.Node(cam, "CameraHurtEffect", typeof(CameraHurtEffect));
			PlayerHost.Node(cam, "CameraWorldPosition");
			GameController.cameraController = cam.AddComponent<CameraController>();
			GameObject moments = new GameObject("Moments");
			moments.AddComponent<Image>();
			PlayerHost.Node(moments, "MomentsViewer1", typeof(RawImage));
			PlayerHost.Node(moments, "MomentsViewer2", typeof(RawImage));
			moments.AddComponent<MomentsManager>();

			// The project's physics settings: pickups don't touch one another.
			Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("Item"), LayerMask.NameToLayer("Item"));

			// GameController.LoadSecondaryDependencies: the item spawner, given the pickups' pools
			// (they fill at its Start).
			if (GameController.itemSpawner == null)
			{
				GameController.itemSpawner = UnityEngine.Object.Instantiate(Host.Prefab("Assets/Prefabs/Items/ItemSpawner.prefab", typeof(ItemSpawner))).GetComponent<ItemSpawner>();
				GameController.itemSpawner.itemPrefabs = new List<ItemSpawner.ItemPoolEntry>();
			}
			AddPool(ItemSpawner.PoolType.Gold, () => Pickup<Gold>("Gold"), 60);
			AddPool(ItemSpawner.PoolType.Platinum, () => Pickup<Platinum>("Platinum"), 20);
			AddPool(ItemSpawner.PoolType.HealthPowerup, () => Pickup<HealthPowerup>("HealthPowerup"), 10);
			AddPool(ItemSpawner.PoolType.ItemDrop, () => Pickup<ItemDrop>("ItemDrop"), 5);
			AddPool(ItemSpawner.PoolType.SkillDrop, () => Pickup<SkillDrop>("SkillDrop"), 5);

			global::Player player = PlayerHost.Spawn();
			EngineLoop.Step(1);
			return player;
		}

		// ---- Enemies and attacks ---------------------------------------------------------------

		/// <summary>An enemy (a Ghoul unless another type is given, as its prefab holds it) at the position, stepped through Start.</summary>
		public static Enemy Enemy(Vector3 position, ElementType element = ElementType.Neutral, Type enemyType = null)
		{
			enemyType = enemyType ?? typeof(Ghoul);
			GameObject root = AssetBundle.CreatePrefab(enemyType.Name);
			root.tag = "Enemy";
			root.layer = LayerMask.NameToLayer("Enemy");
			PlayerHost.Node(root, "EnemySprite", typeof(SpriteRenderer));
			PlayerHost.Node(root, "EnemySprite/AuraEmitter", typeof(ParticleSystem));
			PlayerHost.Node(root, "ShadowSprite", typeof(SpriteRenderer));
			PlayerHost.Node(root, "EnemyLeftHand");
			PlayerHost.Node(root, "EnemyRightHand");
			GameObject hurtBox = PlayerHost.Node(root, Globals.enemyHBStr, typeof(CircleCollider2D));
			hurtBox.layer = LayerMask.NameToLayer("EnemyHurtBox");
			hurtBox.GetComponent<CircleCollider2D>().isTrigger = true;
			GameObject floor = PlayerHost.Node(root, Globals.enemyFCStr, typeof(CircleCollider2D));
			floor.layer = LayerMask.NameToLayer("EnemyFloorContact");
			floor.GetComponent<CircleCollider2D>().radius = 0.25f;
			root.AddComponent<Rigidbody2D>().gravityScale = 0f;
			root.AddComponent<Animator>();
			Health health = root.AddComponent<Health>();
			health.healthStat = new NumVarStat(EnemyMaxHealth);
			health.armorStat = new SyncedNumVarStat(0f);
			health.defenseStat = new SyncedNumVarStat(0f);
			health.evadeStat = new SyncedNumVarStat(0f);
			root.AddComponent<Movement>();
			root.AddComponent<Fall>().ignoreFall = new BoolVarStat(false);
			((Enemy)root.AddComponent(enemyType)).element = element;

			Enemy enemy = UnityEngine.Object.Instantiate(root, position, Quaternion.identity).GetComponent<Enemy>();
			EngineLoop.Step(1);
			return enemy;
		}

		/// <summary>
		/// An attack hitbox (AttackCircle.prefab: a trigger circle with an Attack) at the position,
		/// given the skill's attack info as a skill's hitbox is; it hits what it overlaps at the next
		/// physics step.
		/// </summary>
		public static Attack Hitbox(string skillCategory, string skillID, Vector3 position)
		{
			GameObject go = new GameObject("PlayerAttack");
			go.layer = LayerMask.NameToLayer("AllyAttack");
			go.transform.position = position;
			go.AddComponent<CircleCollider2D>().isTrigger = true;
			Attack attack = go.AddComponent<Attack>();
			attack.SetAttackInfo(skillCategory, skillID);
			return attack;
		}

		/// <summary>A treasure chest (TreasureChest.prefab) with the given loot table, stepped through Start.</summary>
		public static TreasureChest Chest(Vector3 position, string lootTableName)
		{
			GameObject root = AssetBundle.CreatePrefab("TreasureChest");
			PlayerHost.Node(root, "Sprite", typeof(SpriteRenderer));
			PlayerHost.Node(root, "ShadowSprite", typeof(SpriteRenderer));
			root.AddComponent<BoxCollider2D>();
			root.AddComponent<Animator>();
			TreasureChest chest = root.AddComponent<TreasureChest>();
			chest.lootTableName = lootTableName;
			chest.preventElemental = true;
			chest = UnityEngine.Object.Instantiate(root, position, Quaternion.identity).GetComponent<TreasureChest>();
			EngineLoop.Step(1);
			return chest;
		}

		/// <summary>
		/// A shop stand (ItemStoreItem/SkillStoreItem/HealStoreItem.prefab: icon, card sprite,
		/// light, name canvas, shadow and interact trigger under a kinematic body) at the position,
		/// given its serialized cost, stepped through Start.
		/// </summary>
		public static T Stand<T>(Vector3 position, float cost = 0f) where T : StoreItem
		{
			T made = UnityEngine.Object.Instantiate(StandPrefab<T>(cost), position, Quaternion.identity).GetComponent<T>();
			EngineLoop.Step(1);
			return made;
		}

		internal static GameObject StandPrefab<T>(float cost = 0f) where T : StoreItem
		{
			PriceMarkerPrefab();
			GameObject root = AssetBundle.CreatePrefab(typeof(T).Name);
			PlayerHost.Node(root, "ItemIcon", typeof(SpriteRenderer));
			PlayerHost.Node(root, "ItemSprite", typeof(SpriteRenderer));
			PlayerHost.Node(root, "ItemShadow", typeof(SpriteRenderer), typeof(SortSpriteLayer));
			PlayerHost.Node(root, "ItemLight", typeof(Light));
			PlayerHost.Node(root, "Canvas/ItemName", typeof(Text));
			PlayerHost.Node(root, "Canvas/TopText", typeof(Text));
			GameObject trigger = PlayerHost.Node(root, "ItemInteractTrigger", typeof(CircleCollider2D));
			trigger.GetComponent<CircleCollider2D>().isTrigger = true;
			trigger.GetComponent<CircleCollider2D>().radius = 1f;
			root.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
			root.AddComponent<Animator>();
			root.AddComponent<SortSpriteLayer>();
			T stand = root.AddComponent<T>();
			stand.costStat = new SyncedNumVarStat(cost);
			SkillStoreItem card = stand as SkillStoreItem;
			if (card != null)
			{
				card.rollRadius = 5f;
				card.standardSR = PlayerHost.Node(root, "StandardCard", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
				card.empoweredSR = PlayerHost.Node(root, "EmpoweredCard", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
				card.sigSR = PlayerHost.Node(root, "SignatureCard", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
			}
			return root;
		}

		/// <summary>
		/// A talking NPC of a special room (SlotsNpc/ShufflerNpc.prefab: animator, talk trigger,
		/// the slot reels or the cards' holder) with its dialog, at the position, stepped through
		/// Start. The shuffler's cards are SkillStoreItem.prefab.
		/// </summary>
		public static T Npc<T>(string dialogID, Vector3 position) where T : global::Npc
		{
			AssetBundle.RegisterAsset("Assets/Prefabs/Items/SkillStoreItem.prefab", StandPrefab<SkillStoreItem>());
			GameObject explosion = Host.Prefab("Assets/Prefabs/Effects/Explosion.prefab", typeof(Animator));
			PlayerHost.Node(explosion, "ExplosionLight", typeof(Light));
			explosion.AddComponent<Explosion>();

			GameObject root = AssetBundle.CreatePrefab(typeof(T).Name);
			for (int i = 0; i < 3; i++)
			{
				PlayerHost.Node(root, "RollSprite" + i, typeof(SpriteRenderer));
			}
			PlayerHost.Node(root, "SkillItems");
			root.AddComponent<Animator>();
			CircleCollider2D trigger = root.AddComponent<CircleCollider2D>();
			trigger.isTrigger = true;
			trigger.radius = 1.5f;
			root.AddComponent<T>().myDialogID = dialogID;
			T npc = UnityEngine.Object.Instantiate(root, position, Quaternion.identity).GetComponent<T>();
			EngineLoop.Step(1);
			return npc;
		}

		/// <summary>The player presses Interact, and reads until the message is written out.</summary>
		public static void Talk()
		{
			PlayerHost.Press(KeyCode.F);
			EngineLoop.RunFor(3f);
		}

		/// <summary>
		/// The relic well of its room (RelicWell.prefab: a trigger that pulls dropped relics in) at
		/// the position.
		/// </summary>
		public static RelicWell Well(Vector3 position)
		{
			GameObject root = AssetBundle.CreatePrefab("RelicWell");
			CircleCollider2D trigger = root.AddComponent<CircleCollider2D>();
			trigger.isTrigger = true;
			trigger.radius = 3f;
			root.AddComponent<RelicWell>();
			AssetBundle.RegisterAsset("Assets/Prefabs/AreaEffects/RelicWell.prefab", root);
			RelicWell well = UnityEngine.Object.Instantiate(root, position, Quaternion.identity).GetComponent<RelicWell>();
			EngineLoop.Step(1);
			return well;
		}

		/// <summary>The player walks up to the stand and presses Interact.</summary>
		public static void Buy(global::Player player, StoreItem stand)
		{
			player.transform.position = stand.transform.position;
			EngineLoop.Step(5);
			PlayerHost.Press(KeyCode.F);
			EngineLoop.Step(1);
		}

		/// <summary>
		/// Lets the pickups in reach fly to the player, then walks the player over each one that
		/// landed farther, and back to where it stood.
		/// </summary>
		public static void Collect(global::Player player)
		{
			Vector3 start = player.transform.position;
			EngineLoop.RunFor(1f);
			EngineLoop.RunUntil(() => AllNear(start), 60);
			foreach (PickupItem pickup in Active<PickupItem>())
			{
				// Those taken already stay by the player (their pickup animation would end them).
				if (Vector2.Distance(pickup.transform.position, start) > 0.5f)
				{
					player.transform.position = pickup.transform.position;
					EngineLoop.Step(5);
				}
			}
			player.transform.position = start;
			EngineLoop.RunUntil(() => AllNear(start), 60);
		}

		private static bool AllNear(Vector3 position)
		{
			foreach (PickupItem pickup in Active<PickupItem>())
			{
				if ((pickup is Gold || pickup is Platinum) && Vector2.Distance(pickup.transform.position, position) > 0.5f)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>The active pickups of a kind in the scene.</summary>
		public static List<T> Active<T>() where T : PickupItem
		{
			return new List<T>(UnityEngine.Object.FindObjectsOfType<T>());
		}

		// ---- Prefabs ---------------------------------------------------------------------------

		/// <summary>A pooled particle effect: a particle system with the effect's component.</summary>
		private static void Effect<T>(string path, int count) where T : Component
		{
			Host.Prefab(path, typeof(ParticleSystem), typeof(T));
			PoolManager.CreatePool<T>(path, count);
		}

		/// <summary>PriceMarker.prefab: the marker and its shadow, the price canvas, and the gold and platinum sprites.</summary>
		private static void PriceMarkerPrefab()
		{
			GameObject marker = Host.Prefab("Assets/Prefabs/Environment/Store/PriceMarker.prefab", typeof(SortSpriteLayer));
			PlayerHost.Node(marker, "PriceMarkerSprite", typeof(SpriteRenderer));
			PlayerHost.Node(marker, "PriceMarkerShadow", typeof(SpriteRenderer), typeof(SortSpriteLayer));
			PlayerHost.Node(marker, "Canvas/Price", typeof(Text));
			PlayerHost.Node(marker, "Canvas", typeof(Canvas), typeof(RectTransform));
			marker.AddComponent<PriceMarker>().spriteVars = new[] { new Sprite(), new Sprite() };
		}

		/// <summary>A pool of the spawner's for a kind of pickup it holds none of yet.</summary>
		private static void AddPool(ItemSpawner.PoolType type, Func<GameObject> prefab, int count)
		{
			foreach (ItemSpawner.ItemPoolEntry entry in GameController.itemSpawner.itemPrefabs)
			{
				if (entry.poolType == type)
				{
					return;
				}
			}
			GameController.itemSpawner.itemPrefabs.Add(new ItemSpawner.ItemPoolEntry { poolType = type, itemPrefab = prefab(), itemPoolCount = count });
		}

		/// <summary>
		/// A pickup's prefab: a body (rigidbody, animator, sprite, movement) with its item hit box
		/// trigger, floor collider, icon, light and particle system.
		/// </summary>
		private static GameObject Pickup<T>(string name) where T : PickupItem
		{
			GameObject root = AssetBundle.CreatePrefab(name);
			root.layer = LayerMask.NameToLayer("Item");
			PlayerHost.Node(root, "Particle System", typeof(ParticleSystem));
			PlayerHost.Node(root, "ItemIcon", typeof(SpriteRenderer));
			PlayerHost.Node(root, "ItemLight", typeof(Light));
			PlayerHost.Node(root, "Canvas/TopText", typeof(Text));
			GameObject hitBox = PlayerHost.Node(root, "ItemHitBox", typeof(CircleCollider2D));
			hitBox.layer = root.layer;
			hitBox.GetComponent<CircleCollider2D>().isTrigger = true;
			hitBox.GetComponent<CircleCollider2D>().radius = 0.5f;
			GameObject floor = PlayerHost.Node(root, "ItemFloorCollider", typeof(CircleCollider2D));
			floor.layer = root.layer;
			floor.GetComponent<CircleCollider2D>().radius = 0.25f;
			root.AddComponent<Rigidbody2D>().gravityScale = 0f;
			root.AddComponent<Animator>();
			root.AddComponent<SpriteRenderer>();
			root.AddComponent<Movement>();
			T pickup = root.AddComponent<T>();
			pickup.players = new List<global::Player>();
			// Relics and arcana on the floor are taken with Interact.
			if (pickup is ItemDrop)
			{
				((ItemDrop)(object)pickup).itemID = string.Empty;
				pickup.requireInteract = true;
				pickup.autoPickup = false;
			}
			if (pickup is SkillDrop)
			{
				((SkillDrop)(object)pickup).skillID = string.Empty;
				pickup.requireInteract = true;
				pickup.autoPickup = false;
			}
			return root;
		}
	}
}
