using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The level's furniture: checkpoints, pits, trap rooms, portals and breakable props.</summary>
	public class HazardTests
	{
		[Fact]
		public void J32_CheckpointTrapRoomPotPitAndPortal()
		{
			WorldHost.Begin("Earth");
			global::Player player = PlayerHost.Spawn();
			player.transform.position = Vector3.zero;

			// A checkpoint the player walks over.
			Area("Checkpoint", new Vector3(2f, 0f, 0f), new Vector2(1f, 4f)).AddComponent<Checkpoint>();
			// A fire trap room: its trigger, and its fire, which blocks only while burning.
			var room = new GameObject("HazardRoom");
			room.AddComponent<HazardRoom>();
			GameObject trap = Area("HazardTrigger", new Vector3(5f, 0f, 0f), new Vector2(1f, 4f));
			trap.transform.SetParent(room.transform);
			trap.AddComponent<HazardTrigger>();
			var fire = new GameObject("HazardFire");
			fire.transform.SetParent(room.transform);
			fire.transform.position = new Vector3(5f, 4f, 0f);
			foreach (string emitter in new[] { "DeactivatedEmitter", "WindupEmitter", "ActivatedEmitter" })
			{
				PlayerHost.Node(fire, emitter, typeof(ParticleSystem));
			}
			Collider2D fireBlock = PlayerHost.Node(fire, "Collider", typeof(BoxCollider2D)).GetComponent<Collider2D>();
			fire.AddComponent<HazardFire>();
			EngineLoop.Step(2);

			// Walking right: over the checkpoint, then into the trap room, whose fire lights up.
			Input.SetKey(KeyCode.D, true);
			Assert.True(EngineLoop.RunUntil(() => player.transform.position.x > 6f, 300));
			Input.SetKey(KeyCode.D, false);
			Assert.Equal(new Vector2(2f, 0f), player.lastCheckpoint);
			Assert.Null(trap.GetComponent<HazardTrigger>());
			Assert.False(fireBlock.enabled);
			Assert.True(EngineLoop.RunUntil(() => fireBlock.enabled, 120));

			// A pot: the basic attack breaks it, and it is counted.
			Pot pot = Object.Instantiate(PotPrefab(), new Vector3(8f, 0f, 0f), Quaternion.identity).GetComponent<Pot>();
			EngineLoop.Step(1);
			player.transform.position = new Vector3(7f, 0f, 0f);
			WorldHost.Strike(player, pot);
			Assert.True(pot.destroyed);
			Assert.Equal(1, GameDataManager.gameData.GetIntStat(GameData.Stat.Destructible));
			EngineLoop.RunFor(3.1f);
			Assert.True(pot == null);

			// The floor gives way under the player: it falls, is hurt, and with no footing left
			// nearby comes back at the checkpoint.
			float health = player.health.healthStat.CurrentValue;
			GameObject pit = Area("Pit", player.transform.position, new Vector2(6f, 6f));
			pit.layer = LayerMask.NameToLayer("Pit");
			Assert.True(EngineLoop.RunUntil(() => player.fsm.currentStateName == "Fall", 60));
			Assert.True(EngineLoop.RunUntil(() => player.fsm.currentStateName == "Idle", 600));
			Object.Destroy(pit);
			Assert.Equal(new Vector2(2f, 0f), (Vector2)player.transform.position);
			Assert.Equal(25f, health - player.health.healthStat.CurrentValue);
			Assert.Equal(1, GameDataManager.gameData.GetIntStat(GameData.Stat.Fall));

			// A portal to another room takes the player there; its way back is made there.
			var portalObj = new GameObject("Portal");
			portalObj.transform.position = new Vector3(2f, -5f, 0f);
			WorldHost.PortalParts(portalObj);
			portalObj.AddComponent<global::Portal>().targetLocation = new Vector3(40f, 0f, 0f);
			EngineLoop.Step(1);
			Input.SetKey(KeyCode.S, true);
			Assert.True(EngineLoop.RunUntil(() => player.transform.position.x > 30f, 300));
			Input.SetKey(KeyCode.S, false);
			Assert.Equal(new Vector2(40f, -1f), (Vector2)player.transform.position);
			Assert.True(EngineLoop.RunUntil(() => player.fsm.currentStateName == "Idle", 120));
			global::Portal back = System.Array.Find(Object.FindObjectsOfType<global::Portal>(), p => p.gameObject != portalObj);
			Assert.Equal(new Vector3(40f, 0f, 0f), back.transform.position);
			Assert.Equal(portalObj.transform.position, back.targetLocation);
		}

		/// <summary>A trigger area of the level at the position.</summary>
		private static GameObject Area(string name, Vector3 position, Vector2 size)
		{
			var go = new GameObject(name);
			go.transform.position = position;
			var box = go.AddComponent<BoxCollider2D>();
			box.isTrigger = true;
			box.size = size;
			return go;
		}

		/// <summary>Pot.prefab: a breakable prop with its sprite, debris, hurt box and one hit point.</summary>
		private static GameObject PotPrefab()
		{
			GameObject pot = AssetBundle.CreatePrefab("Pot");
			pot.layer = LayerMask.NameToLayer("Destructible");
			PlayerHost.Node(pot, "Sprite", typeof(SpriteRenderer));
			PlayerHost.Node(pot, "DebrisEmitter", typeof(ParticleSystem));
			GameObject hurtBox = PlayerHost.Node(pot, Globals.enemyHBStr, typeof(CircleCollider2D));
			hurtBox.GetComponent<CircleCollider2D>().isTrigger = true;
			hurtBox.transform.localPosition = new Vector3(0f, 0.5f, 0f);
			pot.AddComponent<Animator>();
			Health health = pot.AddComponent<Health>();
			health.healthStat = new NumVarStat(1f);
			health.armorStat = new SyncedNumVarStat(0f);
			health.defenseStat = new SyncedNumVarStat(0f);
			health.evadeStat = new SyncedNumVarStat(0f);
			pot.AddComponent<Pot>();
			return pot;
		}
	}
}
