using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Game.Tests
{
	/// <summary>
	/// The host's part for the game's data: the bundle from the built program's folder, a dialog box
	/// that is held inactive (as the GameUI prefab keeps it until its children are wired), and the save
	/// files pointed at the folder Host.Begin gave.
	/// </summary>
	public static class DataHost
	{
		/// <summary>
		/// Host.Begin, the bundle loaded (as GameController.Awake does), and the save files pointed at
		/// the new folder.
		/// </summary>
		public static string Begin(string sceneName = "InitialLoad")
		{
			string dir = Host.Begin(sceneName);
			ChaosBundle.LoadBundle();
			PointSaves();
			return dir;
		}

		/// <summary>
		/// GameDataManager's two save paths re-read from Application.persistentDataPath, the folder the
		/// current Host.Begin gave: the game reads them once per program run, and each test is a run of
		/// its own.
		/// </summary>
		public static void PointSaves()
		{
			SetSavePath("saveSettingsPathString", Application.persistentDataPath + "/GameSettings.gs");
			SetSavePath("saveDataPathString", Application.persistentDataPath + "/GameData.gd");
		}

		private static void SetSavePath(string field, string path)
		{
			typeof(GameDataManager).GetField(field, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, path);
		}

		/// <summary>A DialogManager on an inactive object: its Awake (which wires the box's children) waits.</summary>
		public static DialogManager DialogBox()
		{
			var go = new GameObject("DialogBox");
			go.SetActive(false);
			return go.AddComponent<DialogManager>();
		}

		/// <summary>The game's scripts folder, found from this file's place in the tree.</summary>
		public static string SrcDir([CallerFilePath] string thisFile = "")
		{
			return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(thisFile), "..", "..", "..", "src"));
		}

		/// <summary>
		/// The string literals "a-b" that src passes whole (not as the head of a "+" join) on lines
		/// calling one of the given methods.
		/// </summary>
		public static SortedSet<string> LiteralKeys(params string[] calls)
		{
			var keys = new SortedSet<string>();
			var call = new Regex(@"\b(" + string.Join("|", calls) + @")\s*\(");
			var literal = new Regex("\"([A-Za-z0-9_]+-[A-Za-z0-9_]+)\"(?!\\s*\\+)");
			foreach (string file in Directory.GetFiles(SrcDir(), "*.cs", SearchOption.AllDirectories))
				foreach (string line in File.ReadLines(file))
					if (call.IsMatch(line))
						foreach (Match m in literal.Matches(line))
							keys.Add(m.Groups[1].Value);
			return keys;
		}
	}
}
