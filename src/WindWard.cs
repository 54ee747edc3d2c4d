/*
 * Air ward that adds wind effects around the base Ward's lifecycle. Start widens the particle ring
 * when empowered, spawns a wind burst one unit up, emits vortex, twirl and dust effects and plays
 * two sounds, then runs the base Start. FixedUpdate keeps a looping wind sound alive until
 * destruction is queued. DestroyWard silences it and plays closing effects before the base
 * teardown.
 */
using UnityEngine;

public class WindWard : Ward {
	static GameObject prefab;
	public static GameObject Prefab {
		get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/WindWard.prefab")); }
	}

	ParticleSystem partSys;
	ParticleSystem.ShapeModule partSysShape;
	public ParticleSystem particleEffect;
	AudioSource loopAudio;

	public override void Awake() {
		base.Awake();
		element = ElementType.Air;
		partSys = transform.Find("LinePartSys").GetComponent<ParticleSystem>();
	}

	public override void Start() {
		if (isEmpowered) {
			// The shape module is a handle on the live system, so setting its radius changes the
			// emitter directly.
			partSysShape = partSys.shape;
			partSysShape.radius = 4.0F;
		}

		var windBurstPos = transform.position + Vector3.up;
		// The burst takes the ward's skill category and a larger scale when empowered, with its
		// own particles turned off since the ward emits its own effects.
		WindBurst.CreateBurst(
			windBurstPos,
			attack.atkInfo.skillCategory,
			WindBurst.standardSkillID,
			1,
			(isEmpowered) ? 4.0F : 3.0F).emitParticles = false;

		PoolManager.GetPoolItem<ParticleEffect>("AirSpinnerBurst").Emit(
			1, windBurstPos, ParticleEffectOverrides.StartSize6);
		// Three vortices at random rotations: one up to 360/11 degrees, one between 180 and 240,
		// and one anywhere.
		PoolManager.GetPoolItem<ParticleEffect>("AirVortex").Emit(
			1, windBurstPos, localEulerAngles:new Vector3(0.0F, 0.0F, Random.Range(0.0F, 360.0F/11.0F)));
		PoolManager.GetPoolItem<ParticleEffect>("AirVortex").Emit(
			1, windBurstPos, localEulerAngles:new Vector3(0.0F, 0.0F, Random.Range(540.0F/3.0F, 720.0F/3.0F)));
		PoolManager.GetPoolItem<ParticleEffect>("AirVortex").Emit(
			1, windBurstPos, localEulerAngles:new Vector3(0.0F, 0.0F, Random.Range(0.0F, 360.0F)));
		PoolManager.GetPoolItem<ParticleEffect>("WindTwirlEffect").Emit(
			1, this.transform.position);

		PoolManager.GetPoolItem<DustEmitter>().EmitCircle(
			150, 2.0F, -8.0F, -1.0F, this.transform.position);

		SoundManager.PlayAudioWithDistance("WindCircle", transform.position,
			overridePitch:SoundManager.StandardPitchRange);
		SoundManager.PlayAudioWithDistance("StandardHeavySwing", transform.position,
			overridePitch:SoundManager.StandardPitchRange);
		
		// The base Start runs only after all effects are emitted.
		base.Start();
	}

	public override void FixedUpdate() {
		if (!destroyQueued) {
			// The returned source is kept so the next step reuses it and DestroyWard can stop it.
			loopAudio = SoundManager.PlayIfNotPlaying("ColdWind", loopAudio, transform, useStdPitchOverride:false);
		}

		base.FixedUpdate();
	}

	public override void DestroyWard() {
		particleEffect.Stop();
		if (loopAudio != null) {
			loopAudio.Stop();
		}
		
		SoundManager.PlayAudioWithDistance("TornadoEnd", transform.position,
			overridePitch:Random.Range(0.8F, 0.9F));
		
		PoolManager.GetPoolItem<ParticleEffect>("SpinningAirBurst").Emit(
			1, this.transform.position+Vector3.up, ParticleEffectOverrides.FlipX);

		base.DestroyWard();
	}

	public override void OnPulseActivate() {
	}
}
