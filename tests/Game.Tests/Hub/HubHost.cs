using System;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Tests
{
	/// <summary>
	/// The host's part for the hub, the museum and the player room, on PlayerHost's: NPCs on their
	/// triggers, the outfit stand, and the player room's screens (PlayerRoomUI.prefab with the spell
	/// book, wardrobe and relic chest prefabs) with the children their Awake finds.
	/// </summary>
	public static class HubHost
	{
		private static readonly string[] elements = { "Fire", "Air", "Earth", "Lightning", "Water", "Chaos" };
		private const string EmoteEmitterPath = "Assets/Prefabs/Effects/UI/EmoteEmitter.prefab";

		/// <summary>What an outfit stand costs in platinum (OutfitStoreItem.prefab's costStat).</summary>
		public const int OutfitCost = 20;

		/// <summary>
		/// PlayerHost's start in the given scene (its GameUI holds the dialog box), plus what
		/// GameController's scene holds for a talk or a trade: a loading screen, the prompt, emote and
		/// effect pools, and the player room's screens. Answers the joined player (keyboard, player
		/// 0); save sets up the progress the player loads.
		/// </summary>
		public static global::Player Begin(string sceneName, Action<GameData> save = null)
		{
			PlayerHost.Begin(sceneName);
			if (save != null)
			{
				save(GameDataManager.gameData);
			}
			// A program start builds the outfit list on first use, from the save just loaded.
			Outfit.UpdateOutfitDictData();
			// GameController.InitEntityLists' list of the last level's players; GameController.Start: no level queued.
			typeof(GameController).GetField("previousPlayers", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)
				.SetValue(null, new System.Collections.Generic.List<global::Player>());
			GameController.queuedLevelName = string.Empty;
			GameController.resetHubVars = true;
			GameController.loadingScreen = Host.Make<LoadingScreen>();

			RegisterPrefabs();
			// GameController.LoadEffectsPools: the pools a talk, a trade or a stand takes from.
			PoolManager.CreatePool<OverheadPrompt>(OverheadPrompt.prefabPath, 4);
			PoolManager.CreatePool<EmoteEmitter>(EmoteEmitterPath, 2);
			PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/SparkleAura.prefab", 2);
			PoolManager.CreatePool<AnimEffect>("Assets/Prefabs/Effects/TeleportEffect.prefab", 2);
			for (int i = 0; i < 32; i++)
			{
				// Pools are the game's statics: a pool made before from a barer prefab holds on to it,
				// so each of its items (handed out in turn) gets its emitters here.
				Emotes(PoolManager.GetPoolItem<EmoteEmitter>().gameObject);
			}

			return PlayerHost.Spawn();
		}

		/// <summary>The dialog box's message text.</summary>
		public static Text Message
		{
			get { return GameUI.dialogManager.transform.Find("DialogArea/Message").GetComponent<Text>(); }
		}

		/// <summary>An NPC as the scene holds it: its component on a trigger, speaking the given dialog, with the named children.</summary>
		public static T Npc<T>(string dialogID, Vector2 position, params string[] children) where T : Npc
		{
			var go = new GameObject(typeof(T).Name);
			go.SetActive(false);
			go.transform.position = position;
			foreach (string child in children)
			{
				// Five above the NPC: the outfit merchant's row of stands, clear of its trigger.
				new GameObject(child).transform.SetParent(go.transform, false);
				go.transform.Find(child).localPosition = new Vector3(0f, 5f, 0f);
			}
			go.AddComponent<Animator>();
			go.AddComponent<CircleCollider2D>().isTrigger = true;
			T npc = go.AddComponent<T>();
			npc.myDialogID = dialogID;
			go.SetActive(true);
			return npc;
		}

		/// <summary>Holds a key for two frames, then releases it for two.</summary>
		public static void Press(KeyCode key)
		{
			Input.SetKey(key, true);
			EngineLoop.Step(2);
			Input.SetKey(key, false);
			EngineLoop.Step(2);
		}

		/// <summary>
		/// A whole talk with the NPC: the player walks up (to where it stands), Interact, then
		/// Confirm through every message until the talk ends.
		/// </summary>
		public static void Talk(Npc npc)
		{
			GameController.activePlayers[0].transform.position = npc.transform.position;
			EngineLoop.Step(2);
			Press(KeyCode.F);
			for (int i = 0; i < 10 && npc.isSpeaking; i++)
			{
				Next();
			}
			EngineLoop.Step(1);
		}

		/// <summary>Lets the message type out, then presses Confirm (Return): the next message, or yes.</summary>
		public static void Next()
		{
			EngineLoop.RunUntil(() => !GameUI.dialogManager.GhostWriterActive, 600);
			Press(KeyCode.Return);
		}

		/// <summary>
		/// The prefabs a talk, a trade and an outfit stand use: the emote emitter with an emitter per
		/// emote, the sparkle and teleport effects, the outfit stand with its price marker, the attack
		/// circle and the wardrobe, and the player room's screens.
		/// </summary>
		private static void RegisterPrefabs()
		{
			Emotes(Host.Prefab(EmoteEmitterPath));
			Host.Prefab("Assets/Prefabs/Effects/SparkleAura.prefab", typeof(ParticleSystem), typeof(ParticleEffect));
			PlayerHost.Node(Host.Prefab("Assets/Prefabs/Effects/TeleportEffect.prefab"), "Sprite", typeof(SpriteRenderer), typeof(Animator));
			Host.Prefab("Assets/Prefabs/AttackCircle.prefab", typeof(CircleCollider2D), typeof(Attack)).GetComponent<CircleCollider2D>().isTrigger = true;

			GameObject marker = Host.Prefab("Assets/Prefabs/Environment/Store/PriceMarker.prefab");
			PlayerHost.Node(marker, "PriceMarkerSprite", typeof(SpriteRenderer));
			PlayerHost.Node(marker, "PriceMarkerShadow", typeof(SpriteRenderer));
			PlayerHost.Node(marker, "Canvas", typeof(RectTransform), typeof(Canvas));
			UI(marker, "Canvas/Price", typeof(Text));
			marker.AddComponent<PriceMarker>().spriteVars = new[] { new Sprite { name = "Gold" }, new Sprite { name = "Platinum" } };

			GameObject stand = Host.Prefab("Assets/Prefabs/Items/OutfitStoreItem.prefab", typeof(Animator));
			Rigidbody2D body = stand.AddComponent<Rigidbody2D>();
			body.isKinematic = true;
			body.gravityScale = 0f;
			PlayerHost.Node(stand, "ItemIcon", typeof(SpriteRenderer));
			PlayerHost.Node(stand, "ItemSprite", typeof(SpriteRenderer));
			PlayerHost.Node(stand, "ItemLight", typeof(Light));
			PlayerHost.Node(stand, "Canvas", typeof(RectTransform), typeof(Canvas));
			UI(stand, "Canvas/ItemName", typeof(Text));
			PlayerHost.Node(stand, "ItemInteractTrigger", typeof(CircleCollider2D)).GetComponent<CircleCollider2D>().isTrigger = true;
			OutfitStoreItem item = stand.AddComponent<OutfitStoreItem>();
			item.costStat = new SyncedNumVarStat(OutfitCost);
			item.soldOutSprite = new Sprite { name = "SoldOut" };

			GameObject ward = Host.Prefab("Assets/Prefabs/Allies/WardrobeNpc.prefab", typeof(Animator), typeof(CircleCollider2D));
			ward.GetComponent<CircleCollider2D>().isTrigger = true;
			ward.AddComponent<WardrobeNpc>().myDialogID = "Wardrobe-PlayerRoom";

			RegisterPlayerRoomPrefabs();
		}

		/// <summary>The emote emitter's emitters: a particle effect child for each emote it is not given one for.</summary>
		private static void Emotes(GameObject emotes)
		{
			EmoteEmitter emitter = emotes.GetComponent<EmoteEmitter>() ?? emotes.AddComponent<EmoteEmitter>();
			foreach (System.Reflection.FieldInfo field in typeof(EmoteEmitter).GetFields())
			{
				if (field.FieldType == typeof(ParticleEffect) && (ParticleEffect)field.GetValue(emitter) == null)
				{
					GameObject effect = PlayerHost.Node(emotes, field.Name, typeof(ParticleSystem));
					field.SetValue(emitter, effect.GetComponent<ParticleEffect>() ?? effect.AddComponent<ParticleEffect>());
				}
			}
		}

		/// <summary>
		/// The player room's screens: PlayerRoomUI.prefab, SpellBookUI.prefab, WardrobeUI.prefab,
		/// RelicChestUI.prefab and its drawer, as their Awake and Start find them.
		/// </summary>
		private static void RegisterPlayerRoomPrefabs()
		{
			Host.Prefab("Assets/Prefabs/UI/PlayerRoomUI.prefab", typeof(RectTransform), typeof(PlayerRoomUI));
			SpellBookPrefab();
			WardrobePrefab();
			RelicChestPrefabs();
		}

		/// <summary>The object at the path under root, every part of it a RectTransform, given the components.</summary>
		public static GameObject UI(GameObject root, string path, params Type[] components)
		{
			string[] parts = path.Split('/');
			string prefix = string.Empty;
			for (int i = 0; i < parts.Length - 1; i++)
			{
				prefix += (i > 0 ? "/" : string.Empty) + parts[i];
				PlayerHost.Node(root, prefix, typeof(RectTransform));
			}
			GameObject go = PlayerHost.Node(root, path, typeof(RectTransform));
			foreach (Type type in components)
			{
				if (go.GetComponent(type) == null)
				{
					go.AddComponent(type);
				}
			}
			return go;
		}

		private static void SpellBookPrefab()
		{
			GameObject book = Host.Prefab("Assets/Prefabs/UI/SpellBookUI.prefab", typeof(RectTransform));

			// PlayerPage: the four equipped slots and the all-arcana entry.
			GameObject page = UI(book, "PlayerPage", typeof(Animator));
			UI(page, "SelectPrompt", typeof(Image));
			UI(page, "SelectPrompt/Text", typeof(Text));
			UI(page, "CancelPrompt", typeof(Image));
			UI(page, "CancelPrompt/Text", typeof(Text));
			UI(page, "AllSkills/Open");
			UI(page, "AllSkills/Closed");
			UI(page, "AllSkills/Text", typeof(Text));
			for (int i = 0; i < SBPlayerPageUI.maxPlayerCardCount; i++)
			{
				string slot = "EquippedSkills/CardSlot" + i;
				UI(page, slot, typeof(Animator));
				UI(page, slot + "/ArcanaBG", typeof(Image));
				UI(page, slot + "/Highlight");
				UI(page, slot + "/NewMarker", typeof(Image));
				UI(page, slot + "/SpellIcon", typeof(Image));
				UI(page, slot + "/TypeText", typeof(Text));
			}
			page.AddComponent<SBPlayerPageUI>();

			// CardInfoPage: five cards, texts, prompts, arcana types and element tabs.
			page = UI(book, "CardInfoPage");
			UI(page, "BackgroundImage", typeof(Image));
			for (int i = 0; i < SpellBookUI.maxInfoCardCount; i++)
			{
				UI(page, "Cards/Card" + i + "/OverdriveImage", typeof(Image));
				UI(page, "Cards/Card" + i + "/SpellIcon", typeof(Image));
				UI(page, "Cards/Card" + i + "/NewMarker", typeof(Image));
			}
			UI(page, "TitleText", typeof(Text));
			UI(page, "DescriptionText", typeof(Text));
			UI(page, "SelectArrows", typeof(Animator));
			UI(page, "SwapPrompt", typeof(Image));
			UI(page, "SwapPrompt/Text", typeof(Text));
			UI(page, "BackPrompt", typeof(Image));
			UI(page, "BackPrompt/Text", typeof(Text));
			foreach (string type in new[] { "Basic", "Movement", "Standard", "Signature" })
			{
				UI(page, "ArcanaTypes/" + type);
			}
			foreach (string element in elements)
			{
				UI(page, "ElementTabs/" + element, typeof(Image));
				UI(page, "SelectedElementTabs/" + element, typeof(Image));
				UI(page, "NewElementMarkers/" + element, typeof(Image));
				UI(page, "ElementIcons/" + element, typeof(Image));
			}
			page.AddComponent<SBCardInfoPageUI>();

			// SpellPage: a 3 by 4 grid of cards.
			page = UI(book, "SpellPage");
			UI(page, "BackgroundImage", typeof(Image));
			for (int i = 0; i < SBSpellPageUI.MaxSpellCount; i++)
			{
				UI(page, "Cards/Card" + i + "/SpellIcon", typeof(Image));
				UI(page, "Cards/Card" + i + "/NewMarker", typeof(Image));
			}
			page.AddComponent<SBSpellPageUI>();

			// ElementPage: a row per element.
			page = UI(book, "ElementPage");
			UI(page, "Elements/SelectionBG", typeof(Image));
			foreach (string element in elements)
			{
				UI(page, "Elements/" + element + "/ElementText", typeof(Text));
				UI(page, "Elements/" + element + "/ElementCounter", typeof(Text));
				UI(page, "Elements/" + element + "/ElementIcon", typeof(Image));
				UI(page, "Elements/" + element + "/ElementSelIcon", typeof(Image));
				UI(page, "Elements/" + element + "/NewMarker", typeof(Image));
			}
			page.AddComponent<SBElementPageUI>();

			UI(book, "GenericCursor/ElementCursor", typeof(Image));
			UI(book, "GenericCursor/OverdriveCursor", typeof(Image));
			UI(book, "GenericCursor/SpellCursor", typeof(Image));
			foreach (string element in elements)
			{
				if (element != "Chaos")
				{
					UI(book, "ElementOverlay/" + element, typeof(Image));
				}
				UI(book, "InkElements/" + element, typeof(Image));
			}
			UI(book, "PageGuides/MoreLeft/Text", typeof(Text));
			UI(book, "PageGuides/MoreRight/Text", typeof(Text));
			UI(book, "PageGuides/Signatures/Text", typeof(Text));
			UI(book, "OverdrivePage/BackgroundImage", typeof(Image));
			for (int i = 0; i < 4; i++)
			{
				UI(book, "OverdrivePage/CardSlot" + i + "/OverdriveCard/CardIcon", typeof(Image));
				UI(book, "OverdrivePage/CardSlot" + i + "/NewMarker", typeof(Image));
			}
			UI(book, "Arcana", typeof(Animator), typeof(SpellBookArcana));
			UI(book, "Arcana/SpellIcon", typeof(Image));
			book.AddComponent<SpellBookUI>();
		}

		private static void WardrobePrefab()
		{
			GameObject wardrobe = Host.Prefab("Assets/Prefabs/UI/WardrobeUI.prefab", typeof(RectTransform));
			UI(wardrobe, "Name", typeof(Text));
			UI(wardrobe, "Description", typeof(Text));
			UI(wardrobe, "Counter", typeof(Text));
			UI(wardrobe, "Preview", typeof(Image));
			UI(wardrobe, "ConfirmIcon", typeof(Image));
			UI(wardrobe, "CancelIcon", typeof(Image));
			UI(wardrobe, "Locked", typeof(Image));
			wardrobe.AddComponent<WardrobeUI>();
		}

		private static void RelicChestPrefabs()
		{
			GameObject drawer = Host.Prefab("Assets/Prefabs/UI/RelicChestUI/RelicChestUIDrawer.prefab", typeof(RectTransform), typeof(Animator));
			UI(drawer, "Icon", typeof(Image));
			UI(drawer, "Title", typeof(Text));
			UI(drawer, "Counter", typeof(Text));
			UI(drawer, "NewMarker", typeof(Image));
			drawer.AddComponent<RelicChestUIDrawer>();

			GameObject chest = Host.Prefab("Assets/Prefabs/UI/RelicChestUI/RelicChestUI.prefab", typeof(RectTransform));
			GameObject typePage = UI(chest, "TypePage", typeof(Animator));
			UI(typePage, "BGImage", typeof(Image));
			UI(typePage, "CurrentRelic/Icon", typeof(Image));
			UI(typePage, "CurrentRelic/IconBG", typeof(Image));
			UI(typePage, "CurrentRelic/Text", typeof(Text));
			UI(typePage, "CurrentRelic/ConfirmIcon", typeof(Image));
			UI(typePage, "CurrentRelic/CancelIcon", typeof(Image));
			UI(typePage, "CurrentRelic/ConfirmText", typeof(Text));
			UI(typePage, "CurrentRelic/CancelText", typeof(Text));
			typePage.AddComponent<PlayerUIBase>();

			GameObject select = UI(chest, "SelectionPage");
			UI(select, "Cursor", typeof(Image));
			UI(select, "TypeIcon", typeof(Image));
			UI(select, "Title", typeof(Text));
			for (int i = 0; i < 24; i++)
			{
				UI(select, "Relics/Relic" + i + "/Icon", typeof(Image));
				UI(select, "Relics/Relic" + i + "/NewMarker", typeof(Image));
			}
			UI(select, "Info/BGImage/Title", typeof(Text));
			UI(select, "Info/BGImage/Text", typeof(Text));
			UI(select, "Info/BGImage/ConfirmIcon", typeof(Image));
			UI(select, "Info/BGImage/CancelIcon", typeof(Image));
			UI(select, "Info/BGImage/ConfirmText", typeof(Text));
			UI(select, "Info/BGImage/CancelText", typeof(Text));
			UI(select, "TypeCount", typeof(Text));
			UI(select, "MoreText", typeof(Text));
			select.AddComponent<PlayerUIBase>();

			UI(chest, "RelicSelectIcon/Icon", typeof(Image));
			RelicChestUI chestUI = chest.AddComponent<RelicChestUI>();
			chestUI.typeSprites = new[] { new Sprite { name = "Offense" }, new Sprite { name = "Defense" }, new Sprite { name = "Misc" } };
		}
	}
}
