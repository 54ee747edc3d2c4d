/*
 * A timed ice bomb. Start plays a forming sound, fits the animation to the fuse length and starts
 * Fuse. After the fuse, Fuse calls Explode, keeps the damage collider on for the explosion window,
 * fades the blast sprite and then destroys the object. Awake finds child components by fixed child
 * names, so the prefab must contain those children. An optional casting circle, sized to the
 * attack collider's world radius, is drawn over the fuse and reset when the bomb explodes.
 */
using UnityEngine;
using System.Collections;

public class IceBomb : MonoBehaviour {
	public static GameObject Prefab {
		// Loads the prefab from the bundle on first access and keeps it in the static field for
		// every later call.
		get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Items/IceBomb.prefab")); }
	}
	private static GameObject prefab;
	private CircleCollider2D attackCollider;
	private CircleCollider2D bombCollider;
	private SpriteRenderer bombSprite;
	private SpriteRenderer bombBlastSprite;
	private ParticleSystem particleSystem;
	private GameObject particleSystemObj;
	private CastingCircle castingCircle;
	private Light bombLight;
	public bool startHidden;
	[HideInInspector]
	public bool attackAllies;
	public bool spawnCastingCircle = true;

	private Animator anim;
	public Attack attackBox;

	public float fuseDuration = 1.5f;
	public float explosionDuration = 0.1f;

	void Awake() {
		attackCollider = transform.Find("BombAttackBox").gameObject.GetComponent<CircleCollider2D>();
		bombCollider = transform.Find("BombCollider").gameObject.GetComponent<CircleCollider2D>();
		attackBox = transform.Find("BombAttackBox").GetComponent<Attack>();
		bombSprite = gameObject.GetComponent<SpriteRenderer>();
		bombBlastSprite = transform.Find("BombBlastSprite").gameObject.GetComponent<SpriteRenderer>();
		particleSystemObj = transform.Find("SnowParticleSystem").gameObject;
		particleSystem = particleSystemObj.GetComponent<ParticleSystem>();
		// Emission stays off until Explode, so snow appears only at the blast.
		particleSystem.enableEmission = false;
		anim = GetComponent<Animator>();
		bombLight = transform.Find("BombLight").GetComponent<Light>();
	}
	
	// Use this for initialization
	void Start () {
		SoundManager.PlayAudioWithDistance("IceForm2", transform.position);
		StartCoroutine(Fuse(fuseDuration, explosionDuration));
		// Speed is the inverse of the fuse, so one pass of the clip spans the fuse; a 1.5 second
		// fuse gives a speed of about 0.667.
		anim.speed = 1f / fuseDuration;

		// Begin casting circle visual effect
		if (spawnCastingCircle && !startHidden) {
			// World radius is collider radius times x scale, so radius 2 at scale 1.5 gives 3. The
			// cast requires attackBox.collider to be a CircleCollider2D.
			float circleRadius = ((CircleCollider2D)attackBox.collider).radius * transform.localScale.x;

			castingCircle = CastingCirclePool.Spawn(
				"Draw",
				transform.position,
				true,
				gameObject,
				true,
				false,
				0,
				circleRadius,
				0,
				attackAllies ? CastingCircle.enemyColor : CastingCircle.defaultColor,
				fuseDuration
			);
		}

		// A hidden bomb still runs its fuse and explodes; only its sprite is turned off.
		if (startHidden) {
			bombSprite.enabled = false;
		}
	}

	public void Explode() {
		bombSprite.enabled = false;
		bombBlastSprite.enabled = true;
		attackCollider.enabled = true;
		particleSystemObj.SetActive(true);
		particleSystem.enableEmission = true;
		particleSystem.Emit(150);
		SoundManager.PlayAudioWithDistance("IceBlast", transform.position, overridePitch: SoundManager.StandardPitchRange);
		SoundManager.PlayAudioWithDistance("BlizzardShort", transform.position, overridePitch: UnityEngine.Random.Range(1.1f, 1.2f));
		PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(50, transform.position);
		bombLight.intensity = 1.5f;
		CameraController.ShakeCamera();

		// Null when no circle was spawned, either because spawnCastingCircle was off or because
		// the bomb started hidden.
		if (castingCircle != null) {
			castingCircle.Reset(false);
		}
	}
		
	public IEnumerator Fuse (float fuseDuration, float explosionDuration) {
		yield return new WaitForSeconds(fuseDuration);
		Explode();

		yield return new WaitForSeconds(explosionDuration);
		// The attack collider is live only for explosionDuration, which limits damage to that
		// window.
		attackCollider.enabled = false;
		anim.Play("Exploded");

		float fadeTime = 1f;
		while (fadeTime > 0f) {
			fadeTime -= Time.deltaTime;
			// Each frame subtracts deltaTime from fadeTime, so alpha starts near 0.05 and falls
			// toward zero over about one second.
			bombBlastSprite.color = new Color(bombBlastSprite.color.r, bombBlastSprite.color.g, bombBlastSprite.color.b, fadeTime * 0.05f);
			yield return null;
		}

		Destroy(this.gameObject);
	}
}
