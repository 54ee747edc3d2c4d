// The program's start, the host's part for the first scene: scenes and prefabs are the engine's
// files, not here, so the host builds the objects they would hold. The first scene ("InitialLoad":
// its InitialLoad with the fade animator, and the main camera), and the prefabs that GameController's
// Awake (LoadCoreDependencies) and its two loading coroutines instantiate, each holding the
// components and the children their Awake/Start look up, registered with the asset bundles.
using System;
using System.Collections.Generic;
using System.IO;
using InControl;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

namespace Start
{
	/// <summary>
	/// Use: SceneManager.StartWithScene("InitialLoad"), RegisterPrefabs(), BuildOnLoad on
	/// SceneManager.sceneLoaded, Build(), then step frames; the boot runs through InitialLoad.Start.
	/// </summary>
	public static class FirstScene
	{
		/// <summary>
		/// The first scene's objects: the main camera (CameraController with its Blur, Movement and
		/// children) and InitialLoad on the object with the fade animator.
		/// </summary>
		public static InitialLoad Build()
		{
			MainCamera();
			var go = new GameObject("InitialLoad");
			go.AddComponent<Animator>();
			return go.AddComponent<InitialLoad>();
		}

		/// <summary>
		/// Scenes are the engine's files: the host builds the first scene's objects again when it is
		/// loaded again (after a data reset, GameController.LoadLevel("InitialLoad")).
		/// </summary>
		public static void BuildOnLoad(Scene scene, LoadSceneMode mode)
		{
			if (scene.name == "InitialLoad" && mode == LoadSceneMode.Single)
			{
				Build();
			}
		}

		/// <summary>The scene's main camera, with what CameraController reads.</summary>
		public static CameraController MainCamera()
		{
			var cam = new GameObject("Main Camera");
			cam.tag = "MainCamera";
			cam.transform.position = new Vector3(0f, 0f, -10f);
			cam.AddComponent<Camera>().orthographicSize = 11.25f;
			return AddCameraController(cam);
		}

		/// <summary>
		/// CameraController on a main camera, with what its Awake reads: the Blur image effect, a
		/// Movement, and the children "CameraHurtEffect" and "CameraWorldPosition".
		/// </summary>
		public static CameraController AddCameraController(GameObject cam)
		{
			cam.AddComponent<Blur>();
			cam.AddComponent<Movement>();
			Node(cam, "CameraHurtEffect", typeof(CameraHurtEffect));
			Node(cam, "CameraWorldPosition");
			return cam.AddComponent<CameraController>();
		}

		// ---- Prefabs --------------------------------------------------------------------------

		/// <summary>The prefabs the boot instantiates, registered with the asset bundles.</summary>
		public static void RegisterPrefabs()
		{
			// InitialLoad.Start
			Prefab("Assets/Prefabs/GameController.prefab", typeof(GameController));

			// GameController.LoadCoreDependencies
			Prefab("Assets/Prefabs/InputController.prefab", typeof(InControlManager), typeof(InputController));
			Prefab("Assets/Prefabs/SoundManager.prefab", typeof(SoundManager)).GetComponent<SoundManager>().masterMixer = new UnityEngine.Audio.AudioMixer();
			Prefab("Assets/Prefabs/UI/EventSystem.prefab", typeof(EventSystem));
			GameObject cursor = Prefab("Assets/Prefabs/UI/ChaosMouseCursor.prefab", typeof(Canvas));
			Node(cursor, "Cursor", typeof(Image));
			cursor.AddComponent<ChaosMouseCursor>();
			ConfirmHandlerPrefab();
			AssetBundle.RegisterAsset("Assets/Prefabs/UI/GameUI.prefab", GameUIPrefab());
			InventoryEntryPrefab();
			LoadingScreenPrefab();
			MinimapPrefab("Assets/Prefabs/Environment/MinimapCamera.prefab", typeof(Minimap));
			MinimapPrefab("Assets/Prefabs/Environment/MinimapFullscreenCamera.prefab", typeof(MinimapFullscreen));

			// GameController.LoadSecondaryDependencies
			Prefab("Assets/Prefabs/TimeScaleController.prefab", typeof(TimeScaleController));
			Prefab("Assets/Prefabs/Items/ItemSpawner.prefab", typeof(ItemSpawner)).GetComponent<ItemSpawner>().itemPrefabs = new List<ItemSpawner.ItemPoolEntry>();
			GameObject select = Prefab("Assets/Prefabs/UI/CharacterSelectUI.prefab", typeof(Canvas));
			Node(select, "PlayerText", typeof(Text));
			Node(select, "PromptText", typeof(Text));
			select.AddComponent<CharacterSelectUI>();
			GameObject summary = Prefab("Assets/Prefabs/UI/LevelSummary.prefab", typeof(Canvas));
			foreach (string text in new[] { "Title", "Time", "Gold", "P1Enemies", "P2Enemies", "Prompt" })
			{
				Node(summary, text, typeof(Text));
			}
			Node(summary, "ConfirmIcon", typeof(Image));
			summary.AddComponent<LevelSummary>();
			GameObject title = Prefab("Assets/Prefabs/UI/StageTitleUI.prefab", typeof(Canvas), typeof(Animator));
			StageTitleUI titleUI = title.AddComponent<StageTitleUI>();
			titleUI.anim = title.GetComponent<Animator>();
			titleUI.canvas = title.GetComponent<Canvas>();
			titleUI.stageTitleOutline = Node(title, "StageTitle", typeof(Text), typeof(Outline)).GetComponent<Outline>();
			titleUI.underlineOutline = Node(title, "Underline", typeof(Image), typeof(Outline)).GetComponent<Outline>();
			titleUI.numberText = Node(title, "NumberText", typeof(Text)).GetComponent<Text>();
			GameObject unlock = Prefab("Assets/Prefabs/UI/UnlockNotifier.prefab", typeof(Canvas), typeof(Animator));
			Node(unlock, "Title", typeof(Text));
			Node(unlock, "Name", typeof(Text));
			Node(unlock, "Icon", typeof(Image));
			unlock.AddComponent<UnlockNotifier>();
			GameObject overlay = Prefab("Assets/Prefabs/UI/OverlayEffects.prefab", typeof(Canvas), typeof(Animator));
			Node(overlay, "Image", typeof(RectTransform), typeof(Image));
			overlay.AddComponent<OverlayEffects>();
			Prefab("Assets/Prefabs/UI/Compass.prefab", typeof(RectTransform), typeof(Compass));
			StatusBarPrefab();
			DebugMenuPrefab();

			EffectPrefabs();
		}

		/// <summary>A prefab holding the given components, served by the bundles at that path.</summary>
		private static GameObject Prefab(string assetPath, params Type[] components)
		{
			GameObject prefab = AssetBundle.CreatePrefab(Path.GetFileNameWithoutExtension(assetPath));
			foreach (Type t in components)
			{
				prefab.AddComponent(t);
			}
			AssetBundle.RegisterAsset(assetPath, prefab);
			return prefab;
		}

		// ---- Effects: the pools of GameController.LoadSecondaryDependencies and LoadEffectsPools --

		private const string Effects = "Assets/Prefabs/Effects/";

		/// <summary>
		/// The pooled effects, each holding what its component's Awake/Start read: a particle effect
		/// its particle system, a sprite effect its animator and sprite, and the named children of the
		/// rest; and the pool objects with the prefab each fills itself with.
		/// </summary>
		private static void EffectPrefabs()
		{
			// The plain particle effects (ParticleEffect and its kinds that read no more than it).
			foreach (string path in new[] { "UI/StunRecoverEmote", "UI/AlertEmote", "ReflectEffect", "SparkleEffect", "SparkleAura",
				"HeartEffect", "MusicNoteEmitter", "MusicNoteBurstEmitter", "PaperDebrisEmitter", "MetalDebrisEmitter",
				"ArmorDissipateEffect", "GenericSparkEmitter", "GlassCircleBreakEffect", "GlassBreakEffect", "GlassBreakEffectLarge",
				"IceFloorBurst", "SnowEmitter", "Ice/IcicleBreakEffect", "Ice/IcicleFloorBreakEffect", "SnowDebrisEmitter",
				"WaterExplosion", "BubblePopEffect", "Water/WaterFormEffect", "Water/WaterTwirlFormEffect", "Water/WaterHitSmallEffect",
				"SmokeEmitter", "SmokeSmallEmitter", "Fire/FlameCircleBurstEmitter", "Fire/FloorFlameBurstEffect", "TallGrassEmitter",
				"EarthJumpPlatformEmitter", "RockFormEffect", "Earth/VineArc", "Earth/EarthWaveEffect", "Earth/FloorCrater",
				"Earth/FloorCraterMed", "Earth/FloorCraterLarge", "Lightning/LightningAuraEffect", "Lightning/LightningHitEffect",
				"Lightning/LightningTip", "Lightning/LightningField", "Lightning/LightningStart", "Air/WindWallHitEffect",
				"Air/WindBallEffect", "Air/WindBallSmallEffect", "Air/WindBurstEffect", "Air/WindTwirlEffect", "Air/WindTwirlSmallEffect",
				"Air/WindSwirlMed", "Air/AirSpinnerBurst", "Air/SpinningAirBurst", "Air/AirWaveShockwave", "Air/AirVortex",
				"ChaosLaserImpactEffect", "ChaosLaserShootEffect", "ChaosChargeEffect", "ChaosBlobChargeEffect", "ChaosLightningBurst",
				"CursedAuraBurstEffect", "BlobEffect" })
			{
				Particles<ParticleEffect>(path);
			}
			Particles<PowerUpEffect>("PowerUpEffect");
			Particles<ConfettiEffect>("ConfettiEffect");
			Particles<HitSparkEmitter>("HitSparkEmitter");
			Particles<WoodBreakEffect>("WoodBreakEffect");
			Particles<AirWalkEmitter>("AirWalkEmitter");
			Particles<IcicleFormEffect>("IcicleFormEffect");
			Particles<WaterDropEmitter>("WaterDropEmitter");
			Particles<TrailEmitter>("WaterDropTrailEmitter");
			Particles<FireBurst>("FireBurst");
			Particles<FireExplosionEffect>("Fire/FireExplosionEffect");
			Particles<VortexParticleEffect>("Fire/FireVortexEffect");
			Particles<RockDebrisEmitter>("RockDebrisEmitter");
			Particles<RockMedDebrisEmitter>("RockMedDebrisEmitter");
			Particles<LeafEmitter>("FallingLeafEmitter");
			Particles<LeafEmitter>("FallingLeafBurstEmitter");
			Particles<RockBurstDirectionalEffect>("Earth/RockBurstDirectionalEffect");
			Particles<LightningBlastEffect>("Lightning/LightningBlastEffect");
			foreach (string path in new[] { "Earth/FloorRift", "Lightning/LightningSectionedTrail", "Lightning/LightningCompactTrail",
				"Lightning/LightningLine", "Air/WindTrail", "ChaosLightningTrail", "ChaosWireTrail" })
			{
				Particles<SectionedTrailEmitter>(path);
			}
			Node(Particles<WaterHitEffect>("WaterHitEffect"), "WaterParticleEffect", typeof(ParticleSystem));
			GameObject fireball = Particles<SmallFireballExplosion>("SmallFireballExplosion");
			Node(fireball, "PurpleExplosion/FirePrimaryBlast", typeof(ParticleSystem));
			Node(fireball, "RedExplosion/FirePrimaryBlast", typeof(ParticleSystem));
			GameObject dust = Prefab(Effects + "DustEmitter.prefab");
			Node(dust, "DustCircleEmitter", typeof(ParticleSystem));
			Node(dust, "DustDirectionalBurstEmitter", typeof(ParticleSystem));
			dust.AddComponent<DustEmitter>();
			GameObject trail = Prefab(Effects + "LightningTrail.prefab");
			Node(trail, "TrailEmitter", typeof(ParticleSystem));
			Node(trail, "PostEmitter", typeof(ParticleSystem));
			trail.AddComponent<LightningTrail>();
			CursedAura cursed = TwoEmitters<CursedAura>("CursedAura");
			cursed.fgEmitter = cursed.transform.Find("FG").GetComponent<ParticleSystem>();
			cursed.bgEmitter = cursed.transform.Find("BG").GetComponent<ParticleSystem>();
			MiniBossAura aura = TwoEmitters<MiniBossAura>("MiniBossAura");
			aura.followScript = aura.gameObject.AddComponent<FollowTransform>();
			aura.fgEmitter = aura.transform.Find("FG").GetComponent<ParticleSystem>();
			aura.bgEmitter = aura.transform.Find("BG").GetComponent<ParticleSystem>();
			PoisonCirclePrefab();

			// Sprite effects: an animator and the sprites it shows.
			foreach (string path in new[] { "LightBeam", "TeleportEffect", "Water/WaterBombExplosion", "ChaosPortal" })
			{
				Sprites<AnimEffect>(path);
			}
			Sprites<CircleOutlineEffect>("CircleOutlineEffect");
			Sprites<FloorCrackEffect>("FloorCrackEffect");
			Sprites<BurnMark>("BurnMarkEffect");
			Sprites<BlizzardIcicle>("Ice/BlizzardIcicle");
			Sprites<SpawnPortal>("SpawnPortal");
			Sprites<DashAirBurst>("DashAirBurst");
			Prefab(Effects + "UI/EmoteEmitter.prefab", typeof(ParticleSystem), typeof(EmoteEmitter));

			GameObject stun = Prefab(Effects + "StunEffect.prefab", typeof(FollowTransform));
			for (int i = 0; i < 5; i++)
			{
				Node(stun, "Star" + i, typeof(SpriteRenderer), typeof(Animator));
			}
			stun.AddComponent<StunEffect>();

			GameObject prompt = Prefab("Assets/Prefabs/UI/OverheadPrompt.prefab", typeof(Animator));
			Node(prompt, "Canvas/ParamOption/Image", typeof(Image));
			prompt.AddComponent<OverheadPrompt>();

			GameObject arcana = Prefab("Assets/Prefabs/Items/Arcana.prefab", typeof(Animator));
			Node(arcana, "BGSprite", typeof(SpriteRenderer));
			Node(arcana, "BGSprite/AuraEmitter", typeof(ParticleSystem));
			Node(arcana, "IconSprite", typeof(SpriteRenderer));
			Node(arcana, "ShadowSprite", typeof(SpriteRenderer));
			Node(arcana, "Light", typeof(Light));
			arcana.AddComponent<Arcana>();

			// The pool objects and what each fills itself with.
			Prefab(Effects + "DashAirBurstPool.prefab", typeof(DashAirBurstPool));
			Prefab(Effects + "OverheadNumberPool.prefab", typeof(OverheadNumberPool));
			GameObject number = Prefab(Effects + "OverheadNumber.prefab", typeof(Animator));
			Node(number, "Canvas/Damage", typeof(Text), typeof(Outline));
			Node(number, "Canvas/CritSplash", typeof(Image));
			Node(number, "Canvas/HealCritSplash", typeof(Image));
			number.AddComponent<OverheadNumber>();
			CastingCirclePoolPrefab();
			Prefab(Effects + "WaterSplashPool.prefab", typeof(WaterSplashPool));
			GameObject splash = Prefab(Effects + "WaterSplash.prefab", typeof(ParticleSystem));
			Node(splash, "WaterRipple", typeof(ParticleSystem));
			splash.AddComponent<WaterSplash>();
			GameObject frozen = Prefab(Effects + "Ice/FrozenOverlayPool.prefab");
			for (int i = 0; i < 4; i++)
			{
				GameObject overlay = Node(frozen, "FrozenOverlay" + i, typeof(SpriteRenderer));
				Node(overlay, "FrozenLight", typeof(Light));
				overlay.AddComponent<FrozenOverlay>();
			}
			frozen.AddComponent<FrozenOverlayPool>();
		}

		/// <summary>An effect prefab with its particle system on the root.</summary>
		private static GameObject Particles<T>(string path) where T : Component
		{
			return Prefab(Effects + path + ".prefab", typeof(ParticleSystem), typeof(T));
		}

		/// <summary>An effect prefab with its animator on the root and a sprite below.</summary>
		private static GameObject Sprites<T>(string path) where T : Component
		{
			GameObject prefab = Prefab(Effects + path + ".prefab", typeof(Animator));
			Node(prefab, "Sprite", typeof(SpriteRenderer));
			prefab.AddComponent<T>();
			return prefab;
		}

		/// <summary>An aura with its front and back emitters ("FG", "BG"), which its fields hold.</summary>
		private static T TwoEmitters<T>(string path) where T : Component
		{
			GameObject prefab = Prefab(Effects + path + ".prefab");
			Node(prefab, "FG", typeof(ParticleSystem));
			Node(prefab, "BG", typeof(ParticleSystem));
			return prefab.AddComponent<T>();
		}

		private static void PoisonCirclePrefab()
		{
			GameObject prefab = Prefab(Effects + "Earth/PoisonCircle.prefab");
			PoisonCircle poison = prefab.AddComponent<PoisonCircle>();
			poison.fgEmitter = Node(prefab, "FGEmitter", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
			poison.auraEmitter = Node(prefab, "AuraEmitter", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
			poison.baseEmitter = Node(prefab, "BaseEmitter", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
			poison.effectCircle = Node(prefab, "EffectCircle", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
			poison.shadowSprite = Node(prefab, "ShadowSprite", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
		}

		private static void ConfirmHandlerPrefab()
		{
			GameObject confirm = Prefab("Assets/Prefabs/UI/ConfirmHandlerUI.prefab", typeof(Canvas));
			Node(confirm, "ConfirmWindow/Title/Text", typeof(Text));
			Node(confirm, "ConfirmWindow/Options/Cancel/Text", typeof(Text));
			Node(confirm, "ConfirmWindow/Options/Confirm/Text", typeof(Text));
			confirm.AddComponent<ConfirmHandlerUI>();
		}

		private static void MinimapPrefab(string path, Type minimapType)
		{
			GameObject map = Prefab(path, typeof(Camera));
			map.transform.position = new Vector3(0f, 0f, Minimap.minimapZVal);
			Node(map, "TransparentBGCanvas/RevealPercentage", typeof(Text));
			Node(map, "TransparentBGCanvas/FloorIndicator", typeof(Text));
			Node(map, "TransparentBGCanvas/EnemyIndicator", typeof(RectTransform), typeof(Text));
			Node(map, "TransparentBGCanvas/EnemyIndicator/Skulls", typeof(RectTransform));
			map.AddComponent(minimapType);
		}

		/// <summary>LoadingScreen.prefab: its canvas, background and texts, and the game progress board.</summary>
		private static void LoadingScreenPrefab()
		{
			GameObject screen = Prefab("Assets/Prefabs/UI/LoadingScreen.prefab", typeof(Canvas));
			Node(screen, "Background", typeof(Image));
			Node(screen, "PromptText", typeof(Text));
			Node(screen, "ProgressText", typeof(Text));
			screen.AddComponent<LoadingScreen>();
		}

		/// <summary>
		/// PlayerStatusBar.prefab: its health bar and item bar, laid out by RectTransforms (player 2's
		/// are moved right on its claim).
		/// </summary>
		public static GameObject StatusBarPrefab()
		{
			GameObject statusBar = Prefab("Assets/Prefabs/UI/PlayerStatusBar.prefab", typeof(Canvas));
			Node(statusBar, "HealthBar", typeof(RectTransform));
			Node(statusBar, "HealthBar/StatusBarBG", typeof(Image));
			Node(statusBar, "HealthBar/HPText", typeof(Text));
			Node(statusBar, "HealthBar/HPBarHurtFill/HPBarFill", typeof(Image));
			Node(statusBar, "HealthBar/HPBarHurtFill", typeof(Image));
			Node(statusBar, "HealthBar/PlayerPortrait", typeof(Image));
			Node(statusBar, "HealthBar/OverdriveBarFill", typeof(Image));
			Node(statusBar, "ItemBar", typeof(RectTransform), typeof(ItemStatusBar));
			statusBar.AddComponent<PlayerStatusBar>();
			return statusBar;
		}

		/// <summary>DebugMenu.prefab: a Text per option, named as DebugMenu.ConfirmOption matches them, in its order.</summary>
		public static GameObject DebugMenuPrefab()
		{
			GameObject debug = Prefab("Assets/Prefabs/UI/DebugMenu.prefab", typeof(Canvas));
			foreach (string option in new[] { "ReloadScene", "SkipStage", "GodMode", "MaxDiff", "NoClip", "Money", "HideUI", "ForceCoop",
				"SpawnSkillMerchant", "SpawnAlly", "WrathOfTheDeveloper", "UnlockEverything", "PrintGameData", "ClearSettings",
				"ClearGameData", "ToggleCameraLock", "DevHub", "GotoSpellStore", "GotoItemStore", "SpawnWardrobe" })
			{
				Node(debug, option, typeof(Text));
			}
			debug.AddComponent<DebugMenu>();
			return debug;
		}

		/// <summary>CastingCirclePool.prefab, and the CastingCircle.prefab it fills itself with.</summary>
		public static GameObject CastingCirclePoolPrefab()
		{
			GameObject circle = Prefab(Effects + "CastingCircle.prefab", typeof(Animator));
			Node(circle, "CastingCircleCanvas/Circle", typeof(Image));
			circle.AddComponent<CastingCircle>();
			return Prefab(Effects + "CastingCirclePool.prefab", typeof(CastingCirclePool));
		}

		/// <summary>InventoryUIItemEntry.prefab: the relic entry InventoryMenu lays out in its item area.</summary>
		public static GameObject InventoryEntryPrefab()
		{
			return Prefab("Assets/Prefabs/UI/InventoryUIItemEntry.prefab", typeof(RectTransform), typeof(Image), typeof(InventoryMenuItemEntry));
		}

		/// <summary>
		/// GameUI.prefab: the children GameUI.Awake looks up, each with the children its own
		/// component looks up, and the options menu.
		/// </summary>
		private static GameObject GameUIPrefab()
		{
			GameObject ui = AssetBundle.CreatePrefab("GameUI");
			ui.AddComponent<Canvas>();
			GameUIParts(ui);
			// The run's moments, shown in the death summary: a border and two viewers that cross-fade.
			Node(ui, "DeathSummary/Moments/MomentsViewer1", typeof(RawImage));
			Node(ui, "DeathSummary/Moments/MomentsViewer2", typeof(RawImage));
			Node(ui, "DeathSummary/Moments", typeof(Image), typeof(MomentsManager));
			OptionsMenu(ui);

			ui.AddComponent<GameUI>();
			return ui;
		}

		/// <summary>GameUI's money count, pause menu, lower HUDs, dialog box and death summary.</summary>
		public static void GameUIParts(GameObject ui)
		{
			Node(ui, "MoneyCount/GoldText", typeof(Text));
			Node(ui, "MoneyCount/GoldIcon", typeof(Image));
			Node(ui, "MoneyCount/PlatinumText", typeof(Text));
			foreach (string option in new[] { "Resume", "TitleScreen", "Options", "Quit" })
			{
				Node(ui, "PauseMenu/" + option + "/Text", typeof(Text));
			}
			Node(ui, "PauseMenu/Title", typeof(Text));
			Node(ui, "PauseMenu", typeof(PauseMenuUI));
			Node(ui, "NoticeBox/Text", typeof(Text));
			LowerHud(ui, "P1LowerHUD");
			LowerHud(ui, "P2LowerHUD");

			foreach (string part in new[] { "LeftPortraitFill", "RightPortraitFill", "LeftBackground", "RightBackground", "LeftPortrait",
				"RightPortrait", "LeftPlayerPortrait", "RightPlayerPortrait", "LeftPortraitBorder", "RightPortraitBorder",
				"DialogArea/ContinuePrompt", "DialogArea/Options/ConfirmButton", "DialogArea/Options/CancelButton" })
			{
				Node(ui, "DialogBox/" + part, typeof(Image));
			}
			foreach (string part in new[] { "DialogArea/Name", "DialogArea/Message", "DialogArea/Options/ConfirmText", "DialogArea/Options/CancelText" })
			{
				Node(ui, "DialogBox/" + part, typeof(Text));
			}
			Node(ui, "DialogBox", typeof(Image), typeof(DialogManager));

			Node(ui, "DeathSummary/BackgroundImage", typeof(Image));
			Node(ui, "DeathSummary/RunStats/Title/DividerTop", typeof(Image));
			Node(ui, "DeathSummary/RunStats/Title/DividerBot", typeof(Image));
			foreach (string stat in new[] { "Title", "Stage", "Time", "Gold", "Plat", "Enemy" })
			{
				Node(ui, "DeathSummary/RunStats/" + stat + "/Title", typeof(Text));
				Node(ui, "DeathSummary/RunStats/" + stat + "/Value", typeof(Text));
			}
			foreach (string prompt in new[] { "Confirm", "Cancel" })
			{
				Node(ui, "DeathSummary/ButtonPrompts/" + prompt + "/Image", typeof(Image));
				Node(ui, "DeathSummary/ButtonPrompts/" + prompt + "/Text", typeof(Text));
			}
			Node(ui, "DeathSummary", typeof(DeathSummaryUI));
		}

		/// <summary>GameUI's "OptionsMenu": its rows (label, value, slider or toggle) and the key config menu.</summary>
		private static void OptionsMenu(GameObject ui)
		{
			GameObject menu = Node(ui, "OptionsMenu");
			foreach (string row in new[] { "VideoSettings/Resolution", "VideoSettings/FullScreen", "VideoSettings/Brightness", "VideoSettings/VSync",
				"VideoSettings/SystemCursor", "AudioSettings/Music", "AudioSettings/SFX", "GameplaySettings/CameraShake",
				"GameplaySettings/MinimapSize", "GameplaySettings/Numbers", "GameplaySettings/Gamepad", "SystemSettings/Language" })
			{
				Node(menu, row + "/Text", typeof(Text));
			}
			foreach (string text in new[] { "SystemSettings/ConfigText", "SystemSettings/ResetData", "ResetText", "BackText", "Title",
				"VideoSettings/TitleText", "AudioSettings/TitleText", "GameplaySettings/TitleText", "SystemSettings/TitleText",
				"VideoSettings/Resolution/ValueText", "GameplaySettings/Gamepad/ValueText", "SystemSettings/Language/ValueText" })
			{
				Node(menu, text, typeof(Text));
			}
			foreach (string toggle in new[] { "VideoSettings/FullScreen", "VideoSettings/VSync", "VideoSettings/SystemCursor", "GameplaySettings/Numbers" })
			{
				Node(menu, toggle + "/ButtonToggle/Fill", typeof(Image));
			}
			foreach (string slider in new[] { "VideoSettings/Brightness", "AudioSettings/Music", "AudioSettings/SFX", "GameplaySettings/CameraShake",
				"GameplaySettings/MinimapSize" })
			{
				Node(menu, slider + "/Slider", typeof(Slider));
			}

			GameObject config = Node(menu, "ConfigMenu");
			for (int i = 0; i < 4; i++)
			{
				ConfigRow(config, "Movement/Move" + i);
			}
			for (int i = 0; i < 6; i++)
			{
				ConfigRow(config, "Spells/Skill" + i);
			}
			foreach (string row in new[] { "Interact", "Menu", "Map", "MouseAim" })
			{
				ConfigRow(config, "Other/" + row);
			}
			Node(config, "Other/MouseAim/ButtonToggle/Fill", typeof(Image));
			Node(config, "ResetText", typeof(Text));
			Node(config, "BackText", typeof(Text));
			Node(config, "PressAnyKey/Text", typeof(Text));
			Node(config, "Title", typeof(Text));
			config.AddComponent<ConfigMenu>();

			menu.AddComponent<global::OptionsMenu>();
		}

		private static void ConfigRow(GameObject config, string path)
		{
			Node(config, path + "/Text", typeof(Text));
			Node(config, path + "/FieldValue", typeof(Text));
		}

		/// <summary>GameUI's "P1LowerHUD"/"P2LowerHUD": the children LowerHUD and its menus look up.</summary>
		public static void LowerHud(GameObject ui, string name)
		{
			GameObject hud = Node(ui, name);
			for (int i = 0; i < CooldownUI.skillSlotCount; i++)
			{
				string entry = "CooldownUI/SkillEntry" + i + "/";
				Node(hud, entry + "SkillBG", typeof(Image));
				Node(hud, entry + "SkillButton", typeof(Image));
				Node(hud, entry + "SkillIcon", typeof(Image));
				Node(hud, entry + "SkillBGInactive");
				Node(hud, entry + "SkillBGOverlay", typeof(Image));
				Node(hud, entry + "SkillCooldown", typeof(Text));
			}
			CooldownUI cooldownUI = Node(hud, "CooldownUI", typeof(CooldownUI)).GetComponent<CooldownUI>();
			cooldownUI.skillBGSprites = new Sprite[6];
			for (int i = 0; i < cooldownUI.skillBGSprites.Length; i++)
			{
				cooldownUI.skillBGSprites[i] = new Sprite { name = "SkillBG" + i };
			}
			Node(hud, "EquipMenu/TitleBar/Text", typeof(Text));
			Node(hud, "EquipMenu/SwapText", typeof(Text));
			Node(hud, "EquipMenu/SwapPrompt/Text", typeof(Text));
			Node(hud, "EquipMenu/DropPrompt/Text", typeof(Text));
			Node(hud, "EquipMenu/SwapPrompt/ButtonIcon", typeof(Image));
			Node(hud, "EquipMenu/DropPrompt/ButtonIcon", typeof(Image));
			// The equip bar: per slot a button icon and a border with the skill's icon; the cursor; the stock slot.
			for (int i = 1; i <= 6; i++)
			{
				Node(hud, "EquipMenu/EquipBar/ButtonIcons/Button" + i, typeof(Image));
				Node(hud, "EquipMenu/EquipBar/Skills/Skill" + i + "/SkillIcon", typeof(Image));
				Node(hud, "EquipMenu/EquipBar/Skills/Skill" + i, typeof(Image));
			}
			Node(hud, "EquipMenu/EquipBar/SkillSelectedBorder", typeof(Image));
			Node(hud, "EquipMenu/StockSkillBar/StockSkill/SkillIcon", typeof(Image));
			Node(hud, "EquipMenu/StockSkillBar/StockSkill", typeof(Image));
			Node(hud, "EquipMenu", typeof(EquipMenu));
			Node(hud, "StockSkill/SkillEntry/SkillIcon", typeof(Image));
			Node(hud, "StockSkill/SkillEntry/SkillBG", typeof(Image));
			Node(hud, "StockSkill/SkillEntry/SkillBGOverlay", typeof(Image));
			Node(hud, "StockSkill/SkillButton", typeof(Image));
			Node(hud, "StockSkill/EquipPrompt", typeof(Text));
			Node(hud, "StockSkill/MapEntry/MapBG", typeof(Image));
			Node(hud, "StockSkill/MapEntry/MapBGOverlay", typeof(Image));
			Node(hud, "StockSkill/MapButton", typeof(Image));
			Node(hud, "StockSkill/MapPrompt", typeof(Text));
			Node(hud, "StockSkill", typeof(StockSkillUI));
			Node(hud, "InventoryMenu/ItemArea");
			Node(hud, "InventoryMenu/SelectionBorder", typeof(RectTransform), typeof(Image));
			Node(hud, "InventoryMenu/TitleBar/Text", typeof(Text));
			Node(hud, "InventoryMenu", typeof(InventoryMenu));
			Node(hud, "Info/TitleBar/Text", typeof(Text));
			Node(hud, "Info/InfoText", typeof(Text));
		}

		/// <summary>
		/// The object at the path under root ("A/B"), made where missing, given the components. Under
		/// a prefab the new objects are prefab objects too; under a scene object, scene objects
		/// (whose components wake as they are added: add the parent's last).
		/// </summary>
		public static GameObject Node(GameObject root, string path, params Type[] components)
		{
			bool inScene = Array.IndexOf(UnityEngine.Object.FindObjectsOfType<GameObject>(true), root.transform.root.gameObject) >= 0;
			Transform t = root.transform;
			foreach (string part in path.Split('/'))
			{
				Transform child = t.Find(part);
				if (child == null)
				{
					GameObject go = inScene ? new GameObject(part) : AssetBundle.CreatePrefab(part);
					go.transform.SetParent(t, false);
					child = go.transform;
				}
				t = child;
			}
			foreach (Type type in components)
			{
				if (t.gameObject.GetComponent(type) == null)
				{
					t.gameObject.AddComponent(type);
				}
			}
			return t.gameObject;
		}
	}
}
