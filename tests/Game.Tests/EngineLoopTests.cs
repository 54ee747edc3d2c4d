using System.Collections;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The frame loop the game's scripts run on: messages in the engine's order, coroutines, destroy.</summary>
	public class EngineLoopTests
	{
		private class Probe : MonoBehaviour
		{
			public string log = "";
			public int updates;
			private void Awake() { log += "A"; }
			private void OnEnable() { log += "E"; }
			private void Start() { log += "S"; StartCoroutine(Routine()); }
			private void Update() { updates++; }
			private void OnDisable() { log += "D"; }
			private void OnDestroy() { log += "X"; }
			private IEnumerator Routine()
			{
				yield return new WaitForSeconds(0.5f);
				log += "W";
			}
		}

		[Fact]
		public void MessagesCoroutinesAndDestroyRunInTheEnginesOrder()
		{
			Host.Begin();
			var probe = new GameObject("probe").AddComponent<Probe>();
			Assert.Equal("AE", probe.log);
			EngineLoop.Step(1);
			Assert.Equal("AES", probe.log);
			EngineLoop.RunFor(0.6f);
			Assert.Equal("AESW", probe.log);
			probe.gameObject.SetActive(false);
			int updates = probe.updates;
			EngineLoop.Step(3);
			Assert.Equal(updates, probe.updates);
			Object.Destroy(probe.gameObject);
			Assert.True(probe != null);
			EngineLoop.Step(1);
			Assert.True(probe == null);
			Assert.Equal("AESWDX", probe.log);
		}
	}
}
