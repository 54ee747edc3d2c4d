/*
 * Elemental burst with a wind particle blast: after the base setup it sizes its particles from
 * scaleValue and can emit a one-off batch. The static CreateBurst overloads load the shared prefab
 * and return the result typed as WindBurst.
 */
using UnityEngine;

public class WindBurst : ElementalBurst {
	static GameObject prefab;
	public static GameObject Prefab {
		get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/WindBurst.prefab")); }
	}

	public const string standardSkillID = "WindBurst";
	const float standardScaleValue = 2.0F;
	ParticleSystem partSys;
	ParticleSystem.MainModule mainMod;

	public bool emitParticles = true;

	public override void Awake() {
		base.Awake();
		partSys = transform.Find("BlastEmitter").GetComponent<ParticleSystem>();
		mainMod = partSys.main;
	}

	public override void Start() {
		base.Start();
		// Scale 2 gives a start size of 6 and, below, ceil(1.5) = 2 particles.
		mainMod.startSize = scaleValue * 3.0F;
		// emitParticles only matters if it is set before Start runs, as WindWard does right after
		// CreateBurst.
		if (emitParticles) {
			partSys.Emit(Mathf.CeilToInt(scaleValue*0.75F));
		}
	}

	/// <summary>
	/// Hides the base overloads so callers get the wind prefab and a default scale of 2 without
	/// passing a prefab.
	/// </summary>
	public new static WindBurst CreateBurst(Vector3 givenPosition, string skillCategory = "", string skillID = "", int skillLevel = 1, float givenScale = standardScaleValue) {
		return (WindBurst)CreateBurst(Prefab, givenPosition, skillCategory, skillID, skillLevel, givenScale);
	}

	public new static WindBurst CreateBurst(Vector3 givenPosition, AttackInfo givenAtkInfo, float givenScale = standardScaleValue) {
		return (WindBurst)CreateBurst(Prefab, givenPosition, givenAtkInfo, givenScale);
	}
}
