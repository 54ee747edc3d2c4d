// Stands in for the engine's asset loading. A bundle is the folder at its path; a TextAsset is the file
// at its asset path inside it; every other asset (a prefab, sprite, clip, font, material) is a blank
// placeholder named after its file, unless the host has registered what that asset holds.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		private readonly byte[] data;

		public TextAsset() : this(string.Empty) { }
		public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text); }
		internal TextAsset(byte[] bytes) { data = bytes; }

		public string text { get { return Encoding.UTF8.GetString(data).TrimStart('\uFEFF'); } }
		public byte[] bytes { get { return data; } }
		public override string ToString() { return text; }
	}

	public class AssetBundle : Object
	{
		private static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
		private readonly string folder;
		private readonly Dictionary<string, Object> cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

		private AssetBundle(string folder) { this.folder = folder; name = Path.GetFileName(folder); }

		/// <summary>Host side: what the asset at this path holds (a prefab built by the host, say), in place of a blank placeholder.</summary>
		public static void RegisterAsset(string assetPath, Object asset) { registered[assetPath] = asset; }

		/// <summary>Host side: a GameObject kept out of the scene, to register as a prefab.</summary>
		public static GameObject CreatePrefab(string name) { return GameObject.CreateAsset(name); }

		public static AssetBundle LoadFromFile(string path)
		{
			return Directory.Exists(path) ? new AssetBundle(path) : null;
		}

		public static AssetBundleCreateRequest LoadFromFileAsync(string path)
		{
			return new AssetBundleCreateRequest(LoadFromFile(path));
		}

		public T LoadAsset<T>(string assetPath) where T : Object { return (T)LoadAsset(assetPath, typeof(T)); }
		public Object LoadAsset(string assetPath) { return LoadAsset(assetPath, typeof(Object)); }

		public Object LoadAsset(string assetPath, Type type)
		{
			if (registered.TryGetValue(assetPath, out Object known))
			{
				if (type.IsInstanceOfType(known)) return known;
				if (known is GameObject kg && typeof(Component).IsAssignableFrom(type)) return kg.GetComponent(type);
			}
			string file = Path.Combine(folder, assetPath);
			if (type == typeof(TextAsset) || (type == typeof(Object) && IsText(assetPath)))
				return File.Exists(file) ? new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileNameWithoutExtension(assetPath) } : null;
			if (cache.TryGetValue(assetPath, out Object cached) && type.IsInstanceOfType(cached)) return cached;
			Object placeholder = Placeholder(assetPath, type);
			if (placeholder != null) cache[assetPath] = placeholder;
			return placeholder;
		}

		internal static Object Placeholder(string assetPath, Type type)
		{
			string n = Path.GetFileNameWithoutExtension(assetPath);
			if (type == typeof(GameObject) || type == typeof(Object))
				return GameObject.CreateAsset(n);
			if (typeof(Component).IsAssignableFrom(type))
				return null;
			if (type.IsAbstract) return null;
			var o = (Object)Activator.CreateInstance(type, true);
			o.name = n;
			return o;
		}

		private static bool IsText(string path)
		{
			string ext = Path.GetExtension(path).ToLowerInvariant();
			return ext == ".json" || ext == ".txt" || ext == ".tmx" || ext == ".xml" || ext == ".csv" || ext == ".bytes";
		}

		/// <summary>
		/// A sheet's slices are art too: blank placeholders, named by the lines of the text file
		/// "&lt;asset path&gt;.slices" beside it in the bundle, where there is one.
		/// </summary>
		public T[] LoadAssetWithSubAssets<T>(string assetPath) where T : Object
		{
			T main = LoadAsset<T>(assetPath);
			var list = new List<T>();
			if (main != null) list.Add(main);
			string slices = Path.Combine(folder, assetPath + ".slices");
			if (File.Exists(slices) && !typeof(Component).IsAssignableFrom(typeof(T)))
				foreach (string line in File.ReadAllLines(slices))
				{
					string key = assetPath + "#" + line.Trim();
					if (line.Trim().Length == 0) continue;
					if (!cache.TryGetValue(key, out Object sub))
						cache[key] = sub = Placeholder(line.Trim(), typeof(T));
					list.Add((T)sub);
				}
			return list.ToArray();
		}

		public T[] LoadAllAssets<T>() where T : Object
		{
			var list = new List<T>();
			foreach (string f in GetAllAssetNames())
			{
				T a = LoadAsset<T>(f);
				if (a != null) list.Add(a);
			}
			return list.ToArray();
		}

		public string[] GetAllAssetNames()
		{
			var list = new List<string>();
			if (Directory.Exists(folder))
				foreach (string f in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
					list.Add(Path.GetRelativePath(folder, f).Replace('\\', '/'));
			return list.ToArray();
		}

		public bool Contains(string assetPath) { return registered.ContainsKey(assetPath) || File.Exists(Path.Combine(folder, assetPath)); }

		public void Unload(bool unloadAllLoadedObjects) { cache.Clear(); }
	}

	public class AssetBundleCreateRequest : AsyncOperation
	{
		internal AssetBundleCreateRequest(AssetBundle bundle) { assetBundle = bundle; Complete(); }
		public AssetBundle assetBundle { get; }
	}

	/// <summary>Resources is the folder "Resources" next to the program, served as a bundle.</summary>
	public static class Resources
	{
		private static AssetBundle Bundle
		{
			get { return AssetBundle.LoadFromFile(Path.Combine(AppContext.BaseDirectory, "Resources")); }
		}

		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static Object Load(string path, Type type)
		{
			AssetBundle b = Bundle;
			if (b != null)
				foreach (string f in b.GetAllAssetNames())
					if (Path.ChangeExtension(f, null) == path) return b.LoadAsset(f, type);
			return type == typeof(TextAsset) ? null : AssetBundle.Placeholder(path, type);
		}
		public static T[] LoadAll<T>(string path) where T : Object { T a = Load<T>(path); return a == null ? new T[0] : new[] { a }; }
		public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Complete(); return op; }
	}
}
