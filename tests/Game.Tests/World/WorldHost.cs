using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Tests
{
	/// <summary>
	/// The host's part for the world around the players, on top of PlayerHost.Begin: what
	/// GameController's Awake and its loading coroutines make for it (the enemy skill variants, the
	/// effect pools, the item spawner's pickups, the loading screen, the stage banner, the fades, the
	/// camera rig), the prefabs the game loads by path (enemies and bosses with the children Entity,
	/// Enemy, Health and Fall look up, their skill objects, chests, portals, the ghost), and a running
	/// GameController for scene loads.
	///
	/// Use: WorldHost.Begin() in place of PlayerHost.Begin(), then PlayerHost.Spawn().
	/// </summary>
	public static class WorldHost
	{
		public const float EnemyMaxHealth = 100f;

		/// <summary>PlayerHost.Begin in the given scene, plus the world's data, pools and singletons.</summary>
		public static string Begin(string sceneName = "PlayerRoom")
		{
			string dir = PlayerHost.Begin(sceneName);
			RegisterPrefabs();

			// GameController.InitData: the enemy skill variants.
			StatManager.LoadEnemySkills("FFA");
			StatManager.LoadEnemySkills("Only");
			StatManager.LoadEnemySkills("Scaled");
			StatManager.LoadEnemySkills("AsAlly");

			// The game's statics outlive a test: the enemy prefab cache and the run's counters.
			Enemy._enemyPrefabObjects = null;
			Level.enemiesDefeatedCount = 0;
			GameController.tierCount = 0;
			GameController.baseDifficulty = 0;
			GameController.stageCount = 0;
			GameController.totalTime = 0f;
			GameController.queuedLevelName = string.Empty;
			GameController.curSkipLevelLoadFrame = 0;
			GameController.pvp = false;
			GameController.resetCameraOnLoadLevel = true;
			// GameController.InitEntityLists: the one list PlayerHost leaves.
			typeof(GameController).GetField("previousPlayers", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)
				.SetValue(null, new List<global::Player>());

			// GameController.LoadEffectsPools: the enemies' spawn cards and the effects the world's
			// paths take from.
			PoolManager.CreatePool<Arcana>("Assets/Prefabs/Items/Arcana.prefab", 4);
			PoolManager.CreatePool<ConfettiEffect>("Assets/Prefabs/Effects/ConfettiEffect.prefab", 3);
			PoolManager.CreatePool<StunEffect>("Assets/Prefabs/Effects/StunEffect.prefab", 4);
			PoolManager.CreatePool<PowerUpEffect>("Assets/Prefabs/Effects/PowerUpEffect.prefab", 4);
			PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/IceFloorBurst.prefab", 4);
			PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/WaterExplosion.prefab", 4);
			PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/ArmorDissipateEffect.prefab", 2);
			PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/SparkleAura.prefab", 5);
			PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/CursedAuraBurstEffect.prefab", 2);
			PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/GenericSparkEmitter.prefab", 2);
			PoolManager.CreatePool<EmoteEmitter>("Assets/Prefabs/Effects/UI/EmoteEmitter.prefab", 2);
			PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/SparkleEffect.prefab", 2);
			PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/FloorFlameBurstEffect.prefab", 2);
			PoolManager.CreatePool<FloorCrackEffect>("Assets/Prefabs/Effects/FloorCrackEffect.prefab", 10);
			PoolManager.CreatePool<WaterDropEmitter>("Assets/Prefabs/Effects/WaterDropEmitter.prefab", 4);
			PoolManager.CreatePool<IcicleFormEffect>("Assets/Prefabs/Effects/IcicleFormEffect.prefab", 4);

			// GameController.LoadSecondaryDependencies: the item spawner (PlayerHost's, its pools made
			// at its Start) holds a pool of coins too; the stage title banner.
			AddPool(ItemSpawner.PoolType.Gold, "Gold", typeof(Gold), 10);
			AddPool(ItemSpawner.PoolType.Platinum, "Platinum", typeof(Platinum), 5);
			AddPool(ItemSpawner.PoolType.HealthPowerup, "HealthPowerup", typeof(HealthPowerup), 5);
			AddPool(ItemSpawner.PoolType.SoulPowerup, "SoulPowerup", typeof(SoulPowerup), 5);
			UnityEngine.Object.Instantiate(ChaosBundle.Get("Assets/Prefabs/Effects/CastingCirclePool.prefab")).name = "CastingCirclePool";
			GameController.stageTitleUI = UnityEngine.Object.Instantiate(ChaosBundle.Get("Assets/Prefabs/UI/StageTitleUI.prefab")).GetComponent<StageTitleUI>();

			// The death summary's slideshow of the run's moments (GameUI.prefab's DeathSummary/Moments).
			GameObject moments = PlayerHost.Node(GameUI.deathSummary.gameObject, "Moments", typeof(Image));
			PlayerHost.Node(moments, "MomentsViewer1", typeof(RawImage));
			PlayerHost.Node(moments, "MomentsViewer2", typeof(RawImage));
			moments.AddComponent<MomentsManager>();

			// GameController.LoadCoreDependencies: the loading screen.
			var loading = new GameObject("LoadingScreen");
			loading.AddComponent<Canvas>();
			PlayerHost.Node(loading, "Background", typeof(Image));
			PlayerHost.Node(loading, "PromptText", typeof(Text));
			PlayerHost.Node(loading, "ProgressText", typeof(Text));
			GameController.loadingScreen = loading.AddComponent<LoadingScreen>();

			// GameController.LoadSecondaryDependencies: the screen's fades.
			var overlay = new GameObject("OverlayEffects");
			overlay.AddComponent<Canvas>();
			PlayerHost.Node(overlay, "Image", typeof(RectTransform), typeof(Image));
			overlay.AddComponent<Animator>();
			GameController.overlayEffects = overlay.AddComponent<OverlayEffects>();

			// The scene's camera rig (GameController.Start takes its CameraController).
			GameObject cam = Camera.main.gameObject;
			PlayerHost.Node(cam, "CameraHurtEffect", typeof(CameraHurtEffect));
			PlayerHost.Node(cam, "CameraWorldPosition");
			cam.AddComponent<UnityStandardAssets.ImageEffects.Blur>();
			cam.AddComponent<UnityStandardAssets.ImageEffects.ColorCorrectionCurves>();
			cam.AddComponent<Movement>();
			GameController.cameraController = cam.AddComponent<CameraController>();
			return dir;
		}

		/// <summary>
		/// An enemy prefab of the given class at Assets/Prefabs/Enemies/{name}.prefab: a body on the
		/// Enemy layer with a rigidbody, animator, health, movement and fall, its sprite, shadow, hurt
		/// box, floor contact and attack collider.
		/// </summary>
		public static GameObject EnemyPrefab(string name, Type enemyType, float maxHealth = EnemyMaxHealth, string folder = "Enemies", string spriteName = "EnemySprite", params string[] parts)
		{
			GameObject root = AssetBundle.CreatePrefab(name);
			root.layer = LayerMask.NameToLayer("Enemy");
			var material = new Material();
			material.SetFloat("_PaletteCount", 8f);
			material.SetColor("_OutlineColor", Color.clear);
			var sprite = PlayerHost.Node(root, spriteName, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
			sprite.sharedMaterial = material;
			sprite.sprite = new Sprite { rect = new Rect(0f, 0f, 32f, 32f), pivot = new Vector2(16f, 0f), pixelsPerUnit = 16f };
			PlayerHost.Node(root, "ShadowSprite", typeof(SpriteRenderer));
			GameObject hurtBox = PlayerHost.Node(root, Globals.enemyHBStr, typeof(CircleCollider2D));
			hurtBox.layer = LayerMask.NameToLayer("EnemyHurtBox");
			hurtBox.GetComponent<CircleCollider2D>().isTrigger = true;
			hurtBox.transform.localPosition = new Vector3(0f, 0.75f, 0f);
			GameObject floor = PlayerHost.Node(root, Globals.enemyFCStr, typeof(CircleCollider2D));
			floor.layer = LayerMask.NameToLayer("EnemyFloorContact");
			floor.GetComponent<CircleCollider2D>().radius = 0.25f;
			GameObject attack = PlayerHost.Node(root, "EnemyAttack", typeof(CircleCollider2D), typeof(Attack));
			attack.layer = LayerMask.NameToLayer("EnemyAttack");
			attack.GetComponent<CircleCollider2D>().isTrigger = true;
			attack.GetComponent<CircleCollider2D>().enabled = false;
			// The parts the enemy's class looks up ("Name" or "Name:Component").
			foreach (string part in parts)
			{
				string[] pathAndType = part.Split(':');
				PlayerHost.Node(root, pathAndType[0], pathAndType.Length > 1 ? new[] { Type.GetType("UnityEngine." + pathAndType[1] + ", UnityEngine") } : new Type[0]);
			}

			root.AddComponent<Rigidbody2D>().gravityScale = 0f;
			root.AddComponent<Animator>();
			Health health = root.AddComponent<Health>();
			health.healthStat = new NumVarStat(maxHealth);
			health.armorStat = new SyncedNumVarStat(0f);
			health.defenseStat = new SyncedNumVarStat(0f);
			health.evadeStat = new SyncedNumVarStat(0f);
			root.AddComponent<Movement>();
			root.AddComponent<Fall>().ignoreFall = new BoolVarStat(false);
			root.AddComponent(enemyType);
			AssetBundle.RegisterAsset("Assets/Prefabs/" + folder + "/" + name + ".prefab", root);
			return root;
		}

		private static bool prefabsRegistered;

		/// <summary>The prefabs the world's singletons and pools are made from.</summary>
		public static void RegisterPrefabs()
		{
			if (prefabsRegistered)
			{
				return;
			}
			prefabsRegistered = true;

			GameObject card = Host.Prefab("Assets/Prefabs/Items/Arcana.prefab", typeof(Animator));
			PlayerHost.Node(card, "BGSprite/AuraEmitter", typeof(ParticleSystem));
			PlayerHost.Node(card, "BGSprite", typeof(SpriteRenderer));
			PlayerHost.Node(card, "IconSprite", typeof(SpriteRenderer));
			PlayerHost.Node(card, "ShadowSprite", typeof(SpriteRenderer));
			PlayerHost.Node(card, "Light", typeof(Light));
			card.AddComponent<Arcana>();

			Effect("Assets/Prefabs/Effects/ConfettiEffect.prefab", typeof(ConfettiEffect));
			Effect("Assets/Prefabs/Effects/PowerUpEffect.prefab", typeof(PowerUpEffect));
			Effect("Assets/Prefabs/Effects/IceFloorBurst.prefab", typeof(ParticleEffect));
			Effect("Assets/Prefabs/Effects/WaterExplosion.prefab", typeof(ParticleEffect));
			Effect("Assets/Prefabs/Effects/ArmorDissipateEffect.prefab", typeof(ParticleEffect));
			Effect("Assets/Prefabs/Effects/SparkleAura.prefab", typeof(ParticleEffect));
			Effect("Assets/Prefabs/Effects/CursedAuraBurstEffect.prefab", typeof(ParticleEffect));
			Effect("Assets/Prefabs/Effects/GenericSparkEmitter.prefab", typeof(ParticleEffect));
			Effect("Assets/Prefabs/Effects/SparkleEffect.prefab", typeof(ParticleEffect));
			Effect("Assets/Prefabs/Effects/FloorFlameBurstEffect.prefab", typeof(ParticleEffect));
			Host.Prefab("Assets/Prefabs/Effects/FloorCrackEffect.prefab", typeof(Animator), typeof(SpriteRenderer), typeof(FloorCrackEffect));
			GameObject pillar = Host.Prefab("Assets/Prefabs/AreaEffects/EarthPillar.prefab", typeof(Animator));
			PlayerHost.Node(pillar, "Sprite", typeof(SpriteRenderer));
			PlayerHost.AttackBox(pillar, typeof(CircleCollider2D));
			pillar.AddComponent<EarthPillar>();

			// The emotes over heads: a particle effect for each.
			GameObject emotes = Host.Prefab("Assets/Prefabs/Effects/UI/EmoteEmitter.prefab");
			EmoteEmitter emitter = emotes.AddComponent<EmoteEmitter>();
			foreach (System.Reflection.FieldInfo field in typeof(EmoteEmitter).GetFields())
			{
				if (field.FieldType == typeof(ParticleEffect))
				{
					field.SetValue(emitter, PlayerHost.Node(emotes, field.Name, typeof(ParticleSystem), typeof(ParticleEffect)).GetComponent<ParticleEffect>());
				}
			}

			// The co-op ghost a dead player leaves: a body, and its tagged collider that souls touch.
			GameObject ghost = Host.Prefab("Assets/Prefabs/Player/Ghost.prefab", typeof(Rigidbody2D));
			ghost.GetComponent<Rigidbody2D>().gravityScale = 0f;
			PlayerHost.Node(ghost, "Sprite", typeof(SpriteRenderer));
			PlayerHost.Node(ghost, "EmoteTrans");
			GameObject ghostBody = PlayerHost.Node(ghost, "GhostHurtBox", typeof(CircleCollider2D));
			ghostBody.tag = "Ghost";
			ghostBody.GetComponent<CircleCollider2D>().isTrigger = true;
			ghost.AddComponent<Ghost>();

			Effect("Assets/Prefabs/Effects/WaterDropEmitter.prefab", typeof(WaterDropEmitter));
			Host.Prefab("Assets/Prefabs/Effects/IcicleFormEffect.prefab", typeof(ParticleSystem), typeof(IcicleFormEffect));
			GameObject stun = Host.Prefab("Assets/Prefabs/Effects/StunEffect.prefab");
			for (int i = 0; i < 5; i++)
			{
				PlayerHost.Node(stun, "Star" + i, typeof(Animator));
			}
			stun.AddComponent<StunEffect>();

			GameObject title = Host.Prefab("Assets/Prefabs/UI/StageTitleUI.prefab", typeof(Canvas), typeof(Animator));
			PlayerHost.Node(title, "StageTitle", typeof(Text), typeof(Outline));
			PlayerHost.Node(title, "Underline", typeof(RectTransform), typeof(Image), typeof(Outline));
			PlayerHost.Node(title, "Number", typeof(Text));
			StageTitleUI titleUI = title.AddComponent<StageTitleUI>();
			titleUI.anim = title.GetComponent<Animator>();
			titleUI.canvas = title.GetComponent<Canvas>();
			titleUI.numberText = title.transform.Find("Number").GetComponent<Text>();
			titleUI.stageTitleOutline = title.transform.Find("StageTitle").GetComponent<Outline>();
			titleUI.underlineOutline = title.transform.Find("Underline").GetComponent<Outline>();

			GameObject bar = Host.Prefab("Assets/Prefabs/UI/EnemyHealthBar.prefab");
			PlayerHost.Node(bar, "EnemyName", typeof(Text));
			PlayerHost.Node(bar, "HealthBarHurtFill", typeof(Image));
			PlayerHost.Node(bar, "HealthBarFill", typeof(Image));
			PlayerHost.Node(bar, "ShieldBarFill", typeof(Image));
			bar.AddComponent<EnemyHealthBar>().hurtFillSpeed = 100f;

			GameObject circle = Host.Prefab("Assets/Prefabs/Effects/CastingCircle.prefab", typeof(Animator));
			PlayerHost.Node(circle, "CastingCircleCanvas/Circle", typeof(Image));
			circle.AddComponent<CastingCircle>();
			Host.Prefab("Assets/Prefabs/Effects/CastingCirclePool.prefab", typeof(CastingCirclePool));

			// The ice boss's skill objects: its water bombs and ice lances.
			GameObject bomb = Host.Prefab("Assets/Prefabs/ThrownItems/WaterBomb.prefab", typeof(Rigidbody2D), typeof(Animator), typeof(Movement));
			bomb.GetComponent<Rigidbody2D>().gravityScale = 0f;
			PlayerHost.Node(bomb, "Sprite", typeof(SpriteRenderer));
			PlayerHost.Node(bomb, "FloorContact", typeof(CircleCollider2D));
			PlayerHost.AttackBox(bomb, typeof(CircleCollider2D));
			bomb.AddComponent<WaterBomb>();
			Projectile("Assets/Prefabs/Projectiles/IceLance.prefab").AddComponent<IceLance>();
			Projectile("Assets/Prefabs/Projectiles/WaterBarrage.prefab", typeof(Movement)).AddComponent<WaterBarrage>();
			Projectile("Assets/Prefabs/Projectiles/IceArrow.prefab").AddComponent<IceShard>();

			GameObject fallMove = Host.Prefab(Constants.Effects + "FallMoveEffect.prefab");
			PlayerHost.Node(fallMove, "Sprite", typeof(SpriteRenderer));
			PlayerHost.Node(fallMove, "Light", typeof(Light));
			PlayerHost.Node(fallMove, "Trail", typeof(TrailRenderer));
			fallMove.AddComponent<FallMoveEffect>();

			// A portal between rooms (its return portal is made from the prefab).
			GameObject portal = Host.Prefab("Assets/Prefabs/Environment/Portal.prefab");
			PortalParts(portal);
			portal.AddComponent<global::Portal>();

			// The boss's chest and the exit portal with its level loader.
			GameObject chest = Host.Prefab("Assets/Prefabs/Environment/Destructibles/TreasureChest.prefab", typeof(Animator), typeof(BoxCollider2D));
			chest.AddComponent<TreasureChest>();
			GameObject exit = Host.Prefab("Assets/Prefabs/Environment/ExitPortal.prefab", typeof(Animator));
			PlayerHost.Node(exit, "NextLevelLoader", typeof(BoxCollider2D), typeof(NextLevelLoader));
			exit.AddComponent<ExitPortal>();
		}

		/// <summary>The ice boss's prefab (Assets/Prefabs/Bosses/IceBoss.prefab), with its wheel and arms.</summary>
		public static GameObject IceBossPrefab(float maxHealth)
		{
			GameObject prefab = EnemyPrefab("IceBoss", typeof(IceBoss), maxHealth, "Bosses", "IceBossSprite",
				"IceWheel:Animator", "IceWheel/Center:SpriteRenderer", "PointArm", "AttackOrigin", "RightArm", "LeftArm");
			prefab.transform.Find(Globals.enemyHBStr).GetComponent<CircleCollider2D>().radius = 1.5f;
			return prefab;
		}

		/// <summary>
		/// A boss room at the origin, as a boss level holds it: its floor trigger (4 by 2), the wall
		/// that seals it, the boss's spot (0, 2) and the exit's (0, 6), and the duel's two spots.
		/// </summary>
		public static BossRoomEventHandler BossRoom(string bossID)
		{
			var roomObj = new GameObject("BossRoom");
			PlayerHost.Node(roomObj, "TriggerWall", typeof(BoxCollider2D));
			PlayerHost.Node(roomObj, "ExitPosition").transform.localPosition = new Vector3(0f, 6f, 0f);
			PlayerHost.Node(roomObj, "BossSpawnPosition").transform.localPosition = new Vector3(0f, 2f, 0f);
			var trigger = roomObj.AddComponent<BoxCollider2D>();
			trigger.isTrigger = true;
			trigger.size = new Vector2(4f, 2f);
			var room = roomObj.AddComponent<BossRoomEventHandler>();
			room.bossID = bossID;
			room.bossIntroDialogID = bossID + "-Intro";
			room.bossVictoryDialogID = bossID + "-Victory";
			room.playerPvpStartLoc = new[] { new Vector3(-3f, 0f, 0f), new Vector3(3f, 0f, 0f) };
			return room;
		}

		/// <summary>Cancel pressed and released (by the keyboard player) until the condition holds.</summary>
		public static bool SkipDialog(Func<bool> until)
		{
			for (int i = 0; i < 1200 && !until(); i++)
			{
				Input.SetKey(KeyCode.Escape, i % 2 == 0);
				EngineLoop.Step(1);
			}
			Input.SetKey(KeyCode.Escape, false);
			return until();
		}

		/// <summary>
		/// The GameController, kept across scene loads and running its frames (it finishes
		/// LoadLevel's queued loads, fades the loading screen out once a scene is loaded, runs the
		/// game's clock). Its Awake is the program's whole boot (J01): the host has done its part
		/// here, so the object wakes as already awoken and goes on from its Start.
		/// </summary>
		public static GameController Controller()
		{
			const System.Reflection.BindingFlags Any = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic;
			var go = new GameObject("GameController");
			go.SetActive(false);
			GameController controller = go.AddComponent<GameController>();
			typeof(MonoBehaviour).GetField("awoken", Any).SetValue(controller, true);
			typeof(GameController).GetField("instance", Any).SetValue(null, controller);
			UnityEngine.Object.DontDestroyOnLoad(go);
			GameController.coreDependenciesLoaded = true;
			GameController.secondaryDependenciesLoaded = true;
			GameController.effectsPoolsLoaded = true;
			// Its FixedUpdate runs the game's clock from now on.
			UnityEngine.Object.Destroy(GameObject.Find("GameClock"));
			go.SetActive(true);
			// Its Start, as at the boot.
			EngineLoop.Step(1);
			return controller;
		}

		/// <summary>
		/// Player 2 joined with a gamepad (attached now, or the one attached last), as
		/// CharacterSelectUI.Join does it, stepped through its Start.
		/// </summary>
		public static global::Player SpawnSecondPlayer(bool attachPad = true)
		{
			InControl.InputDevice pad = attachPad ? AttachPad() : InControl.InputManager.Devices[InControl.InputManager.Devices.Count - 1];
			ChaosInputDevice dev = InputController.ClaimInputDevice(new ChaosInputDevice(pad));
			global::Player player = global::Player.Spawn(dev);
			player.AssignPlayerID(1);
			global::Player.UpdateActivePlayers();
			EngineLoop.Step(1);
			return player;
		}

		/// <summary>A second controller plugged in (an Xbox 360 pad).</summary>
		public static InControl.InputDevice AttachPad()
		{
			var pad = new InControl.UnityInputDevice(new CoopPadProfile());
			InControl.InputManager.AttachDevice(pad);
			return pad;
		}

		/// <summary>
		/// What the title screen reads beside it (GameController.LoadCoreDependencies and
		/// LoadSecondaryDependencies): the mouse cursor, and the character select panels.
		/// </summary>
		public static void TitleUIs()
		{
			GameObject cursor = Host.Prefab("Assets/Prefabs/UI/ChaosMouseCursor.prefab", typeof(Canvas));
			PlayerHost.Node(cursor, "Cursor", typeof(Image));
			cursor.AddComponent<ChaosMouseCursor>();
			GameController.mouseCursor = UnityEngine.Object.Instantiate(cursor).GetComponent<ChaosMouseCursor>();
			GameObject select = Host.Prefab("Assets/Prefabs/UI/CharacterSelectUI.prefab", typeof(Canvas));
			PlayerHost.Node(select, "PlayerText", typeof(Text));
			PlayerHost.Node(select, "PromptText", typeof(Text));
			select.AddComponent<CharacterSelectUI>();
			GameController.characterSelectUI = UnityEngine.Object.Instantiate(select).GetComponent<CharacterSelectUI>();
		}

		/// <summary>A gamepad as InControl describes one (an Xbox 360 pad), read from joystick buttons.</summary>
		private class CoopPadProfile : InControl.UnityInputDeviceProfile
		{
			public CoopPadProfile()
			{
				Name = "Xbox 360 Controller";
				Meta = "Xbox 360 Controller";
				ButtonMappings = new[]
				{
					new InControl.InputControlMapping { Handle = "A", Target = InControl.InputControlType.Action1, Source = KeyCodeButton(KeyCode.JoystickButton0) },
					new InControl.InputControlMapping { Handle = "B", Target = InControl.InputControlType.Action2, Source = KeyCodeButton(KeyCode.JoystickButton1) },
					new InControl.InputControlMapping { Handle = "Start", Target = InControl.InputControlType.Start, Source = KeyCodeButton(KeyCode.JoystickButton7) }
				};
			}
		}

		/// <summary>An enemy's blow of the given damage to the player.</summary>
		public static void Wound(global::Player player, int damage)
		{
			var blow = new AttackInfo();
			blow.skillID = "NeutralKnightAttack";
			blow.skillCategory = Enemy.globalEnemySkillCategory;
			blow.damage = damage;
			player.health.TakeDamage(blow, null);
		}

		/// <summary>A player's blow of the given damage to an enemy.</summary>
		public static void Wound(Entity target, global::Player attacker, int damage)
		{
			var blow = new AttackInfo();
			blow.skillID = "WindSlashBasic";
			blow.skillCategory = attacker.skillCategory;
			blow.entity = attacker;
			blow.damage = damage;
			target.health.TakeDamage(blow, attacker);
		}

		/// <summary>
		/// The player's basic attack (skill 0, the left mouse button) aimed with the mouse at the
		/// target, and the frames of its swing.
		/// </summary>
		public static void Strike(global::Player player, Entity target)
		{
			Input.SetMousePosition(Camera.main.WorldToScreenPoint(target.hurtBoxTransform.position));
			Input.SetKey(KeyCode.Mouse0, true);
			EngineLoop.Step(2);
			Input.SetKey(KeyCode.Mouse0, false);
			EngineLoop.Step(20);
		}

		/// <summary>
		/// A pool of the item spawner's (Assets/Prefabs/Items/{name}.prefab: a pickup's body, its
		/// particles, hit box and floor collider), where it holds none of that kind yet.
		/// </summary>
		private static void AddPool(ItemSpawner.PoolType type, string name, Type pickupType, int count)
		{
			if (GameController.itemSpawner.itemPrefabs.Exists(entry => entry.poolType == type))
			{
				return;
			}
			string path = "Assets/Prefabs/Items/" + name + ".prefab";
			GameObject prefab = ChaosBundle.Get(path);
			if (prefab.GetComponent(pickupType) == null)
			{
				prefab = Host.Prefab(path, typeof(Rigidbody2D), typeof(Animator), typeof(SpriteRenderer), typeof(Movement));
				prefab.GetComponent<Rigidbody2D>().gravityScale = 0f;
				PlayerHost.Node(prefab, "Particle System", typeof(ParticleSystem));
				GameObject hitBox = PlayerHost.Node(prefab, "ItemHitBox", typeof(CircleCollider2D));
				hitBox.GetComponent<CircleCollider2D>().isTrigger = true;
				PlayerHost.Node(prefab, "ItemFloorCollider", typeof(CircleCollider2D)).GetComponent<CircleCollider2D>().radius = 0.25f;
				PickupItem pickup = (PickupItem)prefab.AddComponent(pickupType);
				pickup.players = new List<global::Player>();
				if (pickup is SoulPowerup soul)
				{
					// Only a ghost takes a soul: it does not fly to the living.
					soul.autoPickup = false;
					soul.itemLight = PlayerHost.Node(prefab, "ItemLight", typeof(Light)).GetComponent<Light>();
					soul.auraEmitter = PlayerHost.Node(prefab, "AuraEmitter", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
					soul.sparkEmitter = PlayerHost.Node(prefab, "SparkEmitter", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
				}
			}
			GameController.itemSpawner.itemPrefabs.Add(new ItemSpawner.ItemPoolEntry { itemPrefab = prefab, itemPoolCount = count, poolType = type });
		}

		/// <summary>The children a Portal looks up, and its trigger.</summary>
		public static void PortalParts(GameObject portal)
		{
			PlayerHost.Node(portal, "PortalLight", typeof(Light));
			PlayerHost.Node(portal, "PortalSprite", typeof(SpriteRenderer));
			PlayerHost.Node(portal, "CircleEmitter", typeof(ParticleSystem));
			PlayerHost.Node(portal, "EdgeEmitter", typeof(ParticleSystem));
			if (portal.GetComponent<CircleCollider2D>() == null)
			{
				portal.AddComponent<CircleCollider2D>().isTrigger = true;
			}
		}

		/// <summary>A projectile prefab: its body, sprite and attack box, for its projectile class.</summary>
		public static GameObject Projectile(string path, params Type[] components)
		{
			GameObject projectile = Host.Prefab(path, typeof(Rigidbody2D), typeof(Animator));
			projectile.GetComponent<Rigidbody2D>().gravityScale = 0f;
			foreach (Type t in components)
			{
				projectile.AddComponent(t);
			}
			PlayerHost.Node(projectile, "ProjectileSprite", typeof(SpriteRenderer));
			PlayerHost.Node(projectile, "WallCollider", typeof(CircleCollider2D)).GetComponent<CircleCollider2D>().radius = 0.125f;
			PlayerHost.AttackBox(projectile, typeof(CircleCollider2D));
			return projectile;
		}

		/// <summary>A particle effect prefab: its emitter child and its effect component.</summary>
		public static GameObject Effect(string path, params Type[] components)
		{
			GameObject effect = Host.Prefab(path);
			PlayerHost.Node(effect, "Emitter", typeof(ParticleSystem));
			foreach (Type t in components)
			{
				effect.AddComponent(t);
			}
			return effect;
		}
	}
}
