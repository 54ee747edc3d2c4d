/*
 * A tornado that waits for SetHitTarget, then attaches to that target's hurtbox. On each stopwatch
 * tick it knocks back every other entity its attack struck since the previous tick. OnTargetHit
 * collects struck entities into hitTargetList. FixedUpdate empties that list on Ready ticks and
 * calls StopTornado on Done. A wind sound repeats on its own short stopwatch, and Update destroys
 * the object once lifeStopwatch stops running.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class TornadoKickBase : MonoBehaviour {
	#region Properties
	private static GameObject prefab = null;
	public static GameObject Prefab {
		get {
			return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/TornadoKickBase.prefab"));
		}
	}
	#endregion

	public ParticleSystem impactEmitter;
	public ParticleSystem windEmitterFront;
	public ParticleSystem windEmitterBack;

	[HideInInspector] public Rigidbody2D rigidbody2D;
	[HideInInspector] public Attack attack;
	[HideInInspector] public Transform followTrans;

	public int hitCount = 10;
	private float hitDelay = 0.125f;

	private int hitStopwatchID;
	private bool hitComplete;
	private bool targetHit;
	private Entity followEntity;
	private Entity currentEntity;
	private List<Entity> hitTargetList = new List<Entity>();
	/// <summary>
	/// A single AttackInfo is reused for every knockback. Only its knockbackVector is rewritten
	/// before each call.
	/// </summary>
	private AttackInfo kbAtkInfo = new AttackInfo();

	private ChaosQuickStopwatch lifeStopwatch = new ChaosQuickStopwatch(5f);
	private ChaosQuickStopwatch audioStopwatch = new ChaosQuickStopwatch(0.625f);

	private void Awake() {
		this.rigidbody2D = this.GetComponent<Rigidbody2D>();
		this.attack = this.transform.Find("Attack").GetComponent<Attack>();
		this.attack.entityCollisionEventHandlers += this.OnTargetHit;
		// The life timer runs from creation, whether or not a target is ever hit.
		this.lifeStopwatch.IsRunning = true;
	}

	private void Start() {
		SoundManager.PlayAudioWithDistance("TornadoStart", this.transform.position);
	}

	private void Update() {
		if (!this.lifeStopwatch.IsRunning && this.gameObject != null) {
			Destroy(this.gameObject);
		}
	}

	private void FixedUpdate() {
		if (this.hitComplete) {
			return;
		}

		if (this.followTrans != null) {
			this.transform.position = this.followTrans.position;
		}

		// Until a target is set, the collider is left as it is and struck entities keep piling up
		// in hitTargetList.
		if (this.targetHit) {
			switch (ChaosStopwatch.CheckInterval(this.hitStopwatchID)) {
				case StopwatchState.Running:
					this.attack.collider.enabled = false;
					break;
				case StopwatchState.Ready:
					this.attack.collider.enabled = true;

					// Each entry collected since the last Ready tick, duplicates included, gets
					// one knockback. The followed entity is skipped.
					for (int i = this.hitTargetList.Count - 1; i >= 0; i--) {
						this.currentEntity = this.hitTargetList[i];

						if (this.currentEntity == null || this.currentEntity == this.followEntity) {
							continue;
						}

						// The vector points from the entity to the tornado. A tornado at (0, 0)
						// and an entity at (2, 1) give (-2, -1).
						this.kbAtkInfo.knockbackVector = (Vector2)this.transform.position - (Vector2)this.currentEntity.transform.position;
						this.currentEntity.ApplyKnockback(this.kbAtkInfo);
					}
					this.hitTargetList.Clear();
					break;
				case StopwatchState.Done:
					this.hitComplete = true;
					this.StopTornado();
					break;
			}
		}

		// Plays WindCircle at a pitch of 0.75 to 0.9 each time audioStopwatch lapses, even before
		// a target is set. It stops once hitComplete makes the method return early.
		if (!this.audioStopwatch.IsRunning) {
			this.audioStopwatch.IsRunning = true;
			SoundManager.PlayAudioWithDistance("WindCircle", this.transform.position, overridePitch: UnityEngine.Random.Range(0.75f, 0.9f));
		}
	}

	private void OnTargetHit(Entity givenEnt) {
		// Duplicates are not filtered here.
		this.hitTargetList.Add(givenEnt);
	}

	public void SetHitTarget(Entity givenEnt) {
		// Only the first call takes effect. StopTornado also sets targetHit, so later calls are
		// ignored.
		if (this.targetHit) {
			return;
		}

		this.targetHit = true;
		this.followEntity = givenEnt;
		this.followTrans = givenEnt.hurtBoxTransform;
		// Snaps into place now instead of waiting for the follow in the next FixedUpdate.
		this.transform.position = this.followTrans.position;

		this.impactEmitter.Emit(50);

		// The first tick comes after hitDelay, then one every hitDelay with hitCount as the count.
		this.hitStopwatchID = ChaosStopwatch.Begin(this.hitDelay, true, this.hitDelay, this.hitCount);
	}

	public void StopTornado() {
		this.targetHit = true;
		ChaosStopwatch.Stop(this.hitStopwatchID);

		this.windEmitterFront.Stop();
		this.windEmitterBack.Stop();

		SoundManager.PlayAudioWithDistance("TornadoEnd", this.transform.position);
		// The one-second delay lets particles from the stopped emitters play out.
		Destroy(this.gameObject, 1f);
	}
}
