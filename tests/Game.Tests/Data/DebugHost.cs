using System.Reflection;
using UnityEngine;

namespace Game.Tests
{
	/// <summary>
	/// The host's part for the debug menu: what GameController's boot leaves in the scene for it (the
	/// sound manager, the main camera's CameraController, the DebugMenu instantiated from the start's
	/// prefab) and a GameController whose Update the frame loop runs.
	/// </summary>
	public static class DebugHost
	{
		public static GameController Begin()
		{
			PlayerHost.Begin("Hub");
			DataHost.PointSaves();
			Object.Instantiate(ChaosBundle.Get("Assets/Prefabs/SoundManager.prefab")).name = "SoundManager";

			// The scene's main camera, as CameraController.Awake reads it (the start's).
			GameController.cameraController = Start.FirstScene.AddCameraController(GameObject.FindWithTag("MainCamera"));

			// GameController.LoadSecondaryDependencies: InstantiateIfNotPresent(ref debugMenu, "DebugMenu", ...).
			Start.FirstScene.DebugMenuPrefab();
			GameObject menu = Object.Instantiate(ChaosBundle.Get("Assets/Prefabs/UI/DebugMenu.prefab"));
			menu.name = "DebugMenu";
			GameController.debugMenu = menu.GetComponent<DebugMenu>();

			return Controller();
		}

		/// <summary>
		/// The GameController as its Start leaves it. Its Awake is the program's whole boot (J01), which
		/// the host does not run here, so the object stays inactive and a driver calls its Update each
		/// frame, as the frame loop does for an active one.
		/// </summary>
		private static GameController Controller()
		{
			var go = new GameObject("GameController");
			go.SetActive(false);
			GameController controller = go.AddComponent<GameController>();
			GameController.queuedLevelName = string.Empty;
			GameController.curSkipLevelLoadFrame = 0;
			new GameObject("GameControllerFrames").AddComponent<ControllerFrames>().controller = controller;
			return controller;
		}

		private class ControllerFrames : MonoBehaviour
		{
			private static readonly MethodInfo update = typeof(GameController).GetMethod("Update", BindingFlags.Instance | BindingFlags.NonPublic);
			public GameController controller;

			private void Update()
			{
				update.Invoke(controller, null);
			}
		}
	}
}
