/*
 * Adds water visuals and sound to a Beam. A particle box is stretched along the beam's current
 * length, ten streak effects fire at the tip, a pooled water-drop emitter plays, and one loop clip
 * keeps sounding. PlayOnReadyEffect cycles the streaks and jitters the thickness, and LateUpdate
 * resizes the particle shape every frame. StopBeam detaches the particle system so its final burst
 * can play out after the beam stops.
 */
using UnityEngine;

public class AquaBeam : Beam 
{
	#region Properties
	private static GameObject prefab;
	public static GameObject Prefab { get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/AquaBeam.prefab")); } }
	#endregion

	#region HiddenFields
	private ParticleEffect pEffect;
	private ParticleSystem pSys;
	private ParticleSystem.ShapeModule pSysShapeMod;
	private ParticleSystem.EmissionModule pSysEmMod;
	private static AudioSource beamAudioSource;
	#endregion

	#region WaterProjectiles

	private WaterStreakEffect[] waterStreakEffects;
	private int waterStreakIndex;
	private WaterDropEmitter waterDropEffect;
	#endregion

	#region PrivateFields

	float ogBeamThickness = 1.0f;
	int waterStreakCount = 10;
	ParticleSystemOverride waterDropOverride = new ParticleSystemOverride() { startSpeed = 18.0f, radius = 0.50f };

	#endregion

	#region Methods
	public override void Awake()
	{
		base.Awake();

		Transform waterDropEmitterTransform = transform.Find("WaterDropEmitter");
		pEffect = waterDropEmitterTransform.GetComponent<ParticleEffect>();
		pSys = waterDropEmitterTransform.GetComponent<ParticleSystem>();
		// Both modules are handles into pSys, so the writes made to them in LateUpdate change the
		// live particle system.
		pSysShapeMod = pSys.shape;
		pSysEmMod = pSys.emission;

		waterStreakEffects = new WaterStreakEffect[waterStreakCount];
		for (int i = 0; i < waterStreakCount; i++)
		{
			waterStreakEffects[i] = Globals.ChaosInst<WaterStreakEffect>(WaterStreakEffect.Prefab, transform);
			waterStreakEffects [i].transform.localPosition = Vector3.zero;
			waterStreakEffects [i].transform.localEulerAngles = Vector3.zero;
			waterStreakEffects [i].moveSpeed = travelSpeed * 0.75f;
		}
	}

	// Use this for initialization
	public override void Start()
	{
		base.Start();
		
		anim.Play("Active", -1, 0.0f);
		SoundManager.PlayAudioWithDistance("AquaBeamStart", originTrans:transform);

		// Recorded after base.Start so that later jitter is always measured from this value.
		ogBeamThickness = beamThickness;
		pEffect.Play();

		for (int i = 0; i < waterStreakCount; i++)
		{
			waterStreakEffects [i].Initialize(beamTipTrans);
			waterStreakEffects [i].transform.localScale = widthScaleVec;
		}

		waterDropEffect = PoolManager.GetPoolItem<WaterDropEmitter>();
		waterDropEffect.Emit(14, transform.position, WaterDropEmitter.LargeWaterExplosionOverride);
		waterDropEffect.Play(40.0f, transform.position, waterDropOverride);

	}
	public override void Update()
	{
		// beamAudioSource is static, so all AquaBeams share one loop. It is restarted whenever it
		// has ended or was never started.
		if (beamAudioSource == null || !beamAudioSource.isPlaying)
		{
			beamAudioSource = SoundManager.PlayAudioWithDistance("AquaBeamLoop", originTrans:transform);
		}
	}
	public override void PlayOnReadyEffect()
	{
		waterStreakEffects[waterStreakIndex].Initialize(beamTipTrans);
		// Round-robin over the ten streaks: index 9 wraps back to 0.
		waterStreakIndex++;
		if (waterStreakIndex >= waterStreakCount)
		{
			waterStreakIndex = 0;
		}

		// Jitters around the thickness recorded in Start. With 1.0 the result falls between 0.875
		// and 1.125, so repeated calls never drift.
		beamThickness = ogBeamThickness + (UnityEngine.Random.Range(0.000f, 0.125f) * (UnityEngine.Random.value > 0.5f ? -1 : 1));
	}

	void LateUpdate()
	{
		// With currentRange 5, this emits 60 particles per second from a box 5 units tall. Its
		// center sits at y 2.5, so the box spans from the beam origin to the tip.
		pSysEmMod.rateOverTime = 12 * currentRange;
		pSysShapeMod.box = new Vector3(beamThickness, currentRange);
		pSys.transform.localPosition = new Vector2(0, currentRange * 0.5f);
	}
	public override void StopBeam()
	{
		base.StopBeam();

		if (beamAudioSource != null && beamAudioSource.isPlaying)
		{
			beamAudioSource.Stop();
		}
		for (int i = 0; i < waterStreakCount; i++)
		{
			waterStreakEffects [i].Disable();
		}
		if (waterDropEffect != null)
		{
			waterDropEffect.Stop();
		}

		pSys.Stop();
		// Unparenting keeps the system when the beam object goes away; it destroys itself 1 second
		// later. The final burst scales with range, giving 25 particles at range 5.
		pSys.transform.SetParent(null);
		pSys.Emit((int)(5 * currentRange));
		Destroy(pSys.gameObject, 1.0f);
	}

	void OnDestroy()
	{
		if (waterDropEffect != null)
		{
			waterDropEffect.Stop();
		}
		if (pEffect != null)
		{
			pEffect.Stop();
		}
		if (pSys != null)
		{
			pSys.Stop();
		}
	}
	#endregion
}
