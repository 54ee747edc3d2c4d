/*
 * A charged lightning strike. During a delay the orb crackles while the aura emission rises; then
 * a line attack fires in three pulses along attackVector, clipped at walls and obstacles, and the
 * object destroys itself. Start sizes a box collider and particle system to the line. The
 * empowered form extends the line backwards as well. Update runs the charge and sets
 * attackStarted, after which FixedUpdate takes over, switching the collider on and off with an
 * interval stopwatch and replaying effects on each pulse.
 */
using UnityEngine;
using Chaos;

public class IonSpike : MonoBehaviour {
	private static GameObject prefab;
	[HideInInspector] public Attack attack;
	[HideInInspector] public Vector2 attackVector;
	[HideInInspector] public float maxRange = 8;
	[HideInInspector] public ChaosQuickStopwatch delayStopwatch;
	private SpriteRenderer orbSprite;
	private SpriteRenderer shadowSprite;
	private BoxCollider2D attackCollider;
	private ParticleSystem ionPartSys;
	private ParticleSystem.EmissionModule ionEmitMod;
	private ParticleSystem.ShapeModule ionShapeMod;
	private int intervalCount = 3;
	private float intervaldelay = 0.125f;
	private int intervalStopwatchID;
	private float calcRange;
	private Vector3 attackStartPosition;
	private Vector3 attackEndPosition;
	private Vector2 attackPosition;
	private int audioStopwatchID = -1;
	public bool isEmpowered = false;
	private bool attackStarted;
	private bool attackCompleted;

	private ParticleEffect lightningEmitter;

	public static GameObject Prefab {
		get {
			return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/IonSpike.prefab"));
		}
	}

	void Awake () {
		attack = transform.Find(Globals.AttackBoxKey).GetComponent<Attack>();
		attackCollider = attack.transform.GetComponent<BoxCollider2D>();
		ionPartSys = attack.transform.Find("IonEmitter").GetComponent<ParticleSystem>();

		ionShapeMod = ionPartSys.shape;
		ionEmitMod = ionPartSys.emission;

		orbSprite = transform.Find("OrbSprite/ProjectileSprite").GetComponent<SpriteRenderer>();
		shadowSprite = transform.Find("ShadowSprite").GetComponent<SpriteRenderer>();

		// A caller may assign delayStopwatch before Awake; otherwise a one-second charge is started.
		if (delayStopwatch == null) {
			delayStopwatch = new ChaosQuickStopwatch(1);
			delayStopwatch.IsRunning = true;
		}

		lightningEmitter = PoolManager.GetPoolItem<ParticleEffect>("LightningAuraEffect");
		lightningEmitter.reqFollowTrans = true;
		lightningEmitter.Play(0, orbSprite.transform.position, LightningAuraEffect.SmallFGAuraOverride, 0, orbSprite.transform);
	}

	// Use this for initialization
	void Start () {
		attack.transform.localEulerAngles = Globals.GetRotationVector(attackVector);

		// Unempowered lines start at the spike; empowered ones start at the clipped point in the
		// opposite direction.
		attackStartPosition = isEmpowered
			? GetEndPointVector(-attackVector)
			: (Vector2)transform.position;
		attackEndPosition = GetEndPointVector(attackVector);
		attackPosition = (Vector2)(attackStartPosition + attackEndPosition) * 0.5f;

		// With attackVector (0,1), maxRange 8 and a linecast returning the full end, the plain
		// line runs from 0 to 8: calcRange 8, collider 0.75×8 offset 4. Empowered runs from -8 to
		// 8: calcRange 16, collider centered on the midpoint with no offset.
		calcRange = (attackEndPosition - attackStartPosition).magnitude;
		float collOffset = calcRange * 0.5f;

		attackCollider.size = new Vector2(0.75f, calcRange);
		attackCollider.offset = new Vector2(0, isEmpowered ? 0 : collOffset);
		if (isEmpowered) {
			attackCollider.transform.position = attackPosition;
		}

		ionPartSys.transform.position = attackPosition;
		ionShapeMod.radius = collOffset;
		// Five particles per second per unit of length, so a range of 8 gives 40.
		ionEmitMod.rateOverTime = 5 * calcRange;

		attackStarted = false;
		attackCompleted = false;

		PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(
			3, 
			orbSprite.transform.position,
			overrides: LightningAuraEffect.SmallAuraOverride
		);
	}

	// Update is called once per frame
	void Update () {
		if (!attackStarted) {
			if (ChaosStopwatch.Check(audioStopwatchID)) {
				// Reschedules the crackle after the remaining fraction of the charge: at 25%
				// charge the next one comes 0.75 later.
				audioStopwatchID = ChaosStopwatch.Begin(1f - delayStopwatch.TimePercentage);
				SoundManager.PlayAudioWithDistance("StaticCrackle", transform.position, null, 24f, overridePitch: SoundManager.StandardPitchRange);
			}

			if (delayStopwatch.IsRunning) {
				// Mathf.Lerp clamps t, so emission holds at 1 for the first 10% of the charge and
				// then climbs toward 24.
				lightningEmitter.effectEmitter.emissionRate = Mathf.Lerp(1, 24, delayStopwatch.TimePercentage - 0.1f);
				
				return;
			}

			attackStarted = true;
			ionPartSys.Stop();
			lightningEmitter.Stop();

			// Starts three pulses 0.125 apart; PlayEffects below covers the first pulse, and later
			// ones replay from FixedUpdate.
			intervalStopwatchID = ChaosStopwatch.Begin(intervaldelay, true, intervaldelay, intervalCount);

			PlayEffects();
		}
	}

	void FixedUpdate () {
		if (!attackStarted) {
			return;
		}

		if (!attackCompleted) {
			// The collider is live only while an interval is running and drops at each Ready; Done
			// ends the attack.
			switch (ChaosStopwatch.CheckInterval(intervalStopwatchID, true)) {
				case StopwatchState.Running:
					attackCollider.enabled = true;
					break;
				case StopwatchState.Ready:
					attackCollider.enabled = false;

					if (ChaosStopwatch.IntervalIsActive(intervalStopwatchID)) {
						PlayEffects();
					}
					break;
				case StopwatchState.Done:
					attackCompleted = true;
					attackCollider.enabled = false;
					orbSprite.enabled = false;
					shadowSprite.enabled = false;

					// The 0.25 delay lets the final burst below be emitted from orbSprite, whose
					// transform still exists after its renderer is hidden.
					Destroy(gameObject, 0.25f);
					// emit the final particles
					PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(
						4,
						orbSprite.transform.position,
						overrides: LightningAuraEffect.SmallAuraOverride
					);
					break;
			}
		}
	}

	private void PlayEffects () {
		PoolManager.GetPoolItem<SectionedTrailEmitter>("LightningLine").Emit(attackStartPosition, attackEndPosition);
		PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(
			4, 
			orbSprite.transform.position
		);
		SoundManager.PlayAudioWithDistance("IonSpike", transform.position);
		CameraController.ShakeCamera(0.25f);
	}

	private Vector2 GetEndPointVector (Vector2 givenVector) {
		// Casts from the spike up to maxRange along the vector against upper walls and obstacles.
		return Globals.GetLinecastVector(transform.position, transform.position + (Vector3)givenVector * maxRange, ChaosCollisions.layerUpperWallAndObst);
	}
}
