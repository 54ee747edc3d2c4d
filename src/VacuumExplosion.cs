/*
 * A delayed explosion run as a sequence of phases in Update, sharing one reused stopwatch ID. When
 * the delay finishes, the attack circle opens and fire starts. The next completion closes the
 * circle and starts the fuse timer. The one after opens it for attackDuration, with explosions and
 * a raised attack level. The last closes it and destroys the object. A phase only advances on a
 * frame where ChaosStopwatch.Check returns true.
 */
using UnityEngine;

public class VacuumExplosion : MonoBehaviour {
	#region Properties
	private static GameObject prefab = null;
	public static GameObject Prefab {
		get {
			return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/VacuumExplosion.prefab"));
		}
	}
	#endregion

	private ParticleSystem fireEmitter;

	[HideInInspector] public Attack attack;

	[HideInInspector] public float delayDuration = 1f;
	[HideInInspector] public float fuseDuration = 1f;
	[HideInInspector] public float attackDuration = 0.125f;
	[HideInInspector] public int explosionAttackLevel = 2;

	private bool delayComplete;
	private bool fuseActive;
	private bool attackActive;

	private int tempStopwatchID;
	private CastingCircle castingCircle;
	private CircleCollider2D attackCircleCol;

	private void Awake() {
		this.fireEmitter = this.transform.Find("FireEmitter").GetComponent<ParticleSystem>();
		this.attack = this.transform.Find("Attack").GetComponent<Attack>();
	}

	private void Start() {
		// When delayDuration is not positive, no stopwatch or casting circle is created, and
		// tempStopwatchID keeps its default of 0.
		if (this.delayDuration > 0f) {
			this.tempStopwatchID = ChaosStopwatch.Begin(this.delayDuration);
			// The circle is drawn over the delay, 2.5 units wide and 0 high.
			this.castingCircle = CastingCirclePool.Spawn("Draw", this.transform.position, true, this.gameObject, true, unitSizeY: 0f, unitSizeX: 2.5f, color: CastingCircle.enemyColor, drawTime: this.delayDuration);
		}
		this.attackCircleCol = this.attack.collider as CircleCollider2D;
	}

	private void Update() {
		if (!ChaosStopwatch.Check(this.tempStopwatchID)) {
			return;
		}

		// delayComplete, fuseActive and attackActive are set in that order, so the branch taken
		// shows the current phase.
		if (!this.delayComplete) {
			this.delayComplete = true;
			this.attackCircleCol.enabled = true;
			this.fireEmitter.Play();

			SoundManager.PlayAudioWithDistance("VacuumExplosionForm", this.transform.position);
			CameraController.ShakeCamera(0.75f);
		} else if (!this.fuseActive) {
			this.fuseActive = true;
			this.attackCircleCol.enabled = false;
			this.tempStopwatchID = ChaosStopwatch.Begin(this.fuseDuration);
		} else if (!this.attackActive) {
			this.attackActive = true;
			this.attackCircleCol.enabled = true;
			this.tempStopwatchID = ChaosStopwatch.Begin(this.attackDuration);

			if (this.castingCircle != null) {
				this.castingCircle.Reset();
			}
			this.fireEmitter.Stop();
			this.attack.ChangeAttackInfoLevel(this.explosionAttackLevel);

			// Two explosions at the same spot, with different sizes and counts.
			FireExplosion.SpawnExplosion(this.transform.position, 1f, 1f, 50, 50);
			FireExplosion.SpawnExplosion(this.transform.position, 2.5f, 1.5f, 50, 75);
			SoundManager.PlayAudioWithDistance("MeteorExplosion", this.transform.position, overridePitch: SoundManager.StandardPitchRange);
		} else {
			this.attackCircleCol.enabled = false;
			Destroy(this.gameObject);
		}
	}

	private void OnDestroy() {
		// Resets the circle on any destruction, including destruction before the attack phase has
		// reset it.
		if (this.castingCircle != null) {
			this.castingCircle.Reset();
		}
	}
}
