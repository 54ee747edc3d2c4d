/*
 * A tornado that, once released onto a target, follows that target's hurtbox and drags other
 * caught entities along by its own per-frame movement. Awake hooks HitEntity into the attack box's
 * collision events to fill entitySet. Update polls the hit stopwatch, clearing the set and closing
 * the collider on each tick, and FixedUpdate reopens the collider. LateUpdate does the following
 * and the dragging. HitTarget switches the tornado to released and restarts the stopwatch with a
 * count of 5.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class TornadoKick : MonoBehaviour {
	#region Properties
	private static GameObject prefab = null;
	public static GameObject Prefab {
		get {
			return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/TornadoKick.prefab"));
		}
	}

	private static GameObject _windPillarPrefab = null;
	public static GameObject WindPillarPrefab {
		get {
			return _windPillarPrefab ?? (_windPillarPrefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/WindPillar.prefab"));
		}
	}
	#endregion


	[HideInInspector] public Rigidbody2D rigidbody2D;
	[HideInInspector] public Animator anim;
	[HideInInspector] public Attack attackBox;
	[HideInInspector] public Transform followTrans;
	/// <summary>
	/// The entities being dragged. The set is cleared on every Ready tick and refilled by HitEntity
	/// while the collider is open.
	/// </summary>
	[HideInInspector] public HashSet<Entity> entitySet = new HashSet<Entity>();

	[HideInInspector] public int maxHitCount = 20;
	[HideInInspector] public bool released;
	[HideInInspector] public bool clearIgnoreOnLastHit = true;
	[HideInInspector] public float hitDelay = 0.125f;

	private int hitStopwatchID;
	private bool hitComplete;
	private Vector3 lastPosition;
	private Vector3 offsetVector;
	private AudioSource tornadoAudioLoop;

	void Awake() {
		this.rigidbody2D = this.GetComponent<Rigidbody2D>();
		this.anim = this.GetComponent<Animator>();
		this.attackBox = this.transform.Find("AttackBox").GetComponent<Attack>();

		this.attackBox.entityCollisionEventHandlers += this.HitEntity;
	}

	void Start() {
		SoundManager.PlayAudioWithDistance("TornadoStart", this.transform.position);
		this.tornadoAudioLoop = SoundManager.PlayAudioWithDistance("TornadoLoop", originTrans: this.transform);
		// The first tick comes after hitDelay, then one every hitDelay with maxHitCount - 1 as the
		// count.
		this.hitStopwatchID = ChaosStopwatch.Begin(this.hitDelay, true, this.hitDelay, this.maxHitCount - 1);
		this.lastPosition = this.transform.position;
	}

	void Update() {
		if (this.hitComplete) {
			return;
		}

		switch (ChaosStopwatch.CheckInterval(this.hitStopwatchID)) {
			case StopwatchState.Running:
				// Restarts the loop if it ended while the tornado is still hitting.
				if (this.tornadoAudioLoop != null && !this.tornadoAudioLoop.isPlaying) {
					this.tornadoAudioLoop.Play();
				}
				break;
			case StopwatchState.Ready:
				// Each tick drops the dragged set and closes the collider, and FixedUpdate reopens
				// it. Entities must collide again to keep being dragged.
				this.entitySet.Clear();
				this.attackBox.collider.enabled = false;

				// Final hit: the tornado stops moving, shakes the camera and raises the attack
				// level to 2. It may clear the ignore list so earlier targets can be hit again,
				// and it stops following so it stays where it is.
				if (!ChaosStopwatch.IntervalIsActive(this.hitStopwatchID)) {
					this.rigidbody2D.velocity = Vector2.zero;
					CameraController.ShakeCamera(0.5f);
					this.attackBox.ChangeAttackInfoLevel(2);
					if (this.clearIgnoreOnLastHit) {
						this.attackBox.ignoreTargetsList.Clear();
					}
					this.followTrans = null;
				}
				break;
			case StopwatchState.Done:
				this.hitComplete = true;
				this.anim.Play("Dissipate", -1, 0f);
				if (this.tornadoAudioLoop != null) {
					this.tornadoAudioLoop.Stop();
				}
				SoundManager.PlayAudioWithDistance("TornadoEnd", this.transform.position);
				break;
		}
	}

	void FixedUpdate() {
		if (!this.hitComplete) {
			// Reopens the collider on every physics step after Update closed it on a Ready tick.
			this.attackBox.collider.enabled = true;
		}
	}

	void LateUpdate() {
		if (this.followTrans != null) {
			// Following happens before the offset is measured, so movement from following the
			// target counts toward the drag.
			this.transform.position = this.followTrans.position;
		}

		if (this.released && !this.hitComplete && this.lastPosition != this.transform.position) {
			// Example: a tornado moving from (1, 0) to (1.25, 0.5) gives an offset of (0.25, 0.5),
			// which is added to each dragged entity's position.
			this.offsetVector = this.transform.position - this.lastPosition;
			foreach (Entity entity in this.entitySet) {
				if (entity == null || entity.rigidbody2D == null) continue;

				entity.rigidbody2D.MovePosition(entity.transform.position + this.offsetVector);
			}
		}
		// Updated every frame, even when not dragging, so each offset covers one frame only and
		// never movement from before release.
		this.lastPosition = this.transform.position;
	}

	void HitEntity(Entity givenEnt) {
		// Only a released tornado collects entities. It takes only those with a non-kinematic body
		// and a health component that ignores neither hurt state nor knockback. The HashSet check
		// skips duplicates.
		if (!this.released || givenEnt == null || this.entitySet.Contains(givenEnt) || givenEnt.rigidbody2D == null || givenEnt.rigidbody2D.isKinematic || givenEnt.health == null || givenEnt.health.IgnoreHurtState || givenEnt.health.IgnoreKnockback) {
			return;
		}

		this.entitySet.Add(givenEnt);
	}

	public void HitTarget(Entity givenEnt) {
		// The struck target is followed rather than dragged, and its hurtbox instance ID goes on
		// the attack box's ignore list. If clearIgnoreOnLastHit is set, the final hit clears that
		// list.
		this.released = true;
		this.entitySet.Remove(givenEnt);
		this.followTrans = givenEnt.hurtBoxTransform;
		this.attackBox.ignoreTargetsList.Add(givenEnt.hurtBoxTransform.gameObject.GetInstanceID());
		this.RefreshHitCount(5);
	}

	public void RefreshHitCount(int givenCount) {
		// Stores the ID of a new stopwatch with no start delay, so counting starts again from
		// givenCount.
		this.hitStopwatchID = ChaosStopwatch.Begin(0f, true, this.hitDelay, givenCount);
	}

	public void StopTornado() {
		ChaosStopwatch.Stop(this.hitStopwatchID);
	}

	void OnDestroy() {
		this.entitySet.Clear();
	}
}
