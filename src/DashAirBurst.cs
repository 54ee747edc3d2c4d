/*
 * Orients and places one burst effect along a direction, then plays the named animation state;
 * Burst and BurstSmall differ only in which state name they pass.
 */
using UnityEngine;


public class DashAirBurst : MonoBehaviour{
	
	Animator anim;

	private void Awake(){
		anim = GetComponent<Animator>();
	}

	public void BaseBurst(string animName, Vector3 spawnLoc, Vector3 targetVec, bool useOffset){
		// Vector3.Angle is unsigned, so the sign flips when x > 0: targetVec (1,0,0) gives 90,
		// which becomes -90 and turns local up to point right.
		transform.localEulerAngles = new Vector3(0, 0, Vector3.Angle(Vector3.up, targetVec) * (targetVec.x > 0 ?  -1f : 1f));
		transform.position = (useOffset ? spawnLoc + targetVec : spawnLoc);
		anim.Play(animName);
	}

	public void Burst(Vector3 spawnLoc, Vector3 targetVec, bool useOffset){
		BaseBurst("Burst", spawnLoc, targetVec, useOffset);
	}

	public void BurstSmall(Vector3 spawnLoc, Vector3 targetVec, bool useOffset){
		BaseBurst("BurstSmall", spawnLoc, targetVec, useOffset);
	}
}
