/*
 * A timed field that follows a transform and captures enemy projectiles inside its trigger. It
 * bends them into a curve around itself and turns them into its own owner's attacks. Start starts
 * the lifetime stopwatch, shakes the camera and emits dust. Update keeps a looping sound going
 * until time runs out, then plays Release and stops the sound. While a projectile stays in the
 * trigger, OnTriggerStay2D steers it every physics step; OnTriggerEnter2D only plays sparks.
 * Steering uses shared scratch fields, so it handles one collider at a time.
 */
using UnityEngine;

public class MagSphere : MonoBehaviour {
	
	private ChaosQuickStopwatch sparkTimer;
	
	public bool isEmpowered = false;
	
	private static GameObject prefab;
	public static GameObject Prefab{ get{return (prefab)??(prefab=ChaosBundle.Get("Assets/Prefabs/AreaEffects/MagSphere.prefab"));}}
	
	private Projectile otherScript;
	private AttackInfo otherAttackInfo;
	
	private Vector2 otherPosition;
	private float otherDistance;
	private Vector2 currentPosition;
	private float balanceBias;
	private float calcBiasValue;
	
	[HideInInspector]
	public float duration = 5;
	
	private int durationStopwatchID;
	
	private Vector2 directVector;
	
	[HideInInspector]
	public GameObject parentObject;
	[HideInInspector]
	public Player parentPlayer;
	[HideInInspector]
	public Transform followTrans;
	
	private Animator anim;
	private ParticleSystem.EmissionModule lightningEmit;
	private ParticleSystem.EmissionModule sparkEmit;
	private ParticleSystem.MainModule sparkMain;
	private ParticleSystem sparkSystem;
	
	public string skillCategory = string.Empty;
	
	/// <summary>
	/// Scales distance into a lerp factor: 5 units or more gives 1, and Mathf.Lerp clamps larger
	/// values.
	/// </summary>
	private float invertedRadius = 0.2f;
	private float durationLerpValue;
	
	public float damageModifier = 1;
	
	private Collider2D mainCollider;
	private bool colliderDisabled;
	
	private bool destroyQueued;
	
	private AudioSource magAudio;
	
	void Awake() {
		lightningEmit = transform.Find("LightningEmitter").GetComponent<ParticleSystem>().emission;
		sparkSystem = transform.Find("SparkEmitter").GetComponent<ParticleSystem>();
		sparkEmit = sparkSystem.emission;
		sparkMain = sparkSystem.main;
		
		// The spark emitter starts with no steady emission.
		sparkEmit.rateOverTime = 0;
		mainCollider = GetComponent<Collider2D>();
		
		anim = GetComponent<Animator>();
		
		// The static override is built by the first instance only and then shared by every
		// BreakEffect.
		if(pSysOverride == null) {
			pSysOverride = new ParticleSystemOverride(){
				startColor    = new Color(0.86f, 0.79f, 0.62f, 0.5f),
				startLifetime = 0.66f,
				radius        = 4,
			};
		}
	}
	
	void Start() {
		durationStopwatchID = ChaosStopwatch.Begin(duration);
		CameraController.ShakeCamera(0.8f);
		PoolManager.GetPoolItem<DustEmitter>().EmitCircle(120, 4, emitPosition:transform.position, emitterRotation:new Vector3(-30,0,0));
		
		sparkTimer = new ChaosQuickStopwatch(1);
	}
	
	void Update() {
		if(destroyQueued) return;
		
		// When the lifetime ends, destroyQueued stops all further updating and following.
		if(ChaosStopwatch.Check(durationStopwatchID)) {
			destroyQueued = true;
			anim.Play("Release");
			if(magAudio!=null && magAudio.isPlaying) magAudio.Stop();
			SoundManager.PlayAudioWithDistance("BoltClaymore", transform.position, null, 24, -1, 1);
			return;
		}
		
		magAudio = SoundManager.PlayIfNotPlaying("ElectricField", magAudio, transform);
	}
	
	void LateUpdate() {
		if(destroyQueued) return;
		
		// Following happens in LateUpdate, after the followed transform has moved this frame.
		if(followTrans) transform.position = followTrans.position;
	}
	
	private bool OtherColIsNull(Collider2D other) {
		// The Projectile lives on the collider's parent, so a missing parent counts as nothing to
		// handle.
		return other==null||other.transform == null||other.transform.parent==null;
	}
	
	void OnTriggerStay2D(Collider2D other) {
		HandleBiasMoveVector(other);
	}
	
	// Play sparks
	void OnTriggerEnter2D(Collider2D other) {
		if(OtherColIsNull(other)) return;
		otherScript = other.transform.parent.GetComponent<Projectile>();
		if(otherScript==null || otherScript.ignoreNegate || otherScript.forcedReturn || otherScript.parentObject==parentObject
		   || otherScript.attackBox==null || otherScript.attackBox.atkInfo == null) return;
		
		
		PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(3, otherScript.transform.position);
		SoundManager.PlayAudioWithDistance("ImpactLightning", otherScript.transform.position);
	}
	
	private void HandleBiasMoveVector(Collider2D other) {
		if(OtherColIsNull(other)) return;
		otherScript = other.transform.parent.GetComponent<Projectile>();
		if(otherScript==null || otherScript.ignoreNegate || otherScript.forcedReturn || otherScript.parentObject==parentObject
		     || otherScript.attackBox==null || otherScript.attackBox.atkInfo == null) return;
		
		otherAttackInfo = otherScript.attackBox.atkInfo;
		// Ultimates are never captured. Outside PvP, another player's skill is left alone, but
		// this sphere's own category is captured.
		if(otherAttackInfo.isUltimate || (!GameController.pvpOn && otherAttackInfo.skillCategory.Contains("Player") && otherAttackInfo.skillCategory!=skillCategory)) return;
		
		// For example, a projectile 2.5 units away gives otherDistance 0.5.
		currentPosition = transform.position;
		otherPosition = other.transform.position;
		otherDistance = Vector2.Distance(currentPosition, otherPosition)*invertedRadius;
		
		// Return projectiles
		if(otherScript.ignoreReflect) {
			// Projectiles flagged ignoreReflect aren't bent; they get a large hit spark and are
			// forced back.
			PoolManager.GetPoolItem<HitSparkEmitter>().EmitSingle(HitSparkType.Large, otherPosition, otherPosition);
			otherScript.ForceProjectileToReturn();
			return;
		}
		
		// Play sparks
		if(!sparkTimer.IsRunning) {
			// Sparks are throttled to one roll every 0.05 to 0.15 s, and only half of the rolls
			// emit.
			sparkTimer.SetDelay(UnityEngine.Random.Range(0.05f, 0.15f));
			sparkTimer.IsRunning = true;
			if(UnityEngine.Random.value > 0.5f) PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(2, otherScript.transform.position);
		}
		
		// In PvP, captured projectiles may hit the ally target name; outside PvP, that name is
		// removed. The enemy target name is always added.
		if(GameController.pvpOn) {
			if(!otherAttackInfo.targetNames.Contains(Globals.allyHBStr)) otherAttackInfo.targetNames.Add(Globals.allyHBStr);
		}else{
			if(otherAttackInfo.targetNames.Contains(Globals.allyHBStr)) otherAttackInfo.targetNames.Remove(Globals.allyHBStr);
		}
		
		if(!otherAttackInfo.targetNames.Contains(Globals.enemyHBStr)) otherAttackInfo.targetNames.Add(Globals.enemyHBStr);
		otherScript.attackBox.damageModifier = damageModifier;
		
		// Near projectiles get the stronger bias: 0.15 at the centre, 0.1 at 5 units, and 0.125 in
		// the 2.5-unit example.
		calcBiasValue = Mathf.Lerp(0.15f, 0.1f, otherDistance);
		directVector = (currentPosition-otherPosition).normalized;
		// The direction is a tangent plus an inward pull that grows with distance. The pull is 0
		// at the centre and 0.375 in the example, so distant projectiles are drawn in and close
		// ones circle.
		directVector = (Globals.GetPerpendicular(directVector, true)+directVector*Mathf.Lerp(0, 0.75f, otherDistance)).normalized;
		
		// The speed is 16 at the centre and 12 at the edge, 14 in the example.
		otherScript.moveSpeed = Mathf.Lerp(16, 12, otherDistance);
		otherScript.moveVector = (otherScript.moveVector*(1-calcBiasValue) + directVector*calcBiasValue).normalized;
		
		if(otherScript.pointTowardMoveVector) otherScript.isPointedAtMoveVector = false;
		// flyTime and flight time are reset on every step while the projectile stays captured.
		otherScript.flyTime = 1;
		otherScript.RefreshFlightTime(false);
		// Clearing the owner and rewriting skillCategory hands the projectile over to this
		// sphere's side.
		otherScript.parentObject = null;
		otherScript.parentEntity = null;
		otherAttackInfo.skillCategory = skillCategory;
		// Empowered spheres make captured projectiles always shock.
		if(isEmpowered) otherAttackInfo.shockChance = 1;
	}
	
	public void BreakEffect() {
		// Emits 45 glass shards 1.25 units above the centre, using the shared override.
		PoolManager.GetPoolItem<ParticleEffect>("GlassBreakEffectLarge").Emit(45, transform.position+new Vector3(0,1.25f,0), pSysOverride);
	}
	
	private static ParticleSystemOverride pSysOverride = null;
}
