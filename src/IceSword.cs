/*
 * A sword area effect that plays a spawn animation from a caller-set start time and, when EndSwing
 * is called, emits ice bursts, plays break sounds and destroys itself and, optionally, its rotator
 * parent. Start picks the animation: a skill category without "Player" gets the "Boss" variant.
 */
using UnityEngine;
using Chaos;

public class IceSword : MonoBehaviour {
	private static GameObject prefab;
	[HideInInspector] public Attack attack;
	[HideInInspector] public Animator anim;
	[HideInInspector] public float initAnimTime;
	private string initialAnim;
	private GameObject parentRotator;
	public bool destroyParentRotator = true;
	[HideInInspector] public ParticleSystem snowEmitter;
	public static GameObject Prefab {
		get {
			return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/IceSword.prefab"));
		}
	}

	void Awake () {
		anim = GetComponent<Animator>();
		attack = transform.Find("IceSwordSprite/AttackBox").GetComponent<Attack>();
		snowEmitter = transform.Find("SnowEmitter").GetComponent<ParticleSystem>();
	}

	void InitializeMode () {
		initialAnim = "Spawn";

		if (!attack.atkInfo.skillCategory.Contains("Player")) {
			initialAnim = "Boss" + initialAnim;
		}

		// A parent counts as the rotator only when its name is exactly "IceSwordRotator".
		if (transform.parent != null && transform.parent.gameObject.name == "IceSwordRotator") {
			parentRotator = transform.parent.gameObject;
		}
	}

	// Use this for initialization
	void Start () {
		InitializeMode();
		// initAnimTime is the normalized start time, so 0.5 begins halfway through the clip.
		anim.Play(initialAnim, -1, initAnimTime);
	}
	public void EndSwing() {
		// Three bursts of 20, 10 and 10 particles at offsets of 3, 4 and 5 on y, each added to
		// localPosition before TransformPoint.
		PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(
			20, 
			transform.TransformPoint(transform.localPosition + new Vector3(0, 3, 0))
		);
		PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(
			10, 
			transform.TransformPoint(transform.localPosition + new Vector3(0, 4, 0))
		);
		PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(
			10, 
			transform.TransformPoint(transform.localPosition + new Vector3(0, 5, 0))
		);
		SoundManager.PlayAudioWithDistance("IceBreak", transform.position);
		SoundManager.PlayAudioWithDistance("Shatter", transform.position, null, 24f, -1, 0.9f);
		
		// Unity defers destruction to the end of the frame, so the rotator check below still runs.
		GameObject.Destroy(this.gameObject);
		if (destroyParentRotator && parentRotator != null) {
			GameObject.Destroy(parentRotator);
		}
	}
}
