/*
 * A single lightning strike. In Start it either hands its damage to a LightningBurst that uses the
 * same attack info, or enables its own attack collider. Its public methods leave a burn mark with
 * a camera shake and play the strike sound.
 */
using UnityEngine;

public class LightningStrike : MonoBehaviour {
	
	private static GameObject prefab;
	public static GameObject Prefab{get{return (prefab)??(prefab=ChaosBundle.Get("Assets/Prefabs/AreaEffects/LightningStrike.prefab"));}}
	
	[HideInInspector]
	public Animator anim;
	[HideInInspector]
	public Attack attack;
	private Collider2D attackCol;
	public bool spawnLightningBurst;
	public bool spawnBurnMark = true;

	public float lightningBurstScale = 1;
	
	public bool playAudio = true;
	
	void Awake () {
		anim = GetComponent<Animator>();
		attack = transform.Find("AttackBox").GetComponent<Attack>();
		attackCol = attack.GetComponent<Collider2D>();
	}
	
	void Start () {
		if(spawnLightningBurst) {
			// In burst mode, the strike's own collider is turned off so the burst deals the
			// damage, and the burst's audio is muted.
			attackCol.enabled = false;
			LightningBurst.CreateBurst(transform.position, attack.atkInfo, lightningBurstScale).playAudio = false;
			PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(4, transform.position);
		}
		else attackCol.enabled = true;
	}
	
	public void SpawnBurnMark() {
		if(spawnBurnMark) PoolManager.GetPoolItem<BurnMark>("BurnMarkEffect").Activate(transform.position, BurnMark.BurnMarkType.XSmall, 3);
		// The camera shakes even when no burn mark is drawn.
		CameraController.ShakeCamera(0.25f);
	}
	
	public void PlayLightningAudio() {
		if(playAudio) SoundManager.PlayAudioWithDistance("Shockwave", transform.position);
	}
}
