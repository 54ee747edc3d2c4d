/*
 * Fires a rock projectile that shows a sprite chosen by BoulderType and, when empowered, spawns a
 * single EarthBurst on its first hit or when it resets. SetEmpowered has to be called to attach
 * the burst handler. Every collider hit after the burst exists is added to that burst's ignore
 * list.
 */
using UnityEngine;

public class Boulder : Projectile {
	//Generic variables
	private static GameObject prefab;

	public static GameObject Prefab => prefab ??= ChaosBundle.Get("Assets/Prefabs/Projectiles/Boulder.prefab");

	//Sprite variables
	public Sprite[] sprites;

	//Vector3 variables
	private Vector3 flipVector;

	//Bool variables
	[HideInInspector] public bool playAudio;

	//Audio source variables
	private AudioSource earthLoopAudio;

	public bool isEmpowered;

	private EarthBurst currentEB;
	public bool burstCreated;

	public override void Start() {
		base.Start();
		if(playAudio) {
			earthLoopAudio = SoundManager.PlayAudioWithDistance("EarthLoop", originTrans: transform, maxDistFromListener: 24f);
		}
	}

	public override void ResetProjectile() {
		base.ResetProjectile();
		if(isEmpowered) {
			// A null collider still creates the burst if no hit has created it yet, but it adds
			// nothing to the ignore list.
			CreateBurst(null);
		}
		PoolManager.GetPoolItem<RockMedDebrisEmitter>().EmitSingle(4, transform.position, RockMedDebrisEmitter.SmallCircleExplosionOverride);
		SoundManager.PlayAudioWithDistance("ImpactEarthAlt", transform.position, maxDistFromListener: 24f);
		if(earthLoopAudio != null) {
			earthLoopAudio.Stop();
		}
	}

	public void SetMode(BoulderType boulderType) {
		// FistLeft reuses sprites[1] mirrored on X; every other type indexes sprites directly by
		// its enum value.
		if(boulderType == BoulderType.FistLeft) {
			flipVector = projectileSpriteRenderer.transform.localScale;
			flipVector.x *= -1f;
			projectileSpriteRenderer.transform.localScale = flipVector;
			projectileSpriteRenderer.sprite = sprites[1];
		}
		else {
			projectileSpriteRenderer.sprite = sprites[(int)boulderType];
		}
	}

	public void SetEmpowered(bool givenStatus) {
		isEmpowered = givenStatus;
		// Marking the burst as already created when the boulder is not empowered stops CreateBurst
		// from ever spawning one.
		burstCreated = !isEmpowered;
		// The handler is removed first so that repeated calls never subscribe it twice.
		attackBox.attackCollisionEventHandlers -= CreateBurst;
		if(givenStatus) {
			attackBox.attackCollisionEventHandlers += CreateBurst;
		}
	}

	private void CreateBurst(Collider2D col) {
		if(!burstCreated) {
			burstCreated = true;
			currentEB = EarthBurst.CreateBurst(transform.position, attackBox.atkInfo.skillCategory, attackBox.atkInfo.skillID, 3, 3.5f);
		}
		if(col != null && currentEB != null) {
			// Each collider the boulder hits is added to the burst's ignoreTargetsList by instance
			// ID.
			currentEB.attack.ignoreTargetsList.Add(col.gameObject.GetInstanceID());
		}
	}
}
