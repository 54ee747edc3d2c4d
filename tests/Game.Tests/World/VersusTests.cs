using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	/// <summary>Versus: from the title screen to the PvP arena, where spells hit the other player.</summary>
	public class VersusTests
	{
		[Fact]
		public void J35_TitleVersusLoadsThePvPArenaWherePlayersAreTargets()
		{
			WorldHost.Begin("TitleScreen");
			WorldHost.Controller();
			WorldHost.TitleUIs();
			WorldHost.EnemyPrefab("Knight", typeof(Knight), 100f);
			// The arena scene's objects: its controller, and an enemy factory under the spawner.
			SceneManager.sceneLoaded += (scene, mode) =>
			{
				if (scene.name != "PvP")
				{
					return;
				}
				new GameObject("PvpController").AddComponent<PvpController>();
				var spawner = new GameObject("PvpEnemySpawner");
				var factoryObj = new GameObject("EnemyFactory");
				factoryObj.transform.SetParent(spawner.transform);
				factoryObj.transform.position = new Vector3(0f, 8f, 0f);
				EnemyFactory factory = factoryObj.AddComponent<EnemyFactory>();
				factory.enemyPrefabKey = "Knight";
				spawner.AddComponent<PvpEnemySpawner>();
			};
			TitleScreen title = UnityEngine.Object.Instantiate(TitleScreenPrefab()).GetComponent<TitleScreen>();
			// A second controller is plugged in.
			WorldHost.AttachPad();
			EngineLoop.Step(2);

			// Any button opens the menu; down twice to Versus, and Confirm.
			Press(KeyCode.Space);
			Assert.Equal(TitleScreen.TitleScreenState.Menu, title.currentState);
			Press(KeyCode.S);
			Press(KeyCode.S);
			Assert.Equal(2, title.currentMenuIndex);
			Press(KeyCode.Space);
			Assert.True(GameController.coopOn);
			Assert.True(EngineLoop.RunUntil(() => Application.loadedLevelName == "PvP", 30));

			// The two join in the arena, with no relics; once both are in, spells hit players.
			global::Player p1 = PlayerHost.Spawn(0);
			Assert.False(GameController.pvpOn);
			global::Player p2 = WorldHost.SpawnSecondPlayer(false);
			EngineLoop.Step(2);
			Assert.True(GameController.pvpOn);
			Assert.Empty(p1.inventory.GetItemIDList());
			string skill = p1.assignedSkills[0].skillID;
			Assert.Contains("AllyHurtBox", StatManager.data["Skills"][p1.skillCategory][skill].GetValue<List<string>>("targetNames", 0));

			// The arena's enemies come with half their health.
			Assert.True(EngineLoop.RunUntil(() => GameController.enemies.Count > 0, 600));
			Assert.Equal(50f, GameController.enemies[0].GetComponent<Enemy>().health.healthStat.ModifiedValue);
		}

		/// <summary>
		/// TitleScreen.prefab in the title scene: the menu's texts, the start prompt, the logo and
		/// overlay, and its animator and mixer.
		/// </summary>
		private static GameObject TitleScreenPrefab()
		{
			GameObject root = AssetBundle.CreatePrefab("TitleScreen");
			PlayerHost.Node(root, "BGImage/StartPrompt/Text", typeof(Text));
			PlayerHost.Node(root, "BGImage/Overlay", typeof(Image));
			PlayerHost.Node(root, "BGImage/ExtraInfo/Version", typeof(Text));
			PlayerHost.Node(root, "Logo", typeof(Image));
			foreach (string option in new[] { "SinglePlayer", "TwoPlayers", "Versus", "Options", "Credits", "Exit" })
			{
				PlayerHost.Node(root, "TitleMenu/" + option, typeof(Text));
			}
			root.AddComponent<Animator>();
			TitleScreen title = root.AddComponent<TitleScreen>();
			title.masterMixer = new UnityEngine.Audio.AudioMixer();
			return root;
		}

		private static void Press(KeyCode key)
		{
			Input.SetKey(key, true);
			EngineLoop.Step(2);
			Input.SetKey(key, false);
			EngineLoop.Step(1);
		}
	}
}
