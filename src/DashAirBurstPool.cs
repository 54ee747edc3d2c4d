/*
 * Keeps a ring of 20 DashAirBurst objects under one object that survives scene loads and hands
 * them out in turn, so each request reuses the oldest effect instead of spawning a new one. The
 * static Burst and BurstSmall calls go through GetDashAirBurst, which reads the list and count
 * that Initialize fills during Awake.
 */
using UnityEngine;
using System.Collections.Generic;


public class DashAirBurstPool : MonoBehaviour {

	public static int dashAirBurstCount = 0;
	public static int dashAirBurstIndex;

	static List<DashAirBurst> dashAirBursts;

	static GameObject dashAirBurstPrefab;

	static DashAirBurstPool instance;

	public static DashAirBurstPool Instance{
		get{
			return instance;
		}
	}

	private void Awake(){
		// A second pool destroys itself before reaching Initialize, so only the first instance
		// builds the list.
		if(instance != null && instance != this){
			Destroy(gameObject);
			 return;
		}else{
			instance = this;
		}
		Initialize();
		DontDestroyOnLoad(gameObject);
	}

	public static void Burst(Vector3 spawnLocation, Vector3 targetVector, bool offset = true){
        GetDashAirBurst().Burst(spawnLocation, targetVector, offset);
	}

	public static void BurstSmall(Vector3 spawnLocation, Vector3 targetVector, bool offset = true){
        GetDashAirBurst().BurstSmall(spawnLocation, targetVector, offset);
	}
	
	public static DashAirBurst GetDashAirBurst(){
		// The index moves before the read, so the first call after Initialize returns slot 1; with
		// 20 slots the order runs 1 to 19, then 0, then 1 again.
		dashAirBurstIndex++;
		if (dashAirBurstIndex == dashAirBurstCount){
			dashAirBurstIndex = 0;
		}
		return dashAirBursts[dashAirBurstIndex];
	}
	
    void Initialize() {
		dashAirBurstPrefab = ChaosBundle.Get("Assets/Prefabs/Effects/DashAirBurst.prefab");

        dashAirBursts = new List<DashAirBurst>();
		dashAirBurstIndex = 0;
		dashAirBurstCount = 20;
		GameObject go;
		for (int i = 0; i < dashAirBurstCount; i++){
			go = Instantiate(dashAirBurstPrefab);
			go.transform.SetParent(transform);
			dashAirBursts.Add(go.GetComponent<DashAirBurst>());
		}
	}
}
