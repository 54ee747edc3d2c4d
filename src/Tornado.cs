/*
 * Runs a multi-hit attack on a stopwatch. Each physics step polls the stopwatch: Ready opens the
 * attack box, Running closes it and keeps a looping sound alive, and Done stops the audio and
 * plays the dissipate animation. Start has to run first so the stopwatch ID exists. After Done,
 * hitCompleted stops all further polling.
 */
using UnityEngine;

public class Tornado : MonoBehaviour {
	#region Properties
	private static GameObject prefab = null;
	public static GameObject Prefab {
		get {
			return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/Tornado.prefab"));
		}
	}
	#endregion

	public int maxHitCount = 5;
	public bool specialLastHit = true;

	[HideInInspector] public Animator anim;
	[HideInInspector] public Attack attackBox;

	private float hitDelay = 0.125f;
	private bool isUltimate;
	private bool hitCompleted;
	private int hitCDStopwatchID;
	private AudioSource tornadoAudio;

	private void Awake() {
		this.anim = GetComponent<Animator>();
		this.attackBox = this.transform.Find("AttackBox").GetComponent<Attack>();
	}

	private void Start() {
		this.isUltimate = this.attackBox.atkInfo.isUltimate;
		// Ultimate tornadoes use attack level 3 and others use 1. The last hit raises these to 4
		// and 2.
		this.attackBox.ChangeAttackInfoLevel(this.isUltimate ? 3 : 1);

		SoundManager.PlayAudioWithDistance("TornadoStart", this.transform.position);
		// No start delay, then one interval every hitDelay (0.125) with maxHitCount as the count.
		this.hitCDStopwatchID = ChaosStopwatch.Begin(0f, true, this.hitDelay, this.maxHitCount);
		CameraController.ShakeCamera(0.5f);
	}

	private void FixedUpdate() {
		if (this.hitCompleted) {
			return;
		}

		switch (ChaosStopwatch.CheckInterval(this.hitCDStopwatchID)) {
			case StopwatchState.Running:
				// The collider opens on a Ready step and is closed again by the next Running or
				// Done step.
				this.attackBox.collider.enabled = false;
				this.PlayAudio(true);
				break;
			case StopwatchState.Ready:
				this.attackBox.collider.enabled = true;
				// When IntervalIsActive is false on a Ready tick, this is the final hit, which
				// gets a camera shake and the stronger attack level.
				if (this.specialLastHit && !ChaosStopwatch.IntervalIsActive(this.hitCDStopwatchID)) {
					CameraController.ShakeCamera(0.25f);
					this.attackBox.ChangeAttackInfoLevel(this.isUltimate ? 4 : 2);
				}
				break;
			case StopwatchState.Done:
				this.attackBox.collider.enabled = false;
				this.PlayAudio(false);
				this.anim.Play("Dissipate");
				this.hitCompleted = true;

				PoolManager.GetPoolItem<DustEmitter>().EmitCircle(150, 1.5f, emitPosition: this.transform.position);
				SoundManager.PlayAudioWithDistance("TornadoEnd", this.transform.position);
				break;
		}
	}

	/// <summary>
	/// Holds at most one loop source. True starts a new TornadoLoop only when none is held or the
	/// held one has stopped. False stops it and drops the reference, so a later true starts a fresh
	/// one.
	/// </summary>
	private void PlayAudio(bool status) {
		if (status) {
			if (this.tornadoAudio == null || !this.tornadoAudio.isPlaying) {
				this.tornadoAudio = SoundManager.PlayAudioWithDistance("TornadoLoop", this.transform.position);
			}
		} else {
			if (this.tornadoAudio != null) {
				this.tornadoAudio.Stop();
				this.tornadoAudio = null;
			}
		}
	}
}
