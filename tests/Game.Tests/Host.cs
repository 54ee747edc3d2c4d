using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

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
			string dir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			EngineLoop.persistentDataPath = dir;
			SceneManager.StartWithScene(sceneName);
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
}
