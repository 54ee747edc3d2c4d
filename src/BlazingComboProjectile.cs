/*
 * Fires a projectile that can drag the entities it touches along its own path and, on reset,
 * leaves a flame burst behind. When grabTargets is set, hits from attackBox are screened by
 * OnTargetHit and added to hitList. FixedUpdate then sets the velocity of each listed entity to
 * targetVector times moveSpeed each physics step, until that entity moves out of range.
 * SetBurstInfo must be called before the projectile resets, because ResetProjectile passes the
 * stored category, ID and level to FlameBurst.CreateBurst.
 */
using System.Collections.Generic;
using UnityEngine;

public class BlazingComboProjectile : Projectile {
	//Generic variables
	private static GameObject prefab;

	public static GameObject Prefab => prefab ??= ChaosBundle.Get("Assets/Prefabs/Projectiles/BlazingComboProjectile.prefab");

	//String variables
	private string burstCategory = string.Empty;
	private string burstID = string.Empty;

	public ParticleSystem firePartSys;

	//Vector2 variables
	public Vector2 targetVector;
	private Vector2 dragVector;

	//Int variables
	private int burstLevel;

	//Float variables
	private float dragMaxDist = 3f;

	//Bool variables
	public bool grabTargets;

	//List variables
	private List<Entity> hitList = new List<Entity>();
	/// <summary>
	/// Scratch reference reused by FixedUpdate so the loop does not declare a new local for each
	/// entry.
	/// </summary>
	private Entity tempEnt;

	public bool isFinal;

	public override void Start() {
		base.Start();
		if(isFinal) {
			anim.Play("IdleFinal");
		}
		if(grabTargets) {
			// The handler is removed before it is added so that running Start more than once still
			// leaves exactly one subscription.
			attackBox.entityCollisionEventHandlers -= OnTargetHit;
			attackBox.entityCollisionEventHandlers += OnTargetHit;
		}
		SoundManager.PlayAudioWithDistance("FireballCast", transform.position, maxDistFromListener: 24f, overridePitch: Random.Range(0.9f, 1f));
	}

	public override void FixedUpdate() {
		base.FixedUpdate();
		if(!grabTargets) {
			return;
		}
		dragVector = targetVector * moveSpeed;
		// The loop runs backwards so that RemoveAt(i) does not shift entries that have not been
		// visited yet.
		for(int i = hitList.Count - 1; i >= 0; i--) {
			tempEnt = hitList[i];
			// Entities that are destroyed, lack a body or hurt box, or are more than dragMaxDist
			// (3 units) from the projectile are released from the drag.
			if(tempEnt == null || tempEnt.rigidbody2D == null || tempEnt.hurtBoxTransform == null || Vector2.Distance(tempEnt.hurtBoxTransform.position, transform.position) > dragMaxDist) {
				hitList.RemoveAt(i);
				continue;
			}
			tempEnt.rigidbody2D.velocity = dragVector;
		}
	}

	public override void ResetProjectile() {
		// The final hit of the combo passes 2 instead of 1.25 as the last argument.
		FlameBurst flameBurst = FlameBurst.CreateBurst(transform.position, burstCategory, burstID, burstLevel, isFinal ? 2f : 1.25f);
		flameBurst.attack.knockbackOverwriteVector = moveVector;
		if(firePartSys != null) {
			// The particle system is moved to the parent so its trail can fade for one second
			// instead of vanishing with the projectile.
			firePartSys.transform.SetParent(transform.parent);
			firePartSys.Stop();
			Destroy(firePartSys.gameObject, 1f);
		}
		SoundManager.PlayAudioWithDistance("BlazingBlitzEnd", transform.position, maxDistFromListener: 24f, overridePitch: SoundManager.StandardPitchRange);
		base.ResetProjectile();
	}

	public void SetBurstInfo(string givenCategory, string givenID, int givenLevel) {
		burstCategory = givenCategory;
		burstID = givenID;
		burstLevel = givenLevel;
	}

	private void OnTargetHit(Entity givenEntity) {
		// Only dynamic, non-Destructible bodies not already in hitList are accepted, so each
		// entity is added once and kinematic or static bodies are never pushed.
		if(givenEntity == null || (givenEntity is Destructible) || hitList.Contains(givenEntity) || givenEntity.rigidbody2D == null || givenEntity.rigidbody2D.bodyType != RigidbodyType2D.Dynamic) {
			return;
		}
		if(givenEntity.health == null || givenEntity.health.ignoreGrab) {
			return;
		}
		hitList.Add(givenEntity);
	}
}
