/*
 * A thrown ice trap that explodes in one of three cases: an enemy or ally floor contact enters its
 * trigger, its health reaches zero, or its armed lifetime stopwatch expires. Awake points the
 * ThrownItem component at the trap's sprite and floor contact children. The lifetime timer starts
 * only when ArmTrap is called; until then only health or the trigger can set the trap off. The
 * exploded flag lets Explode run at most once per trap.
 */
using UnityEngine;

public class IceTrap : MonoBehaviour {
	public static GameObject Prefab {
		get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Items/IceTrap.prefab")); }
	}
	private static GameObject prefab;
	[HideInInspector]
	public Animator anim;
	[HideInInspector]
	public Health health;
	[HideInInspector]
	public Attack attackBox;
	[HideInInspector]
	public SpriteRenderer spriteRenderer;
	[HideInInspector]
	public CircleCollider2D triggerCollider;
	[HideInInspector]
	public ThrownItem throwScript;
	[HideInInspector]
	public string skillCategory = string.Empty;
	[HideInInspector]
	public string skillID = string.Empty;
	private ParticleSystem blastEmitter;
	public bool attackEnemies;
	public bool attackAllies;
	private bool exploded;
	public bool armed;
	public float duration = 10;
	private int durationStopwatchID = -1;
	public float armTime = 2;
	
	void Awake () {
		anim = GetComponent<Animator>();
		health = GetComponent<Health>();
		attackBox = transform.Find("AttackBox").GetComponent<Attack>();
		blastEmitter = transform.Find("BlastEmitter").GetComponent<ParticleSystem>();
		spriteRenderer = transform.Find("Sprite").GetComponent<SpriteRenderer>();
		triggerCollider = transform.Find("Trigger").GetComponent<CircleCollider2D>();
		throwScript = GetComponent<ThrownItem>();
		throwScript.spriteTrans = spriteRenderer.transform;
		throwScript.floorContact = transform.Find("EnemyFloorContact").gameObject;
		exploded = false;
		armed = false;
	}
	
	void Start () {
		// Until arming, the animation is slowed so that it spans armTime; ArmTrap puts it back to
		// normal speed.
		anim.speed = 1f / armTime;
		SoundManager.PlayAudioWithDistance("IceTrapArm", null, transform);
	}
	
	void Update () {
		if (!exploded) {
			// && binds before ||, so zero health explodes the trap at any time. The stopwatch
			// counts only once armed, because durationStopwatchID stays -1 until ArmTrap runs.
			if (health.CurrentHealthValue <= 0 || armed && ChaosStopwatch.Check(durationStopwatchID)) {
				Explode();
			}
		}
	}

	public void ArmTrap () {
		armed = true;
		anim.speed = 1f;
		durationStopwatchID = ChaosStopwatch.Begin(duration);
	}

	private void Explode () {
		exploded = true;
		anim.Play("Explode");
		SoundManager.PlayAudioWithDistance("IceExplode", transform.position);
		PoolManager.GetPoolItem<ParticleEffect>("IceFloorBurst").Emit(30, transform.position);
		blastEmitter.Emit(200);
	}

	private void OnTriggerEnter2D (Collider2D other) {
		if (exploded) {
			return;
		}
		
		// Enemy contacts count only with attackEnemies and ally contacts only with attackAllies,
		// matched by exact object name.
		if (attackEnemies && other.name == "EnemyFloorContact" || attackAllies && other.name == "AllyFloorContact") {
			// Attack info is replaced only when both skill fields were set; otherwise the attack
			// box keeps its current settings.
			if (skillCategory != string.Empty && skillID != string.Empty) {
				attackBox.SetAttackInfo(skillCategory, skillID, 1, false);
			}

			Explode();
		}
	}
}
