// The program's start: the first scene built by the host (FirstScene), then the frame loop stepped
// until the game quits, or for the seconds given. Keys cannot be typed into it: a plain host.
// Usage: dotnet run --project start [-- seconds [saves folder]]
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Start
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			int frames = args.Length > 0 ? Mathf.CeilToInt(float.Parse(args[0], CultureInfo.InvariantCulture) / EngineLoop.frameStep) : int.MaxValue;
			EngineLoop.persistentDataPath = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "Saves");

			SceneManager.StartWithScene("InitialLoad");
			FirstScene.RegisterPrefabs();
			SceneManager.sceneLoaded += FirstScene.BuildOnLoad;
			FirstScene.Build();
			for (int i = 0; i < frames && !Application.quitRequested; i++)
			{
				EngineLoop.Step();
			}

			string scenes = string.Empty;
			for (int i = 0; i < SceneManager.sceneCount; i++)
			{
				scenes += (i > 0 ? ", " : string.Empty) + SceneManager.GetSceneAt(i).name;
			}
			Console.WriteLine("After " + Time.unscaledTime.ToString("0.##", CultureInfo.InvariantCulture) + " s: active scene " + SceneManager.GetActiveScene().name + " (loaded: " + scenes + ")");
			foreach (AudioSource source in UnityEngine.Object.FindObjectsOfType<AudioSource>())
			{
				if (source.isPlaying && source.outputAudioMixerGroup != null && source.outputAudioMixerGroup.name == "BGM")
				{
					Console.WriteLine("Music playing: " + source.clip.name);
				}
			}
		}
	}
}
