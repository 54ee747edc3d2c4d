/*
 * A wave made of pooled lightning strikes. Start sets up the burst and audio of each pooled
 * strike. Each ActivateWave turns on wall stopping and may mirror the strike it just activated.
 */
using System;
using UnityEngine;

public class ThunderWave : Wave {
	#region Properties
	private static GameObject prefab = null;
	public static GameObject Prefab {
		get {
			// Loaded from the bundle on first access and kept in the static field. A null result
			// is not kept, so later accesses try again.
			return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/ThunderWave.prefab"));
		}
	}
	#endregion

	private LightningStrike[] waveStrikes;

	public override void Awake() {
		base.Awake();
		// Wall stopping is cleared here and only turned on in ActivateWave.
		this.stopLayerMask = 0;
	}

	public override void Start() {
		base.Start();

		this.waveStrikes = new LightningStrike[this.wavePoolSize];
		for (int i = 0; i < this.wavePoolSize; i++) {
			this.waveStrikes[i] = this.wavePoolTrans[i].GetComponent<LightningStrike>();
			this.waveStrikes[i].spawnLightningBurst = true;
			this.waveStrikes[i].lightningBurstScale = 1.375f;
			// With playSoundOnce set, only slots where i % 4 == 1 play audio. Of twelve slots,
			// that is 1, 5 and 9.
			this.waveStrikes[i].playAudio = !this.playSoundOnce || i % 4 == 1;
		}
	}

	public override void ActivateWave() {
		base.ActivateWave();

		this.stopLayerMask = ChaosCollisions.layerAllWall;

		// About half of activations flip the new strike horizontally by giving it a -1 x scale.
		if (UnityEngine.Random.value > 0.5f) {
			this.wavePoolTrans[this.waveCount].localScale = new Vector3(-1f, 1f, 1f);
		}
	}
}
