using System;
using Chaos;
using InControl;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Tests
{
	/// <summary>
	/// The host's part for a player character: the game's data and singletons that GameController's
	/// Awake and its scene would hold, the player prefab (Assets/Prefabs/Player/Player.prefab) with
	/// the children Player and Entity look up, the prefabs Player.Start instantiates, and the keyboard.
	///
	/// Use: PlayerHost.Begin() in place of Host.Begin(), then PlayerHost.Spawn() for a joined player
	/// (what CharacterSelectUI.Join does), or let a CharacterSelectUI do it. Keys through
	/// UnityEngine.Input.SetKey (the keyboard profile: WASD move, Mouse0/Space/Mouse1/Q/E/R skills 0-5,
	/// F interact, Space/Return confirm).
	/// </summary>
	public static class PlayerHost
	{
		public const string PlayerPrefabPath = "Assets/Prefabs/Player/Player.prefab";
		public const float PlayerMaxHealth = 500f;
		public const int PaletteCount = 64;
		public const string TrainingDummyPrefabPath = "Assets/Prefabs/Enemies/TrainingDummy.prefab";

		/// <summary>The prefabs built here by asset path, built once and registered at every Begin.</summary>
		private static readonly System.Collections.Generic.Dictionary<string, GameObject> prefabs = new System.Collections.Generic.Dictionary<string, GameObject>();

		/// <summary>
		/// The pooled particle effects (GameController.LoadEffectsPools) that the player's paths here
		/// emit: the component each pool hands out, and its prefab.
		/// </summary>
		private static readonly (Type type, string path)[] effectPools =
		{
			(typeof(HitSparkEmitter), "Assets/Prefabs/Effects/HitSparkEmitter.prefab"),
			(typeof(FireBurst), FireBurst.prefabPath),
			(typeof(RockDebrisEmitter), "Assets/Prefabs/Effects/RockDebrisEmitter.prefab"),
			(typeof(RockMedDebrisEmitter), "Assets/Prefabs/Effects/RockMedDebrisEmitter.prefab"),
			(typeof(SectionedTrailEmitter), "Assets/Prefabs/Effects/Lightning/LightningLine.prefab"),
			(typeof(ParticleEffect), "Assets/Prefabs/Effects/SmokeEmitter.prefab"),
			(typeof(ParticleEffect), "Assets/Prefabs/Effects/RockFormEffect.prefab"),
			(typeof(ParticleEffect), "Assets/Prefabs/Effects/SnowEmitter.prefab"),
			(typeof(ParticleEffect), "Assets/Prefabs/Effects/Ice/IcicleBreakEffect.prefab"),
			(typeof(ParticleEffect), "Assets/Prefabs/Effects/Ice/IcicleFloorBreakEffect.prefab"),
			(typeof(ParticleEffect), "Assets/Prefabs/Effects/Lightning/LightningAuraEffect.prefab"),
			(typeof(ParticleEffect), "Assets/Prefabs/Effects/Lightning/LightningHitEffect.prefab"),
			(typeof(ParticleEffect), "Assets/Prefabs/Effects/Air/AirWaveShockwave.prefab"),
			(typeof(ParticleEffect), "Assets/Prefabs/Effects/ChaosLightningBurst.prefab"),
			(typeof(ParticleEffect), "Assets/Prefabs/Effects/Lightning/LightningField.prefab"),
		};

		/// <summary>
		/// A fresh engine in the given scene (not the museum nor PvP by default) with what the
		/// GameController would have set up by then: the game's data as its Awake loads it (a first
		/// run: no save), the keyboard attached, the singletons of its scene (input controller, sound
		/// manager, time scale controller, GameUI, item spawner, unlock notifier, status bars, a main
		/// camera), the effect pools the player's paths use, and its stopwatch clock.
		/// </summary>
		public static string Begin(string sceneName = "PlayerRoom")
		{
			string dir = Host.Begin(sceneName);

			// GameController.InitEntityLists and the join flags, as at a program start (the game's statics
			// outlive a test).
			GameController.playerScripts = new global::Player[GameController.maxPlayerCount];
			GameController.activePlayers = new global::Player[0];
			GameController.players = new System.Collections.Generic.List<GameObject>();
			GameController.ghosts = new System.Collections.Generic.List<GameObject>();
			GameController.allies = new System.Collections.Generic.List<GameObject>();
			GameController.enemies = new System.Collections.Generic.List<GameObject>();
			GameController.bosses = new System.Collections.Generic.List<GameObject>();
			GameController.coopOn = false;
			GameController.p1Joined = false;
			GameController.p2Joined = false;
			LoadingScreen.loading = false;

			// GameController.Awake's data steps (a first run: no save yet).
			ChaosBundle.LoadBundle();
			ChaosStopwatch.InitStopwatch();
			GameDataManager.gameSettings = new GameSettings();
			GameDataManager.gameData = new GameData();
			StatManager.LoadPlayerSkills(string.Empty);
			StatManager.LoadEnemySkills(string.Empty);
			LootManager.Initialize();
			ChaosCollisions.InitializeLayermasks();

			RegisterPrefabs();

			// GameController.LoadEffectsPools: the pools and pool objects a player's paths take from.
			PoolManager.CreatePool<SpawnPortal>(SpawnPortal.prefabPath, 2);
			PoolManager.CreatePool<DustEmitter>("Assets/Prefabs/Effects/DustEmitter.prefab", 2);
			PoolManager.CreatePool<OverheadPrompt>(OverheadPrompt.prefabPath, 2);
			foreach ((Type type, string path) in effectPools)
			{
				typeof(PoolManager).GetMethod("CreatePool").MakeGenericMethod(type).Invoke(null, new object[] { path, 2 });
			}
			Make("DashAirBurstPool", "Assets/Prefabs/Effects/DashAirBurstPool.prefab");
			Make("OverheadNumberPool", "Assets/Prefabs/Effects/OverheadNumberPool.prefab");
			Make("CastingCirclePool", "Assets/Prefabs/Effects/CastingCirclePool.prefab");

			// The scene's singletons: InputController.prefab (InControlManager + InputController), SoundManager,
			// TimeScaleController, a main camera.
			var input = new GameObject("InputController");
			input.AddComponent<InControlManager>();
			input.AddComponent<InputController>();
			ChaosDeviceProfiles.InitializeChaosDeviceProfiles();

			Make("SoundManager", "Assets/Prefabs/SoundManager.prefab");
			TextManager.SetLanguage(GameDataManager.gameSettings.chaosLang);
			new GameObject("TimeScaleController").AddComponent<TimeScaleController>();
			// Kept across scene loads, as the GameController whose share it runs.
			UnityEngine.Object.DontDestroyOnLoad(new GameObject("GameClock").AddComponent<GameClock>().gameObject);

			var cam = new GameObject("Main Camera");
			cam.tag = "MainCamera";
			cam.AddComponent<Camera>();
			cam.transform.position = new Vector3(0f, 0f, -10f);

			// GameController.LoadCoreDependencies: GameUI (lower HUDs, pause menu, dialog box...).
			Make("GameUI", "Assets/Prefabs/UI/GameUI.prefab");

			// GameController.LoadSecondaryDependencies: the item spawner (its pools fill at its Start),
			// the unlock notifier and the two status bars.
			GameController.itemSpawner = Make("ItemSpawner", "Assets/Prefabs/Items/ItemSpawner.prefab").GetComponent<ItemSpawner>();
			GameController.unlockNotifier = Make("UnlockNotifier", "Assets/Prefabs/UI/UnlockNotifier.prefab").GetComponent<UnlockNotifier>();
			GameController.playerStatusBars = new PlayerStatusBar[2];
			for (int i = 0; i < 2; i++)
			{
				GameController.playerStatusBars[i] = Make("PlayerStatusBar" + (i + 1), "Assets/Prefabs/UI/PlayerStatusBar.prefab").GetComponent<PlayerStatusBar>();
			}
			return dir;
		}

		/// <summary>
		/// A scene object from the prefab at the path, named as GameController's
		/// InstantiateIfNotPresent names it (so a GameController booted later finds it).
		/// </summary>
		private static GameObject Make(string name, string path)
		{
			GameObject go = UnityEngine.Object.Instantiate(ChaosBundle.Get(path));
			go.name = name;
			return go;
		}

		/// <summary>The keyboard device (ChaosKeyboardProfile) as InControl holds it.</summary>
		public static InputDevice Keyboard
		{
			get { return ChaosDeviceProfiles.KeyboardDevice; }
		}

		/// <summary>
		/// A player joined with the keyboard in the given slot, as CharacterSelectUI.Join does it,
		/// stepped through its Start.
		/// </summary>
		public static global::Player Spawn(int playerIndex = 0)
		{
			ChaosInputDevice dev = InputController.ClaimInputDevice(new ChaosInputDevice(Keyboard));
			global::Player player = global::Player.Spawn(dev);
			player.AssignPlayerID(playerIndex);
			global::Player.UpdateActivePlayers();
			EngineLoop.Step(1);
			return player;
		}

		/// <summary>
		/// A training dummy (an Enemy that resets its health) at the position, as the museum holds
		/// one: a target for the player's attacks.
		/// </summary>
		public static TrainingDummy TrainingDummy(Vector3 position)
		{
			GameObject dummy = UnityEngine.Object.Instantiate(ChaosBundle.Get(TrainingDummyPrefabPath), position, Quaternion.identity);
			return dummy.GetComponent<TrainingDummy>();
		}

		/// <summary>Presses a key for one frame and releases it.</summary>
		public static void Press(KeyCode key)
		{
			Input.SetKey(key, true);
			EngineLoop.Step(1);
			Input.SetKey(key, false);
			EngineLoop.Step(1);
		}

		/// <summary>Puts the mouse (the keyboard player's aim) over a point of the world.</summary>
		public static void AimAt(Vector3 worldPoint)
		{
			Input.SetMousePosition(Camera.main.WorldToScreenPoint(worldPoint));
		}

		/// <summary>
		/// GameController.FixedUpdate's share, as no GameController is booted here: it runs the game's
		/// stopwatches (skill cooldowns, run speed-up, overdrive pauses...) and the hazards' clock.
		/// </summary>
		private class GameClock : MonoBehaviour
		{
			private void FixedUpdate()
			{
				ChaosStopwatch.Update(Time.time);
				Hazard.HandleGlobalTime();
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
			}
			foreach (var pair in prefabs)
			{
				AssetBundle.RegisterAsset(pair.Key, pair.Value);
			}
		}

		/// <summary>A prefab holding the given components, kept at that path.</summary>
		private static GameObject Prefab(string assetPath, params Type[] components)
		{
			return prefabs[assetPath] = Host.Prefab(assetPath, components);
		}

		private static void BuildPrefabs()
		{
			Prefab("Assets/Prefabs/SoundManager.prefab", typeof(SoundManager)).GetComponent<SoundManager>().masterMixer = new UnityEngine.Audio.AudioMixer();

			prefabs["Assets/Prefabs/UI/GameUI.prefab"] = GameUIPrefab();
			// The relic entry the lower HUD's inventory lays out (the start's).
			prefabs["Assets/Prefabs/UI/InventoryUIItemEntry.prefab"] = Start.FirstScene.InventoryEntryPrefab();
			// The casting-circle pool and its circle (the start's).
			prefabs["Assets/Prefabs/Effects/CastingCirclePool.prefab"] = Start.FirstScene.CastingCirclePoolPrefab();
			prefabs["Assets/Prefabs/Effects/CastingCircle.prefab"] = ChaosBundle.Get("Assets/Prefabs/Effects/CastingCircle.prefab");
			prefabs[PlayerPrefabPath] = PlayerPrefab();
			Prefab("Assets/Prefabs/Player/PlayerObjects.prefab");

			GameObject hud = Prefab("Assets/Prefabs/UI/PlayerHUD.prefab", typeof(PlayerHUD));
			Node(hud, "PlayerDeathMenu/Text", typeof(Text));
			Node(hud, "CastBar/BarBG/BarFill", typeof(Image));
			Node(hud, "CastBar/BarBG", typeof(Image));
			Node(hud, "CastBar", typeof(CastBar));

			GameObject marker = Prefab("Assets/Prefabs/Player/PlayerMarker.prefab");
			PlayerMarker markerScript = marker.AddComponent<PlayerMarker>();
			markerScript.spriteRenderer = Node(marker, "Marker", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
			markerScript.outlineRenderer = Node(marker, "Outline", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();

			GameObject prompt = Prefab(OverheadPrompt.prefabPath, typeof(Animator), typeof(OverheadPrompt));
			Node(prompt, "Canvas/ParamOption/Image", typeof(Image));

			Prefab("Assets/Prefabs/UI/NewItemNoticeUI.prefab", typeof(NewItemNoticeUI));

			GameObject overdrive = Prefab("Assets/Prefabs/Effects/OverdriveEffects.prefab", typeof(Animator), typeof(OverdriveEffects));
			Node(overdrive, "OverdriveAura/Aura", typeof(ParticleSystem));
			Node(overdrive, "OverdriveBurst", typeof(ParticleSystem));

			GameObject dust = Prefab("Assets/Prefabs/Effects/DustEmitter.prefab", typeof(DustEmitter));
			Node(dust, "DustCircleEmitter", typeof(ParticleSystem));
			Node(dust, "DustDirectionalBurstEmitter", typeof(ParticleSystem));

			Prefab("Assets/Prefabs/Player/ElementBoostManager.prefab", typeof(ElementBoostManager));
			Prefab("Assets/Prefabs/Effects/SpriteTrail.prefab", typeof(SpriteTrail));

			GameObject portrait = Prefab("Assets/Prefabs/Player/PlayerMinimapPortrait.prefab", typeof(PlayerMinimapPortrait));
			Node(portrait, "PortraitCircle", typeof(SpriteRenderer));
			Node(portrait, "PlayerPortraitHood", typeof(SpriteRenderer));

			Prefab("Assets/Prefabs/Effects/DashAirBurstPool.prefab", typeof(DashAirBurstPool));
			Prefab("Assets/Prefabs/Effects/DashAirBurst.prefab", typeof(Animator), typeof(DashAirBurst));
			Prefab("Assets/Prefabs/Effects/OverheadNumberPool.prefab", typeof(OverheadNumberPool));
			GameObject number = Prefab("Assets/Prefabs/Effects/OverheadNumber.prefab", typeof(Animator));
			Node(number, "Canvas/Damage", typeof(Text), typeof(Outline));
			Node(number, "Canvas/CritSplash", typeof(Image));
			Node(number, "Canvas/HealCritSplash", typeof(Image));
			OverheadNumber numberScript = number.AddComponent<OverheadNumber>();
			numberScript.damageUpIcon = Node(number, "Canvas/DamageUpIcon", typeof(Image)).GetComponent<Image>();
			numberScript.damageDownIcon = Node(number, "Canvas/DamageDownIcon", typeof(Image)).GetComponent<Image>();

			prefabs[TrainingDummyPrefabPath] = TrainingDummyPrefab();
			ItemPrefabs();
			Prefab("Assets/Prefabs/UI/UnlockNotifier.prefab", typeof(Canvas), typeof(Animator), typeof(UnlockNotifier));

			// The skills' objects.
			MeleeAttackPrefab("Assets/Prefabs/PlayerSkills/WindSlashBasic.prefab");
			ArcanaPrefabs();

			// The status bar, as the start builds it.
			prefabs["Assets/Prefabs/UI/PlayerStatusBar.prefab"] = Start.FirstScene.StatusBarPrefab();
		}

		/// <summary>
		/// Player.prefab: the components on its root and the children that Entity.InitComponents,
		/// Player.InitComponents/Start, Health, Fall, ThrownItem and TargetLine look up.
		/// </summary>
		private static GameObject PlayerPrefab()
		{
			GameObject root = AssetBundle.CreatePrefab("Player");
			root.tag = "Player";
			root.layer = LayerMask.NameToLayer("Ally");
			// The wizard's palette-swap material: a palette texture with a row per outfit colour.
			var material = new Material();
			material.name = "PaletteSwap";
			material.SetTexture("_Palette", new Texture2D(16, PaletteCount));
			material.SetFloat("_PaletteCount", PaletteCount);
			Node(root, "PlayerSprite", typeof(SpriteRenderer), typeof(SortSpriteLayer)).GetComponent<SpriteRenderer>().sharedMaterial = material;
			Node(root, "ShadowSprite", typeof(SpriteRenderer));
			Node(root, "PlayerLight", typeof(Light));
			Node(root, "CameraLockPosition");
			GameObject hurtBox = Node(root, "AllyHurtBox", typeof(CircleCollider2D));
			hurtBox.layer = LayerMask.NameToLayer("AllyHurtBox");
			hurtBox.GetComponent<CircleCollider2D>().isTrigger = true;
			GameObject floor = Node(root, "AllyFloorContact", typeof(CircleCollider2D));
			floor.tag = "Player";
			floor.layer = LayerMask.NameToLayer("AllyFloorContact");
			floor.GetComponent<CircleCollider2D>().radius = 0.25f;
			Node(root, "PlayerAttackOrigin").transform.localPosition = new Vector3(0f, 0.75f, 0f);
			Node(root, "TargetLine/Sprite", typeof(SpriteRenderer));
			Node(root, "TargetLine/BGSprite", typeof(LineRenderer));
			Node(root, "TargetLine", typeof(TargetLine));
			Node(root, "LeftHand");
			Node(root, "RightHand");
			Node(root, "DashTrails");

			root.AddComponent<Rigidbody2D>().gravityScale = 0f;
			root.AddComponent<Animator>();
			// Player first: its Start makes the FSM that Health's and Fall's Starts (after it) take.
			root.AddComponent<global::Player>();
			// The serialized stats of the player's Health and Fall.
			Health health = root.AddComponent<Health>();
			health.healthStat = new NumVarStat(PlayerMaxHealth);
			health.armorStat = new SyncedNumVarStat(0f);
			health.defenseStat = new SyncedNumVarStat(0f);
			health.evadeStat = new SyncedNumVarStat(0f);
			root.AddComponent<Movement>();
			root.AddComponent<Fall>().ignoreFall = new BoolVarStat(false);
			root.AddComponent<ThrownItem>().initiateOnStart = false;
			return root;
		}

		/// <summary>
		/// ItemSpawner.prefab with its pool of arcana drops (SkillDrop.prefab: the children PickupItem
		/// and SkillDrop look up, picked up with Interact), and the compass trigger a drop carries.
		/// </summary>
		private static void ItemPrefabs()
		{
			GameObject drop = Prefab("Assets/Prefabs/Items/SkillDrop.prefab", typeof(Rigidbody2D), typeof(Movement));
			drop.GetComponent<Rigidbody2D>().gravityScale = 0f;
			Node(drop, "ItemIcon", typeof(SpriteRenderer));
			Node(drop, "ItemFloorCollider", typeof(CircleCollider2D)).GetComponent<CircleCollider2D>().radius = 0.25f;
			GameObject hitBox = Node(drop, "ItemHitBox", typeof(CircleCollider2D));
			hitBox.GetComponent<CircleCollider2D>().isTrigger = true;
			hitBox.GetComponent<CircleCollider2D>().radius = 1f;
			Node(drop, "Canvas/TopText", typeof(Text));
			Node(drop, "ItemLight", typeof(Light));
			SkillDrop skillDrop = drop.AddComponent<SkillDrop>();
			skillDrop.requireInteract = true;
			skillDrop.players = new System.Collections.Generic.List<global::Player>();
			skillDrop.standardSR = Node(drop, "StandardSign", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
			skillDrop.empoweredSR = Node(drop, "EmpoweredSign", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
			skillDrop.sigSR = Node(drop, "SignatureSign", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();

			// The compass trigger, with a minimap icon for every kind of point.
			GameObject trigger = Prefab("Assets/Prefabs/UI/CompassIndicatorTrigger.prefab", typeof(SpriteRenderer), typeof(BoxCollider2D));
			trigger.GetComponent<BoxCollider2D>().isTrigger = true;
			var icons = new System.Collections.Generic.List<MinimapIcon>();
			foreach (Compass.CompassIndicatorType type in Enum.GetValues(typeof(Compass.CompassIndicatorType)))
			{
				icons.Add(new MinimapIcon { indicatorType = type, minimapSprite = ChaosBundle.Get<Sprite>("Assets/Sprites/UI/Minimap" + type + ".png") });
			}
			trigger.AddComponent<CompassIndicatorTrigger>().minimapIcons = icons.ToArray();

			GameObject spawner = Prefab("Assets/Prefabs/Items/ItemSpawner.prefab");
			spawner.AddComponent<ItemSpawner>().itemPrefabs = new System.Collections.Generic.List<ItemSpawner.ItemPoolEntry>
			{
				new ItemSpawner.ItemPoolEntry { itemPrefab = drop, itemPoolCount = 4, poolType = ItemSpawner.PoolType.SkillDrop },
			};
		}

		/// <summary>
		/// TrainingDummy.prefab: an Enemy's components, hurt box, floor contact and sprites, on a
		/// kinematic body.
		/// </summary>
		private static GameObject TrainingDummyPrefab()
		{
			GameObject root = AssetBundle.CreatePrefab("TrainingDummy");
			Node(root, "EnemySprite", typeof(SpriteRenderer));
			Node(root, "ShadowSprite", typeof(SpriteRenderer));
			GameObject hurtBox = Node(root, "EnemyHurtBox", typeof(CircleCollider2D));
			hurtBox.GetComponent<CircleCollider2D>().isTrigger = true;
			hurtBox.GetComponent<CircleCollider2D>().radius = 0.5f;
			Node(root, "EnemyFloorContact", typeof(CircleCollider2D)).GetComponent<CircleCollider2D>().radius = 0.25f;
			// A kinematic body: the dummy stands its ground under knockback.
			Rigidbody2D body = root.AddComponent<Rigidbody2D>();
			body.gravityScale = 0f;
			body.bodyType = RigidbodyType2D.Kinematic;
			root.AddComponent<Animator>();
			Health health = root.AddComponent<Health>();
			health.healthStat = new NumVarStat(99999);
			health.armorStat = new SyncedNumVarStat(0f);
			health.defenseStat = new SyncedNumVarStat(0f);
			health.evadeStat = new SyncedNumVarStat(0f);
			root.AddComponent<Movement>();
			root.AddComponent<TrainingDummy>();
			return root;
		}

		/// <summary>
		/// GameUI.prefab: the children GameUI.Awake looks up, each with the children its own
		/// component looks up.
		/// </summary>
		private static GameObject GameUIPrefab()
		{
			GameObject ui = AssetBundle.CreatePrefab("GameUI");
			Start.FirstScene.GameUIParts(ui);
			ui.AddComponent<GameUI>();
			return ui;
		}

		/// <summary>
		/// A melee skill's object (MeleeAttackObject, gone when its animation has played): an
		/// "AttackBox" with its Attack on a trigger box, and a "Sprite".
		/// </summary>
		public static GameObject MeleeAttackPrefab(string path)
		{
			GameObject prefab = Prefab(path, typeof(Animator));
			// The slash reaches in front of the attack origin (the object turns local up to the aim).
			GameObject box = AttackBox(prefab, typeof(BoxCollider2D));
			box.transform.localPosition = new Vector3(0f, 1f, 0f);
			box.GetComponent<BoxCollider2D>().size = new Vector2(2f, 1.5f);
			Node(prefab, "Sprite", typeof(SpriteRenderer));
			// It ends with its slash animation.
			prefab.AddComponent<MeleeAttackObject>().useAnimTime = true;
			return prefab;
		}

		/// <summary>
		/// The objects of the arcana the tests cast, one per element family, each with the children
		/// its Awake looks up, and the particle effects their pools hand out.
		/// </summary>
		private static void ArcanaPrefabs()
		{
			// Fire: ShootFireball's projectile.
			GameObject fireball = Prefab("Assets/Prefabs/Projectiles/Fireball.prefab", typeof(Animator), typeof(Rigidbody2D));
			fireball.GetComponent<Rigidbody2D>().gravityScale = 0f;
			Node(fireball, "ProjectileSprite", typeof(SpriteRenderer));
			Node(fireball, "ProjectileLight", typeof(Light));
			AttackBox(fireball, typeof(CircleCollider2D));
			Node(fireball, "WallCollider", typeof(CircleCollider2D));
			fireball.AddComponent<Fireball>().autoEmitSmoke = true;
			GameObject explosion = Prefab(Constants.Effects + "FireExplosion.prefab");
			Node(explosion, "FirePrimaryBlast", typeof(ParticleSystem));
			Node(explosion, "FireSecondaryBlast", typeof(ParticleSystem));
			explosion.AddComponent<FireExplosion>();
			// The burn a fire hit may leave on its target.
			GameObject burn = Prefab("Assets/Prefabs/Effects/BurnEffect.prefab");
			Node(burn, "Flames", typeof(ParticleSystem));
			burn.AddComponent<BurnEffect>();

			// Air: SummonTornado's tornado.
			GameObject tornado = Prefab("Assets/Prefabs/AreaEffects/Tornado.prefab", typeof(Animator));
			AttackBox(tornado, typeof(CircleCollider2D));
			tornado.AddComponent<Tornado>();

			// Earth: UseEarthDrill's drill.
			GameObject drill = Prefab("Assets/Prefabs/AreaEffects/EarthDrill.prefab", typeof(Animator), typeof(Rigidbody2D));
			drill.GetComponent<Rigidbody2D>().gravityScale = 0f;
			AttackBox(drill, typeof(CircleCollider2D));
			Node(drill, "Sprite", typeof(SpriteRenderer), typeof(SortSpriteLayer));
			drill.AddComponent<EarthDrill>();

			// Lightning: UseIonSpike's spike.
			GameObject spike = Prefab("Assets/Prefabs/AreaEffects/IonSpike.prefab", typeof(Animator));
			Node(AttackBox(spike, typeof(BoxCollider2D)), "IonEmitter", typeof(ParticleSystem));
			Node(spike, "OrbSprite/ProjectileSprite", typeof(SpriteRenderer));
			Node(spike, "ShadowSprite", typeof(SpriteRenderer));
			spike.AddComponent<IonSpike>();

			// Lightning: UseShockNova's held nova.
			GameObject nova = Prefab("Assets/Prefabs/AreaEffects/ShockNova.prefab", typeof(Animator));
			AttackBox(nova, typeof(CircleCollider2D));
			nova.AddComponent<ShockNova>();
			GameObject strike = Prefab("Assets/Prefabs/AreaEffects/LightningStrike.prefab", typeof(Animator));
			AttackBox(strike, typeof(CircleCollider2D));
			strike.AddComponent<LightningStrike>();

			// Water: UseIceChakram's chakram.
			GameObject chakram = Prefab("Assets/Prefabs/Projectiles/IceChakram.prefab", typeof(Animator), typeof(Movement));
			AttackBox(chakram, typeof(CircleCollider2D));
			chakram.AddComponent<IceChakram>();

			// Chaos: UseChaosCluster's thrown cluster.
			GameObject cluster = Prefab("Assets/Prefabs/ThrownItems/ChaosCluster.prefab", typeof(Animator), typeof(Rigidbody2D));
			cluster.GetComponent<Rigidbody2D>().gravityScale = 0f;
			Node(cluster, "Sprite", typeof(SpriteRenderer));
			Node(cluster, "FloorContact", typeof(CircleCollider2D));
			cluster.AddComponent<ChaosCluster>().initiateOnStart = false;
			Prefab("Assets/Prefabs/Effects/ChaosBurst.prefab", typeof(ParticleSystem));
			GameObject pillar = Prefab("Assets/Prefabs/AreaEffects/ChaosPillar.prefab", typeof(Animator));
			Node(pillar, "Attack", typeof(CircleCollider2D), typeof(Attack)).GetComponent<CircleCollider2D>().isTrigger = true;
			Node(pillar, "ChaosEmitter", typeof(ParticleSystem));
			pillar.AddComponent<ChaosPillar>();

			// The pooled effects: a particle system under the effect's component.
			foreach ((Type type, string path) in effectPools)
			{
				Node(Prefab(path), "Emitter", typeof(ParticleSystem));
			}
		}

		/// <summary>A skill object's "AttackBox": its Attack on a trigger collider of the given type.</summary>
		public static GameObject AttackBox(GameObject prefab, Type colliderType)
		{
			GameObject box = Node(prefab, Globals.AttackBoxKey, colliderType, typeof(Attack));
			((Collider2D)box.GetComponent(colliderType)).isTrigger = true;
			return box;
		}

		/// <summary>The object at the path under root, made where missing (as the start makes it).</summary>
		public static GameObject Node(GameObject root, string path, params Type[] components)
		{
			return Start.FirstScene.Node(root, path, components);
		}
	}
}
