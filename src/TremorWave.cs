/*
 * A wave of small circular attacks that travels along moveVector. Start shrinks each pooled circle
 * to attackRadius and draws one floor rift along the whole path. Each ActivateWave adds a dust
 * burst at the slot it just activated.
 */
using UnityEngine;

public class TremorWave : Wave {
	#region Properties
	private static GameObject wavePrefab = null;
	public static GameObject Prefab {
		get {
			return wavePrefab ?? (wavePrefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/TremorWave.prefab"));
		}
	}
	#endregion

	public bool isRepeatWave = false;

	private float attackRadius = 0.5f;
	private Vector2 startPosition;
	private Vector2 endPosition;

	public override bool LoadPrefab() {
		// Wave slots use the shared circle attack prefab. Returns false when that prefab is not
		// loaded.
		return (this.prefab = Attack.CirclePrefab) != null;
	}

	public override void Start() {
		base.Start();
		
		for (int i = 0; i < this.wavePoolSize; i++) {
			if (this.wavePoolAttacks[i] != null) {
				(this.wavePoolAttacks[i].collider as CircleCollider2D).radius = this.attackRadius;
			}
		}

		this.startPosition = this.transform.position;
		// The end of the whole path. With maxWaveCount 8, moveVector (1, 0) and spacing 0.5, the
		// end is 4 units to the right.
		this.endPosition = this.startPosition + (this.maxWaveCount * this.moveVector) * this.spacing;

		// GetLinecastVector cuts the rift short against wall layers.
		PoolManager.GetPoolItem<SectionedTrailEmitter>("FloorRift").Emit(this.startPosition, Globals.GetLinecastVector(this.startPosition, this.endPosition, ChaosCollisions.layerAllWall), -1, false, -1f, true, 2f);
	}

	public override void ActivateWave() {
		base.ActivateWave();

		DustEmitter ptEmitter = PoolManager.GetPoolItem<DustEmitter>();
		Vector3 euler = Globals.GetRotationVector(this.moveVector);
		// The burst angle is the z rotation of moveVector.
		ptEmitter.EmitDirBurst(10, euler.z, 0.75f, emitPosition: this.wavePoolTrans[this.waveCount].position);
	}
}
