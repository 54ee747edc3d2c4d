/*
 * Loads four asset bundles (core, sfx, bgmcore, bgmstage) from the StreamingAssets folder once,
 * then serves assets from them by path. The generic and GameObject getters read only from the core
 * bundle, GetSfx reads the sfx bundle, and GetBgm picks a music bundle by index. LoadBundle must
 * run before any getter, because the core bundle field and the dictionary entries are empty until
 * then.
 */
using UnityEngine;
using System.Collections.Generic;

public static class ChaosBundle
{
	public enum BundleType
	{
		Core,
		Sfx,
		BgmCore,
		BgmStage
	};

	private static AssetBundle coreBundle;

	/// <summary>
	/// Public, so it can be set before the first BundlePath read to load from another folder.
	/// Otherwise it is filled lazily with the streaming assets path and a trailing slash.
	/// </summary>
	public static string _bundlePath = null;
	public static string BundlePath
	{
		get
		{
			if (_bundlePath == null)
				_bundlePath = Application.streamingAssetsPath + "/";

			return _bundlePath;
		}
	}

	public static void LoadBundle()
	{
		// Repeat calls return early, so each bundle file is loaded only once.
		if (bundleLoaded)
			return;

		bundleDict[BundleType.Core] = AssetBundle.LoadFromFile(BundlePath + "core");
		coreBundle = bundleDict[BundleType.Core];
		bundleDict[BundleType.Sfx] = AssetBundle.LoadFromFile(BundlePath + "sfx");
		bundleDict[BundleType.BgmCore] = AssetBundle.LoadFromFile(BundlePath + "bgmcore");
		bundleDict[BundleType.BgmStage] = AssetBundle.LoadFromFile(BundlePath + "bgmstage");

		bundleLoaded = true;
	}

	public static T GetWithComponent<T>(string assetPath) where T : Component
	{
		// Returns the component on the loaded prefab asset itself, not on a scene instance.
		return Get(assetPath).GetComponent<T>();
	}

	public static T Get<T>(string assetPath) where T : Object
	{
		return coreBundle.LoadAsset<T>(assetPath);
	}

	public static T[] GetWithSubAssets<T>(string assetPath) where T : Object
	{
		return coreBundle.LoadAssetWithSubAssets<T>(assetPath);
	}

	public static GameObject Get(string assetPath)
	{
		return Get<GameObject>(assetPath);
	}

	public static AudioClip GetBgm(string assetPath, int bundleIndex = 0)
	{
		// Index 0 reads the core music bundle and 1 the stage bundle. Any other index returns
		// null.
		switch (bundleIndex)
		{
			case 0:
				return bundleDict[BundleType.BgmCore].LoadAsset<AudioClip>(assetPath);
			case 1:
				return bundleDict[BundleType.BgmStage].LoadAsset<AudioClip>(assetPath);
		}

		return null;
	}

	public static AudioClip GetSfx(string assetPath)
	{
		return bundleDict[BundleType.Sfx].LoadAsset<AudioClip>(assetPath);
	}

	public static Dictionary<BundleType, AssetBundle> bundleDict = new Dictionary<BundleType, AssetBundle>();
	public static bool bundleLoaded = false;
}
