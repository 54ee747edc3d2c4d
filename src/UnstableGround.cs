/*
 * A ground area that hits on a fixed stopwatch and closes its collider between ticks. On each
 * Ready tick it emits dust, a crater, a slam sound and a ring of floor rifts. The rift points are
 * computed once in Start, so Start must run before the first Ready tick. Done closes the collider
 * and destroys the object a quarter second later.
 */
using UnityEngine;
using System;

public class UnstableGround : MonoBehaviour {
	#region Properties
	private static GameObject prefab = null;
	public static GameObject Prefab {
		get {
			return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/UnstableGround.prefab"));
		}
	}
	#endregion

	public Attack attack;
	public CircleCollider2D attackCol;
	public ParticleSystem dustPartSys;

	public bool hitImmediate = true;
	public int hitCount = 5;
	private float hitInterval = 0.25f;

	private int hitStopwatchID;
	private bool hitCompleted;

	private void Start() {
		// With hitImmediate false, the count gets one extra interval: hitCount 5 becomes 6. The
		// first Ready tick then only shows effects and flips hitImmediate, so later ticks open the
		// collider.
		this.hitStopwatchID = ChaosStopwatch.Begin(0f, true, this.hitInterval, this.hitImmediate ? this.hitCount : this.hitCount + 1);

		for (int i = 0; i < 6; i++) {
			// Six points on a 3.5-unit circle at steps 1, 3, ..., 11 of a 12-step division, so
			// every other step. They stay fixed at the start position even if the object moves.
			this.riftArray[i] = (Vector2)this.transform.position + Globals.GetCirclePositionVector(12, i * 2 + 1) * 3.5f;
		}
	}

	private void FixedUpdate() {
		if (this.hitCompleted) {
			return;
		}

		switch (ChaosStopwatch.CheckInterval(this.hitStopwatchID)) {
			case StopwatchState.Running:
				this.attackCol.enabled = false;
				break;
			case StopwatchState.Ready:
				this.CreateEffects(this.transform.position);
				if (this.hitImmediate) {
					this.attackCol.enabled = true;
				} else {
					this.hitImmediate = true;
				}
				break;
			case StopwatchState.Done:
				this.hitCompleted = true;
				this.attackCol.enabled = false;
				if (this.gameObject != null) {
					Destroy(this.gameObject, 0.25f);
				}
				break;
		}

	}

	/// <summary>
	/// Works through each neighbouring pair of rift points, wrapping from the sixth back to the
	/// first. If both CheckCircle results are true, the full segment is drawn. If one is true, a
	/// rift runs from that point toward the other, cut by a linecast. If neither is true, nothing
	/// is drawn.
	/// </summary>
	private void CreateEffects(Vector2 givenPosition) {
		this.dustPartSys.Emit(UnityEngine.Random.Range(10, 15));
		PoolManager.GetPoolItem<ParticleEffect>("FloorCrater").Emit(1, givenPosition);
		SoundManager.PlayAudioWithDistance("GroundSlam", givenPosition, overridePitch: SoundManager.StandardPitchRange);

		this.stEmitter = PoolManager.GetPoolItem<SectionedTrailEmitter>("FloorRift");
		for (int i = 0; i < 6; i++) {
			this.priVec = this.riftArray[i];
			this.secVec = this.riftArray[(i + 1) % 6];

			this.priCheck = Globals.CheckCircle(this.priVec, 0.25f, ChaosCollisions.layerAll);
			this.secCheck = Globals.CheckCircle(this.secVec, 0.25f, ChaosCollisions.layerAll);

			if (this.priCheck) {
				if (this.secCheck) {
					this.stEmitter.Emit(this.riftArray[i], this.riftArray[(i + 1) % 6]);
				} else {
					this.stEmitter.Emit(this.priVec, Globals.GetLinecastVector(this.priVec, this.secVec, ChaosCollisions.layerAll));
				}
			} else if (this.secCheck) {
				this.stEmitter.Emit(this.secVec, Globals.GetLinecastVector(this.secVec, this.priVec, ChaosCollisions.layerAll));
			}
		}
	}

	/// <summary>
	/// Scratch state that CreateEffects overwrites on each call.
	/// </summary>
	private SectionedTrailEmitter stEmitter;
	private bool priCheck;
	private bool secCheck;
	private Vector2 priVec;
	private Vector2 secVec;

	private Vector2[] riftArray = new Vector2[6];
}
