/*
 * Calls down lightning strikes on enemies within a radius taken from the sprite's size. Update
 * only acts while the parent entity is alive and not dead or paused, and only once a randomly
 * stretched delay has run out; it then collects the targets in range. Normally it strikes one
 * random target, and only if a chance roll passes. BoltDeluge switches it into a mode that strikes
 * every target, or a random point when none are in range, and draws a trail from the last strike
 * centre. After 1.55 seconds it puts back the saved chance and delay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Chaos.VectorExtensions;

public class LightningStorm : MonoBehaviour {

	public  int    skillLevel;
	private static GameObject _prefab;
	/// <summary>
	/// Loaded from the bundle on first access and cached in a static field shared by all instances.
	/// </summary>
	public static GameObject Prefab{get{if(_prefab==null){_prefab=ChaosBundle.Get("Assets/Prefabs/AreaEffects/LightningStorm.prefab");}return _prefab;}}
	
	private Animator anim;
	private float radius;
	[HideInInspector]
	public bool overdriveReady;

	public float strikeDelay;
	public float strikeChance;
	public float pvpStrikeChance = 0.08f;
	
	[HideInInspector]
	public bool strikeAllTargets;

	public string skillCategory = string.Empty;
	public string skillID = string.Empty;
	
	[HideInInspector]public Entity parentEntity;
	[HideInInspector]public Health parentHealth;
	
	private List<GameObject> validTargets;
	[HideInInspector] public  List<GameObject> doNotTargetList;
	
	public static GameObject _lightningPrefab;
	public static GameObject LightningPrefab {get{if(_lightningPrefab==null){_lightningPrefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/LightningStrike.prefab");}return _lightningPrefab;}}

	[HideInInspector]public int strikeDelayStopwatchID=-1;
	public GameObject currentStrike;

	[HideInInspector]
	public Vector3 ultPosition;
	private int targetIndex;
	
	void Awake () {
		// The reach is the sprite's half-width times the x scale, made positive because a flipped
		// object has a negative scale; for example, bounds.max.x 2 with scale -1.5 gives -3, then
		// 3.
		radius = GetComponent<SpriteRenderer>().sprite.bounds.max.x;
		radius *= transform.localScale.x;
		if (radius < 0) radius *= -1;
		anim = GetComponent<Animator>();
	}
	
	void Update() {
		// While overdriveReady is set, all striking stops; UseBoltDeluge clears it.
		if(overdriveReady) return;
		if(!parentEntity || (parentHealth && parentHealth.healthStat.CurrentValue <= 0) || parentEntity.fsm.currentStateName.Contains("Dead") || parentEntity.fsm.currentStateName.Contains("Paused")) return;
		
		// The next delay is jittered to between 80% and 120% of strikeDelay; for example, 1.0
		// gives a delay of 0.8 to 1.2 seconds.
		if(!ChaosStopwatch.Check(strikeDelayStopwatchID)) return;
		strikeDelayStopwatchID = ChaosStopwatch.Begin(strikeDelay*UnityEngine.Random.Range(0.8f,1.2f));
		
		validTargets = Entity.GetAllTargetsInRange(GameController.enemies, transform.position, radius, false, doNotTargetList, parentEntity.gameObject);
		
		if(strikeAllTargets) {
			// If the storm moved since the last tick, a trail links the old centre to the new one;
			// ultPosition is then updated so the next trail starts here.
			if(ultPosition != transform.position) {
				PoolManager.GetPoolItem<LightningTrail>().EmitTrail(transform.position, ultPosition);
			}
			ultPosition = transform.position;
			
			if(validTargets.Count == 0) {
				Vector2 center;
				center = (Vector2)transform.position;
				// With no targets, it strikes a point offset from the centre by Randomize(1,
				// radius*0.9), so the deluge keeps striking visibly.
				StrikeLocation(center+Vector2.zero.Randomize(1,radius*0.9f));
			}else{
				foreach(GameObject validTarget in validTargets) StrikeLocation(validTarget.transform.position);
			}
			return;
		}else{
			if(validTargets.Count == 0) return;
			
			// If pvp is active, use to pvpStrikeChance instead of strikeChance
			if(GameController.pvpOn&&UnityEngine.Random.value>pvpStrikeChance) return;
			// A higher roll skips the strike; with strikeChance 0.25, roughly one tick in four
			// strikes.
			if(!GameController.pvpOn&&UnityEngine.Random.value>strikeChance) return;
			// Range with int arguments excludes the upper bound, so the index is always valid.
			targetIndex = UnityEngine.Random.Range(0,validTargets.Count);
			StrikeLocation(validTargets[targetIndex].transform.position);
		}
		
		validTargets.Clear();
	}
	
	public void StrikeLocation(Vector2 targetLoc) {
		
		currentStrike = Instantiate(LightningPrefab, targetLoc, Quaternion.identity);
		// The strike's attack carries this skill's identity, level and the strikeAllTargets flag.
		currentStrike.transform.Find("AttackBox").GetComponent<Attack>().SetAttackInfo(skillCategory,skillID,skillLevel,strikeAllTargets);
		
		// Flip a random number of them
		if(UnityEngine.Random.value > 0.5f) currentStrike.transform.localScale = new Vector3(-1,1,1);
	}
	
	public void SetAnimSpeed(float speed=1) {
		anim.speed = speed;
	}
	
	public void DestroySelf() {
		Destroy(gameObject);
	}
	
	public void BoltDeluge() {
		StartCoroutine(UseBoltDeluge());
	}
	
	/// <summary>
	/// Saves the current chance and delay, then forces a strike every 0.1 s (before jitter) with
	/// certainty. strikeDelayStopwatchID is reset to -1 and ultPosition is set to the current
	/// position, so the first trail starts from here.
	/// </summary>
	private IEnumerator UseBoltDeluge() {
		float ultDuration = 1.55f;
		float originalStrikeChance = strikeChance;
		float originalStrikeDelay = strikeDelay;
		
		strikeChance = 1;
		strikeDelay = 0.1f;
		strikeAllTargets = true;
		strikeDelayStopwatchID = -1;
		ultPosition = this.transform.position;
		
		overdriveReady = false;
		
		yield return new WaitForSeconds(ultDuration);
		
		strikeChance = originalStrikeChance;
		strikeDelay = originalStrikeDelay;
		strikeAllTargets = false;
		// Resets the animator to speed 1 once the deluge ends.
		SetAnimSpeed();
	}
}
