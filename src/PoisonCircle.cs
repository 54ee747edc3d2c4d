/*
 * Runs a poison ground effect made of child particle systems and two sprites. Awake caches each
 * child system's emission module and its original constant rate, the main modules, and the
 * particle buffers used by Stop. Play scales the object to the radius, multiplies each emission
 * rate by the same scale, tints the effect by PoisonType and starts emission. Stop hides the
 * sprites, shortens the life of live particles, clears the aura, halts emission and can destroy
 * the object. Awake must have run before Play or Stop, since both read its arrays.
 */
using UnityEngine;
using static UnityEngine.ParticleSystem;

public class PoisonCircle : MonoBehaviour {
	
	//Colors
	public static Color greenEffectColorSolid = new Color(0.35882f, 0.93725f, 0.38627f, 1f);
	public static Color greenShadowColor = new Color(0.03529f, 0.19216f, 0.05490f, 0.27451f);
	public static Color greenOutlineColor = new Color(0.13725f, 0.23529f, 0.14902f, 0.27451f);
	public static Color greenEffectColorMax = new Color(0.25882f, 0.93725f, 0.28627f, 0.75f);
	public static Color greenEffectColorMin = new Color(0.21569f, 0.78431f, 0.23922f, 0.75f);
	public static Color greenAuraColorMax = new Color(0.30784f, 0.51961f, 0.32745f, 0.741176f);
	public static Color greenAuraColorMin = new Color(0.25294f, 0.37059f, 0.26863f, 0.6549029f);
	public static Color purpleShadowColor = new Color(0.19216f, 0.03529f, 0.19216f, 0.27451f);
	public static Color purpleOutlineColor = new Color(0.23529f, 0.13725f, 0.23529f, 0.392157f);
	public static Color purpleEffectColorSolid = new Color(0.6451f, 0.51569f, 0.68431f, 1f);
	public static Color purpleEffectColorMax = new Color(0.5451f, 0.41569f, 0.58431f, 0.60392f);
	public static Color purpleEffectColorMin = new Color(0.65098f, 0.45882f, 0.73725f, 0.69804f);
	public static Color purpleAuraColorMax = new Color(0.41961f, 0.21176f, 0.41961f, 0.7451f);
	public static Color purpleAuraColorMin = new Color(0.27059f, 0.15294f, 0.27059f, 0.654902f);
	/// <summary>
	/// A MinMaxGradient built from two colours picks a random start colour between them for each
	/// particle.
	/// </summary>
	public static MinMaxGradient greenAuraColor = new MinMaxGradient(greenAuraColorMin, greenAuraColorMax);
	public static MinMaxGradient greenEffectColor = new MinMaxGradient(greenAuraColorMin, greenAuraColorMax);
	public static MinMaxGradient purpleAuraColor = new MinMaxGradient(purpleAuraColorMin, purpleAuraColorMax);
	public static MinMaxGradient purpleEffectColor = new MinMaxGradient(purpleAuraColorMin, purpleAuraColorMax);
	
	public float destroyDelay = 0f;
	public bool destroyOnDisable = false;

	/// <summary>
	/// Scale factor equal to twice the radius; SetRadius sets it and Play's initial burst reads it.
	/// </summary>
	private float localScale = 1f;

	private ParticleSystem[] particleSystems;
	public EmissionModule[] emissionMods;
	/// <summary>
	/// Captured in Awake and index-aligned with emissionMods and particleSystems. SetRadius always
	/// scales from these stored values, so repeated calls do not compound.
	/// </summary>
	public float[] startEmissionRates;

	/// <summary>
	/// Sized to each emitter's maxParticles in Awake so that Stop can read every live particle into
	/// a buffer that already exists.
	/// </summary>
	private Particle[] baseParticles;
	private Particle[] fgParticles;
	
	private static GameObject _prefab;
	public static GameObject Prefab {
		get {
			if (_prefab == null) {
				_prefab = ChaosBundle.Get("Assets/Prefabs/Effects/Earth/PoisonCircle.prefab");
			}
			return _prefab;
		}
	}

	public ParticleSystem fgEmitter;
	public ParticleSystem auraEmitter;
	public ParticleSystem baseEmitter;
	public ParticleSystem skullEmitter;
	public SpriteRenderer effectCircle;
	public SpriteRenderer shadowSprite;
	/// <summary>
	/// Unity modules are struct handles onto their particle system, so setting properties on these
	/// copies changes the live systems.
	/// </summary>
	public MainModule fgEmitterMain;
	public MainModule auraEmitterMain;
	public MainModule baseEmitterMain;
	private void SetColor(PoisonType pType = PoisonType.Green) {
		switch (pType) {
			case PoisonType.Green:
				fgEmitterMain.startColor = greenEffectColor;
				baseEmitterMain.startColor = greenEffectColor;
				auraEmitterMain.startColor = greenAuraColor;
				effectCircle.color = greenOutlineColor;
				shadowSprite.color = greenShadowColor;
				break;
			case PoisonType.DarkGreen:
				fgEmitterMain.startColor = greenEffectColor;
				baseEmitterMain.startColor = greenEffectColor;
				auraEmitterMain.startColor = greenAuraColor;
				effectCircle.color = greenOutlineColor;
				shadowSprite.color = greenShadowColor;
				break;
			// Any PoisonType other than Green or DarkGreen gets the purple colours.
			default:
				fgEmitterMain.startColor = purpleEffectColor;
				baseEmitterMain.startColor = purpleEffectColor;
				auraEmitterMain.startColor = purpleAuraColor;
				effectCircle.color = purpleOutlineColor;
				shadowSprite.color = purpleShadowColor;
				break;
		}
	}
	private void SetRadius(float radius = 1f) {
		// For example, radius 1.5 gives localScale 3 and a transform scale of (3, 3, 1). A child
		// whose stored rate is 10 then emits 30 per second.
		localScale = radius * 2f;
		transform.localScale = new Vector3(localScale, localScale, 1f);
		for (int i = 0; i < emissionMods.Length; i++) {
			emissionMods[i].rateOverTime = new MinMaxCurve(
				startEmissionRates[i] * localScale,
				startEmissionRates[i] * localScale);
		}
	}


	void Awake() {
		particleSystems = GetComponentsInChildren<ParticleSystem>();
		emissionMods = new EmissionModule[particleSystems.Length];
		startEmissionRates = new float[particleSystems.Length];
		for (int i = 0; i < particleSystems.Length; i++) {
			emissionMods[i] = particleSystems[i].emission;
			// constantMax is read, so a rate set as a random range is reduced to its upper value.
			startEmissionRates[i] = emissionMods[i].rateOverTime.constantMax;
		}

		fgEmitterMain = fgEmitter.main;
		auraEmitterMain = auraEmitter.main;
		baseEmitterMain = baseEmitter.main;

		baseParticles = new Particle[(int)baseEmitter.main.maxParticles];
		fgParticles = new Particle[(int)fgEmitter.main.maxParticles];
	}

	public void Play(Vector3 position, float radius = 1f, PoisonType pType = PoisonType.Green) {
		SetRadius(radius);
		SetColor(pType);

		transform.position = position;
		shadowSprite.enabled = true;
		effectCircle.enabled = true;

		for (int i = 0; i < particleSystems.Length; i++) {
			emissionMods[i].enabled = true;
			particleSystems[i].Play();
		}
		// Radius 1 gives localScale 2 and so 8 base particles. The int cast truncates, so radius
		// 0.1 gives 0.8, which becomes 0.
		baseEmitter.Emit((int)(4f * localScale));
	}
	public void Stop() {
		if (gameObject != null) {
			shadowSprite.enabled = false;
			effectCircle.enabled = false;

			// Make all current particles fade away faster
			int baseParticleCount = baseEmitter.GetParticles(baseParticles);
			for (int i = 0; i < baseParticleCount; i++) {
				// Every live particle is set to exactly 0.66 remaining, which also extends any
				// particle that had less time left.
				baseParticles[i].remainingLifetime = 0.66f;
			}
			baseEmitter.SetParticles(baseParticles, baseParticleCount);

			int fgParticleCount = fgEmitter.GetParticles(fgParticles);
			for (int i = 0; i < fgParticleCount; i++) {
				fgParticles[i].remainingLifetime = 0.66f;
			}
			fgEmitter.SetParticles(fgParticles, fgParticleCount);

			// Aura particles are removed at once instead of fading.
			auraEmitter.Clear();

			// Stop emitting more particles
			for (int i = 0; i < particleSystems.Length; i++) {
				emissionMods[i].enabled = false;
				particleSystems[i].Stop();
			}

			// Destroy self
			if (destroyOnDisable) {
				// The object is destroyed only when destroyOnDisable is set, after destroyDelay (0
				// by default).
				Destroy(gameObject, destroyDelay);
			}
		}
	}
}
