// Stands in for the engine's scene management. Scenes are engine files and are not written here:
// loading one makes the named (empty) scene active, destroys what DontDestroyOnLoad did not keep on a
// single load, sends OnLevelWasLoaded and raises sceneLoaded. Loads complete at the end of the frame.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
	/// <summary>
	/// Scenes are integer handles, one past their place in a list of names filled in order of first
	/// use. Loads wait in a queue until ProcessPending runs them.
	/// </summary>
	public enum LoadSceneMode { Single = 0, Additive = 1 }

	public struct Scene : IEquatable<Scene>
	{
		internal int m_Handle;

		public int handle { get { return m_Handle; } }
		public string name { get { return SceneManager.NameOf(m_Handle); } }
		public string path { get { return "Assets/Scenes/" + name + ".unity"; } }
		/// <summary>
		/// This follows the order in which names were first used, not the engine's build settings.
		/// </summary>
		public int buildIndex { get { return m_Handle - 1; } }
		public bool isLoaded { get { return SceneManager.IsLoaded(m_Handle); } }
		public int rootCount { get { return GetRootGameObjects().Length; } }
		public bool IsValid() { return m_Handle > 0; }

		public GameObject[] GetRootGameObjects()
		{
			var list = new List<GameObject>();
			foreach (GameObject go in GameObject.SceneObjects())
				if (go.transform.parent == null && go.m_Scene.m_Handle == m_Handle) list.Add(go);
			return list.ToArray();
		}

		public static bool operator ==(Scene a, Scene b) { return a.m_Handle == b.m_Handle; }
		public static bool operator !=(Scene a, Scene b) { return a.m_Handle != b.m_Handle; }
		public bool Equals(Scene other) { return m_Handle == other.m_Handle; }
		public override bool Equals(object other) { return other is Scene s && Equals(s); }
		public override int GetHashCode() { return m_Handle; }
	}

	public static class SceneManager
	{
		/// <summary>Scene names by build index; a name loaded for the first time is appended.</summary>
		private static readonly List<string> names = new List<string>();
		private static readonly HashSet<int> loaded = new HashSet<int>();
		private static readonly List<(string name, LoadSceneMode mode, AsyncOperation op)> pending = new List<(string, LoadSceneMode, AsyncOperation)>();
		private static int activeHandle;

		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
		public static event UnityAction<Scene> sceneUnloaded;
		public static event UnityAction<Scene, Scene> activeSceneChanged;

		public static int sceneCount { get { return loaded.Count; } }
		public static int sceneCountInBuildSettings { get { return names.Count; } }

		internal static void ResetState()
		{
			names.Clear();
			loaded.Clear();
			pending.Clear();
			activeHandle = 0;
			sceneLoaded = null;
			sceneUnloaded = null;
			activeSceneChanged = null;
			Application.ResetQuit();
		}

		internal static string NameOf(int handle) { return handle > 0 && handle <= names.Count ? names[handle - 1] : string.Empty; }
		internal static bool IsLoaded(int handle) { return loaded.Contains(handle); }

		private static int HandleOf(string name)
		{
			int i = names.IndexOf(name);
			if (i < 0) { names.Add(name); i = names.Count - 1; }
			return i + 1;
		}

		public static Scene GetActiveScene() { return new Scene { m_Handle = activeHandle }; }
		public static Scene GetSceneByName(string name) { int i = names.IndexOf(name); return new Scene { m_Handle = i >= 0 && loaded.Contains(i + 1) ? i + 1 : 0 }; }
		/// <summary>
		/// This gives a valid scene for any index of 0 or more, loaded or not, whereas the engine's
		/// gives a valid scene only when the scene at that index is loaded.
		/// </summary>
		public static Scene GetSceneByBuildIndex(int index) { return new Scene { m_Handle = index + 1 }; }
		/// <summary>
		/// Index order follows the hash set's enumeration, which the set does not promise to be
		/// load order.
		/// </summary>
		public static Scene GetSceneAt(int index) { return new Scene { m_Handle = new List<int>(loaded)[index] }; }

		public static bool SetActiveScene(Scene scene)
		{
			if (!loaded.Contains(scene.m_Handle)) return false;
			Scene old = GetActiveScene();
			activeHandle = scene.m_Handle;
			activeSceneChanged?.Invoke(old, scene);
			return true;
		}

		public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
		public static void LoadScene(int sceneBuildIndex) { LoadScene(NameOf(sceneBuildIndex + 1), LoadSceneMode.Single); }
		public static void LoadScene(string sceneName, LoadSceneMode mode) { pending.Add((sceneName, mode, null)); }

		public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return LoadSceneAsync(NameOf(sceneBuildIndex + 1), LoadSceneMode.Single); }
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			var op = new AsyncOperation();
			pending.Add((sceneName, mode, op));
			return op;
		}

		public static AsyncOperation UnloadSceneAsync(string sceneName)
		{
			var op = new AsyncOperation();
			int h = names.IndexOf(sceneName) + 1;
			if (h > 0) Unload(h);
			// The operation completes before returning, even for a name that was never loaded,
			// rather than over later frames as in the engine.
			op.Complete();
			return op;
		}
		public static AsyncOperation UnloadSceneAsync(Scene scene) { return UnloadSceneAsync(scene.name); }

		private static void Unload(int handle)
		{
			foreach (GameObject go in GameObject.SceneObjects())
				if (go.transform.parent == null && go.m_Scene.m_Handle == handle && !go.dontDestroyOnLoad)
					Object.DestroyImmediate(go);
			loaded.Remove(handle);
			sceneUnloaded?.Invoke(new Scene { m_Handle = handle });
		}

		/// <summary>End of frame: the queued loads complete, in order.</summary>
		internal static void ProcessPending()
		{
			while (pending.Count > 0)
			{
				var (name, mode, op) = pending[0];
				pending.RemoveAt(0);
				int handle = HandleOf(name);
				if (mode == LoadSceneMode.Single)
				{
					foreach (GameObject go in GameObject.SceneObjects())
						if (go.transform.parent == null && !go.dontDestroyOnLoad) Object.DestroyImmediate(go);
					foreach (int h in new List<int>(loaded)) Unload(h);
					Scene old = GetActiveScene();
					loaded.Add(handle);
					activeHandle = handle;
					activeSceneChanged?.Invoke(old, GetActiveScene());
					Time.MarkLevelLoad();
				}
				else
				{
					loaded.Add(handle);
					if (activeHandle == 0) activeHandle = handle;
				}
				Scene scene = new Scene { m_Handle = handle };
				if (mode == LoadSceneMode.Single) EngineLoop.BroadcastToAll("OnLevelWasLoaded", scene.buildIndex);
				try { sceneLoaded?.Invoke(scene, mode); }
				catch (Exception e) { Debug.LogException(e); }
				op?.Complete();
			}
		}

		/// <summary>Host side: makes the named scene the loaded, active one at once (the first scene of the program).</summary>
		public static void StartWithScene(string sceneName)
		{
			int handle = HandleOf(sceneName);
			loaded.Add(handle);
			activeHandle = handle;
		}
	}
}
