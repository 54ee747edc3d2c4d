/*
 * Checks the data tables in the loaded bundle against the names the game's source uses, or against
 * the game's own lists. Some tests scan the source folder with regular expressions: text keys,
 * dialog ids and loot table names. Each name is then looked up in every available language, or in
 * the loot, price, skill or room data. Each test starts its own host, so statics such as the
 * language and save paths begin fresh. Every gap goes into one list, and that list is the assert
 * message, so a single failing run reports all of them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The tables in the core bundle (next to the built program) parse through the game's own
	/// loaders, and every id the code looks up in them is found.
	/// </summary>
	public class DataTests
	{
		/// <summary>
		/// The text lookups are checked only by this suffix: a returned string that ends with it
		/// counts as a missing entry.
		/// </summary>
		private const string NotFound = ": ID Not Found";

		[Fact]
		public void TextTablesHoldEveryKeyItemSkillAndOutfitTheCodeNames()
		{
			DataHost.Begin();
			// LiteralKeys skips a literal that heads a "+" join, so keys the code builds from enum
			// names are added below by hand; for example, ChaosLang.English gives
			// "language-English".
			var keys = DataHost.LiteralKeys("GetUIText", "AddUIRef", "Display");
			foreach (ChaosLang lang in Enum.GetValues(typeof(ChaosLang))) keys.Add("language-" + lang);
			foreach (Item.Category c in Enum.GetValues(typeof(Item.Category))) keys.Add("relicChestUI-type" + c);
			foreach (UnlockNotifier.NoticeType t in Enum.GetValues(typeof(UnlockNotifier.NoticeType))) keys.Add("unlockNotifier-" + t);
			// Only these six elements are added, not every ElementType value.
			foreach (ElementType e in new[] { ElementType.Fire, ElementType.Air, ElementType.Earth, ElementType.Lightning, ElementType.Water, ElementType.Chaos })
				keys.Add("spellBookUI-element" + e);
			var skills = LootManager.skillTierDict.Values.SelectMany(l => l).Concat(LootManager.chaosSkillList).ToList();

			var missing = new List<string>();
			// The language is static state, so each language is set in turn and English is put
			// back afterwards.
			foreach (ChaosLang lang in Globals.availableLangList)
			{
				TextManager.SetLanguage(lang);
				// Each entry names the language, the table and the key, such as "English ui x-y",
				// so the message shows where to add it.
				missing.AddRange(keys.Where(k => TextManager.GetUIText(k).EndsWith(NotFound)).Select(k => lang + " ui " + k));
				missing.AddRange(LootManager.completeItemDict.Keys.Where(k => TextManager.GetItemName(k).EndsWith(NotFound) || TextManager.GetItemDescription(k).EndsWith(NotFound)).Select(k => lang + " item " + k));
				missing.AddRange(skills.Where(k => TextManager.GetSkillName(k).EndsWith(NotFound) || TextManager.GetSkillDescription(k).EndsWith(NotFound)).Select(k => lang + " skill " + k));
				missing.AddRange(Outfit.OutfitDict.Keys.Where(k => TextManager.GetOutfitName(k).EndsWith(NotFound)).Select(k => lang + " outfit " + k));
			}
			TextManager.SetLanguage(ChaosLang.English);

			// Guards the scan itself: if the regex matched nothing, the missing check below would
			// pass with no keys at all.
			Assert.True(keys.Count > 100, "keys found in src: " + keys.Count);
			Assert.True(missing.Count == 0, string.Join("\n", missing));
		}

		[Fact]
		public void DialogsOpenedByTheCodeExistAndNameKnownSpeakers()
		{
			DataHost.Begin();
			DialogManager box = DataHost.DialogBox();
			var ids = DialogIDsNamedInSrc();

			var missing = new List<string>();
			foreach (ChaosLang lang in Globals.availableLangList)
			{
				box.InitDialogDicts(lang);
				// Speaker ids containing "Player" are not looked up in the speaker table, and null
				// speakers are skipped.
				missing.AddRange(ids.Where(id => !DialogManager.dialogDict.ContainsKey(id)).Select(id => lang + " dialog " + id));
				foreach (DialogEntry entry in DialogManager.dialogDict.Values)
					foreach (DialogMessage m in entry.messages)
						foreach (string speaker in new[] { m.leftSpeakerID, m.rightSpeakerID })
							if (speaker != null && !speaker.Contains("Player") && !DialogManager.speakerDict.ContainsKey(speaker))
								missing.Add(lang + " speaker " + speaker + " in " + entry.ID);
			}

			// Two ids the scanner must find, to show the regex and the switch tracking both still
			// match the source.
			Assert.Contains("OutfitMerchant-Hub", ids);
			Assert.Contains("PlayerDeath", ids);
			Assert.True(missing.Count == 0, string.Join("\n", missing));
		}

		[Fact]
		public void SkillTablesHoldEverySkillThePlayerRegisters()
		{
			PlayerHost.Begin();
			global::Player player = PlayerHost.Spawn();

			// A skill counts only if it is registered on a spawned player and has its skillData
			// filled.
			var noData = player.skillsDict.Values.Where(s => s.skillData == null).Select(s => s.skillID).ToList();
			var tableSkills = LootManager.skillTierDict.Values.SelectMany(l => l).Concat(LootManager.chaosSkillList);
			var unregistered = tableSkills.Where(id => !player.skillsDict.ContainsKey(id)).ToList();

			Assert.True(player.skillsDict.Count > 100, "skills registered: " + player.skillsDict.Count);
			Assert.True(noData.Count == 0, string.Join(", ", noData));
			Assert.True(unregistered.Count == 0, string.Join(", ", unregistered));
		}

		[Fact]
		public void LootAndPriceTablesHoldEveryTableItemAndSkillTheCodeNames()
		{
			DataHost.Begin();
			GameDataManager.gameData = new GameData();
			LootManager.Initialize();
			// The loot and price tables are private, so they are read by reflection. Initialize
			// must run first, with a GameData already set, or they are not filled.
			var lootTables = (Dictionary<string, DropTableEntry>)typeof(LootManager).GetField("lootDropTable", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
			var prices = (Dictionary<string, int>)typeof(LootManager).GetProperty("PriceDict", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);

			var tableNames = ChestTablesNamedInSrc();
			// Each concrete Enemy subclass is expected to have a loot table named after its type.
			foreach (Type t in typeof(Enemy).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(Enemy)) && !t.IsAbstract))
				tableNames.Add(t.Name);
			var skills = LootManager.skillTierDict.Values.SelectMany(l => l).Concat(LootManager.chaosSkillList);

			var missing = tableNames.Where(n => !lootTables.ContainsKey(n)).Select(n => "loot " + n)
				.Concat(LootManager.completeItemDict.Keys.Where(k => !prices.ContainsKey(k)).Select(k => "price item " + k))
				.Concat(skills.Where(k => !prices.ContainsKey(k)).Select(k => "price skill " + k)).ToList();

			Assert.True(missing.Count == 0, string.Join("\n", missing));
		}

		[Fact]
		public void RoomDatabaseListsRoomsWhoseMapsLoad()
		{
			DataHost.Begin();
			List<RoomStub> stubs = RoomStub.LoadAll();

			var bad = new List<string>();
			foreach (RoomStub stub in stubs)
			{
				var tmx = new TMXFile("Assets/Data/Rooms/TMX/" + stub.name + ".xml");
				// A room fails if its map does not parse or if its size differs from the database
				// entry.
				if (!tmx.ParseData() || tmx.width != stub.width || tmx.height != stub.height)
					bad.Add(stub.name);
			}

			Assert.Contains(stubs, s => s.type == RoomType.Start);
			Assert.Contains(stubs, s => s.type == RoomType.Exit);
			Assert.True(bad.Count == 0, string.Join(", ", bad));
		}

		/// <summary>
		/// Dialog ids src names: DisplayDialog("..."), myDialogID compared with or set to "...",
		/// dialog-id constants, and the cases of a switch on myDialogID.
		/// </summary>
		private static SortedSet<string> DialogIDsNamedInSrc()
		{
			var ids = new SortedSet<string>();
			var named = new Regex("(DisplayDialog\\(|myDialogID\\s*[!=]?=\\s*|[dD]ialogID\\s*=\\s*|NpcID\\s*=\\s*)\"([^\"]+)\"");
			var caseLabel = new Regex("case\\s+\"([^\"]+)\"\\s*:");
			foreach (string file in Directory.GetFiles(DataHost.SrcDir(), "*.cs", SearchOption.AllDirectories))
			{
				// depth is -1 outside a switch on myDialogID. On the switch line it takes the
				// current brace count; for example, with braces 3 the switch's cases are read
				// until the count falls back to 3 on a line with "}".
				int depth = -1, braces = 0;
				foreach (string line in File.ReadLines(file))
				{
					foreach (Match m in named.Matches(line)) ids.Add(m.Groups[2].Value);
					if (line.Contains("switch (myDialogID)")) depth = braces;
					else if (depth >= 0) foreach (Match m in caseLabel.Matches(line)) ids.Add(m.Groups[1].Value);
					braces += line.Count(c => c == '{') - line.Count(c => c == '}');
					if (depth >= 0 && braces <= depth && line.Contains("}")) depth = -1;
				}
			}
			return ids;
		}

		/// <summary>The chest and destructible tables src names: lootTableName, chest and loot-id fields set to "...".</summary>
		private static SortedSet<string> ChestTablesNamedInSrc()
		{
			var names = new SortedSet<string>();
			// "=?=" matches both an assignment and a comparison with the literal.
			var named = new Regex("(lootTableName|LootTableID|LootID|TreasureChestID)\\s*=?=\\s*\"([^\"]+)\"");
			foreach (string file in Directory.GetFiles(DataHost.SrcDir(), "*.cs", SearchOption.AllDirectories))
				foreach (string line in File.ReadLines(file))
					foreach (Match m in named.Matches(line)) names.Add(m.Groups[2].Value);
			return names;
		}
	}
}
