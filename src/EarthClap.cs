/*
 * Runs an earth hand attack from spawn to its pellet burst. Start plays rock-forming particles on
 * the four hand sections, with durations from 15 to 30. OnImpact shows the impact effects and
 * starts a stopwatch of explodeTime. Update polls that stopwatch and then calls PelletExplosion,
 * which fires pelletCount pellets around the impact point and destroys the object. OnDestroy then
 * scatters debris at each section's position.
 */
using System;
using UnityEngine;

public class EarthClap : MonoBehaviour
{
	/// <summary>
	/// Loaded once through Prefab and shared by every instance.
	/// </summary>
	private static GameObject prefab;

	[HideInInspector]
	public Animator anim;

	[HideInInspector]
	public Attack attack;

	private Transform sec0Trans;

	private Transform sec1Trans;

	private Transform sec2Trans;

	private Transform tipTrans;

	private ParticleSystemOverride pSysSettings;

	private Transform impactTrans;

	/// <summary>
	/// Delay between OnImpact and PelletExplosion, and also the duration passed to the casting
	/// circle.
	/// </summary>
	[HideInInspector]
	public float explodeTime = 0.5f;

	private int explodeStopwatchID;

	/// <summary>
	/// Set only by OnImpact, so Update never checks the stopwatch before it has been started.
	/// </summary>
	private bool explodeQueued;

	/// <summary>
	/// Passed as the count to GetCirclePositionVector, with indexes 0 to 15 giving each pellet's
	/// direction.
	/// </summary>
	private int pelletCount = 16;

	private Vector2 explodePosition;

	/// <summary>
	/// Holds only the pellet being set up in CreateEarthPellet.
	/// </summary>
	private EarthPellet currentEP;

	public static GameObject Prefab
	{
		get
		{
			if (prefab != null)
			{
				return prefab;
			}
			return prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/EarthClap.prefab");
		}
	}

	private void Awake()
	{
		sec0Trans = base.transform.Find("LeftHand/Section0Sprite");
		sec1Trans = base.transform.Find("LeftHand/Section1Sprite");
		sec2Trans = base.transform.Find("LeftHand/Section2Sprite");
		tipTrans = base.transform.Find("LeftHand/TipSprite");
		anim = GetComponent<Animator>();
		attack = base.transform.Find("LeftHand/LeftAttackBox").GetComponent<Attack>();
		// One override object shared by all four RockFormEffect plays in Start.
		pSysSettings = new ParticleSystemOverride();
		pSysSettings.startSpeed = -18f;
		pSysSettings.radius = 4f;
		pSysSettings.startLifetime = 0.25f;
		impactTrans = base.transform.Find("LeftHand/ImpactLocation");
	}

	private void Start()
	{
		PoolManager.GetPoolItem<ParticleEffect>("RockFormEffect").Play(15f, null, pSysSettings, 0.35f, sec0Trans);
		PoolManager.GetPoolItem<ParticleEffect>("RockFormEffect").Play(20f, null, pSysSettings, 0.35f, sec1Trans);
		PoolManager.GetPoolItem<ParticleEffect>("RockFormEffect").Play(25f, null, pSysSettings, 0.35f, sec2Trans);
		PoolManager.GetPoolItem<ParticleEffect>("RockFormEffect").Play(30f, null, pSysSettings, 0.35f, tipTrans);
	}

	private void Update()
	{
		if (explodeQueued && ChaosStopwatch.Check(explodeStopwatchID))
		{
			PelletExplosion();
		}
	}

	/// <summary>
	/// Reads the attack found in Awake, so it must be called after Awake has run.
	/// </summary>
	public void SetAttack(string skillCat, string skillID, Vector2 kbOverride)
	{
		attack.SetAttackInfo(skillCat, skillID);
		attack.knockbackOverwriteVector = kbOverride;
	}

	public void OnDestroy()
	{
		RockDebrisEmitter poolItem = PoolManager.GetPoolItem<RockDebrisEmitter>();
		// If the pool hands back no emitter, the debris is skipped.
		if (!(poolItem == null))
		{
			poolItem.EmitSingle(10, sec0Trans.position);
			poolItem.EmitSingle(10, sec1Trans.position);
			poolItem.EmitSingle(10, sec2Trans.position);
			poolItem.EmitSingle(10, tipTrans.position);
		}
	}

	public void OnImpact()
	{
		PoolManager.GetPoolItem<RockMedDebrisEmitter>().EmitSingle(20, base.transform.position, RockMedDebrisEmitter.CircleExplosionOverride);
		Vector2 impactPosition = impactTrans.position;
		// Cracks are only drawn when no collider lies within 0.25 of the impact point.
		if (Globals.CheckCircle(impactPosition, 0.25f, ChaosCollisions.layerAll))
		{
			PoolManager.GetPoolItem<FloorCrackEffect>().Crack(impactPosition, 0f, 0.75f, 0.5f);
		}
		PoolManager.GetPoolItem<DustEmitter>().EmitCircle(50, 0.25f, 10f, -1f, tipTrans.position);
		PoolManager.GetPoolItem<ParticleEffect>("FloorCraterLarge").Emit(1, impactPosition);
		SoundManager.PlayAudioWithDistance("EarthExplosion", impactPosition, null, 24f, -1f, UnityEngine.Random.Range(0.9f, 1.1f));
		// Update watches this ID, and PelletExplosion runs once it reports done.
		explodeStopwatchID = ChaosStopwatch.Begin(explodeTime);
		explodeQueued = true;
		CastingCirclePool.Spawn("Draw", tipTrans.position, true, tipTrans.gameObject, true, false, 0f, 4f, 4f, CastingCircle.enemyColor, explodeTime);
	}

	public void PelletExplosion()
	{
		// Raised before the pellets are made so that each pellet copies the level 2 attack info.
		attack.ChangeAttackInfoLevel(2);
		explodePosition = impactTrans.position;
		for (int i = 0; i < pelletCount; i++)
		{
			CreateEarthPellet(explodePosition, Globals.GetCirclePositionVector(pelletCount, i));
		}
		PoolManager.GetPoolItem<RockDebrisEmitter>().EmitSingle(50, explodePosition, RockDebrisEmitter.CircleExplosionOverride);
		PoolManager.GetPoolItem<DustEmitter>().EmitCircle(100, 1f, -1f, -1f, explodePosition);
		SoundManager.PlayAudioWithDistance("ShatterStone", explodePosition, null, 24f, -1f, SoundManager.StandardPitchRange);
		CameraController.ShakeCamera(0.4f, false);
		// Destroying the object triggers OnDestroy, which scatters the section debris.
		UnityEngine.Object.Destroy(base.gameObject);
	}

	private void CreateEarthPellet(Vector2 givenLocation, Vector2 givenVector)
	{
		currentEP = Globals.ChaosInst<EarthPellet>(EarthPellet.Prefab, base.transform.parent, givenLocation);
		currentEP.attackBox.SetAttackInfo(attack.atkInfo);
		// Each pellet's knockback matches its flight direction, so targets are pushed outward
		// along its path.
		currentEP.attackBox.knockbackOverwriteVector = givenVector;
		currentEP.moveVector = givenVector;
		currentEP.moveSpeed = 30f;
		currentEP.flyTime = 0.125f;
	}
}
