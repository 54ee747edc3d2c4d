using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: TestCollectionOrderer("Game.Tests.ByName", "Game.Tests")]
[assembly: TestCaseOrderer("Game.Tests.ByName", "Game.Tests")]

namespace Game.Tests
{
	/// <summary>
	/// The host's part, as the start does it: a fresh engine, a temp folder for saves, the first
	/// scene, and the prefabs a scene would hold (built here, as the engine's files are not).
	/// </summary>
	public static class Host
	{
		public static string Begin(string sceneName = "InitialLoad")
		{
			EngineLoop.Reset();
			UnityEngine.Random.InitState(20261214);
			string dir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			EngineLoop.persistentDataPath = dir;
			SceneManager.StartWithScene(sceneName);
			// The game reads its save paths once per process; each test gets its own folder.
			var flags = System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic;
			typeof(GameDataManager).GetField("saveSettingsPathString", flags).SetValue(null, dir + "/GameSettings.gs");
			typeof(GameDataManager).GetField("saveDataPathString", flags).SetValue(null, dir + "/GameData.gd");
			return dir;
		}

		/// <summary>A prefab holding the given components, served by the bundles at that path.</summary>
		public static GameObject Prefab(string assetPath, params Type[] components)
		{
			GameObject prefab = AssetBundle.CreatePrefab(Path.GetFileNameWithoutExtension(assetPath));
			foreach (Type t in components) prefab.AddComponent(t);
			AssetBundle.RegisterAsset(assetPath, prefab);
			return prefab;
		}

		/// <summary>A scene object holding the given components.</summary>
		public static T Make<T>(string name = null, params Type[] more) where T : Component
		{
			var go = new GameObject(name ?? typeof(T).Name);
			foreach (Type t in more) go.AddComponent(t);
			return go.AddComponent<T>();
		}
	}

	/// <summary>Runs the areas and their tests in name order, so a run is the same every time.</summary>
	public class ByName : ITestCollectionOrderer, ITestCaseOrderer
	{
		public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> collections)
		{
			return collections.OrderBy(c => c.DisplayName, StringComparer.Ordinal);
		}

		public IEnumerable<T> OrderTestCases<T>(IEnumerable<T> testCases) where T : ITestCase
		{
			return testCases.OrderBy(t => t.TestMethod.TestClass.Class.Name + "." + t.TestMethod.Method.Name, StringComparer.Ordinal);
		}
	}
}
