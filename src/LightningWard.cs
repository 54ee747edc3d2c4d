/*
 * A lightning Ward that, on Start, pulses, plays a sound and lays a floor burst sized to its
 * strike radius. Each FixedUpdate runs the base logic. At most once per 0.2 s window, a 12.5% roll
 * lets it strike up to two distinct random enemies in range. When no enemy is in range, it strikes
 * a random point around itself instead.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


using Chaos.VectorExtensions;


public class LightningWard : Ward {

	private static GameObject prefab;
	public static GameObject Prefab {get {return (prefab) ?? (prefab=ChaosBundle.Get("Assets/Prefabs/AreaEffects/LightningWard.prefab"));}}

	List<GameObject> validTargets;
	GameObject       currentTarget;
	LightningStrike  currentLS;

	ChaosQuickStopwatch strikeStopwatch = new ChaosQuickStopwatch(0.2f);
	float strikeRadius  = 3.0f;
	float strikeChance  = 0.125f;
	int maxStrikeTargets = 2;
	
	public override void Awake () {
		base.Awake();
		element = ElementType.Lightning;
	}
	
	public override void Start() {
		base.Start();
		
		// Empowered wards reach 4 units instead of 3.
		if(isEmpowered) strikeRadius  = 4.0f;
		OnPulseActivate();
		
		SoundManager.PlayAudioWithDistance("BoltClaymore", transform.position, null, 24, -1, 1.25f);
		
		LightningBurst.CreateBurst(transform.position, attack.atkInfo.skillCategory, "LightningBurstFloor", 1, strikeRadius);
	}
	
	public override void FixedUpdate() {
		base.FixedUpdate();
		if(destroyQueued||strikeStopwatch.IsRunning) return;
		
		// The window restarts before the chance roll, so failed rolls still use up a window; on
		// average a strike comes every 0.2/0.125 = 1.6 s.
		strikeStopwatch.IsRunning = true;
		
		if(UnityEngine.Random.value>strikeChance) return;
	
		validTargets = Entity.GetAllTargetsInRange(GameController.enemies,transform.position,strikeRadius);
		
		if(validTargets.Count == 0) {
			
			CreateLightningStrike(transform.position.Randomize(1, strikeRadius));
			
		}else{
			
			// The first pick always strikes. Each strike removes its target so it can't be struck
			// twice; after that, the loop stops when no targets remain or on a 50% roll.
			for(int i=0;i<maxStrikeTargets;++i) {
				currentTarget = validTargets[UnityEngine.Random.Range(0,validTargets.Count)];
				CreateLightningStrike(currentTarget.transform.position);
				
				validTargets.Remove(currentTarget);
				if(validTargets.Count==0||UnityEngine.Random.value<0.5f) break;
			}
			
			validTargets.Clear();
		}
	}
	
	public override void OnPulseActivate() {
		PoolManager.GetPoolItem<ParticleEffect>("LightningAuraEffect").Emit(3, transform.position+Vector3.up, LightningAuraEffect.SmallLongAuraOverride);
		SoundManager.PlayAudioWithDistance("StaticCrackle", transform.position);
	}
	
	public override void DestroyWard() {
		SoundManager.PlayAudioWithDistance("LightningBurst", transform.position);
		base.DestroyWard();
	}
	
	private void CreateLightningStrike(Vector2 givenPosition) {
		currentLS = Globals.ChaosInst<LightningStrike>(LightningStrike.Prefab, transform.parent, givenPosition);
		// Ward strikes always use skill level 2.
		currentLS.attack.SetAttackInfo(attackInfo.skillCategory,attackInfo.skillID,2,false);
		if(Globals.RandBool) currentLS.transform.localScale = new Vector3(-1, 1, 1);
	}
}
