using UnityEngine;

/// <summary>
/// Orb that aims along targetVector for targetTime seconds (showing a target line unless
/// hideTargetLine), then fires a chaos beam that runs to the first wall and hits in intervals for
/// attackDuration. The first real hit restarts the timer with maxHitCount intervals, as ChaosPillar
/// does.
/// </summary>
public class ChaosBeamOrb : MonoBehaviour
{
	private static GameObject prefab = null;
	public static GameObject Prefab { get { return prefab == null ? prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/ChaosBeamOrb.prefab") : prefab; } }

	[HideInInspector]
	public float targetTime = 1f;
	[HideInInspector]
	public Vector2 targetVector = Vector2.up;
	[HideInInspector]
	public bool hideTargetLine;
	public float attackDuration = 1f;
	public float hitInterval = 0.125f;
	public int maxHitCount = 6;
	public float beamWidth = 1f;
	public float maxRange = 24f;

	/// <summary>
	/// Told of every entity the beam hits.
	/// </summary>
	public Attack.EntityCollisionEventHandler BeamHitHandler;

	[HideInInspector]
	public Attack attack;
	private BoxCollider2D attackCollider;
	private TargetLine targetLine;
	private SpriteRenderer beamSprite;

	private int targetStopwatchID = -1;
	private int hitStopwatchID = -1;
	private bool beamFired;
	private bool beamStopped;
	private bool targetHit;
	private float currentRange;
	private Vector2 atkSizeVector;
	private Vector2 atkOffsetVector;

	private void Awake()
	{
		attack = GetComponentInChildren<Attack>();
		attackCollider = attack.GetComponent<BoxCollider2D>();
		attack.entityCollisionEventHandlers -= OnTargetHit;
		attack.entityCollisionEventHandlers += OnTargetHit;
		attackCollider.enabled = false;
		targetLine = GetComponentInChildren<TargetLine>();
		Transform beamSpriteTrans = transform.Find("BeamSprite");
		if (beamSpriteTrans != null)
		{
			beamSprite = beamSpriteTrans.GetComponent<SpriteRenderer>();
			beamSprite.enabled = false;
		}
	}

	private void Start()
	{
		targetVector = targetVector == Vector2.zero ? Vector2.up : targetVector.normalized;
		targetStopwatchID = ChaosStopwatch.Begin(targetTime);

		if (targetLine != null)
		{
			targetLine.aimVector = targetVector;
			targetLine.IsVisible(!hideTargetLine);
		}

		PoolManager.GetPoolItem<ParticleEffect>("ChaosBlobChargeEffect").Play(20, transform.position, null, targetTime * 0.3f, null, default, 0.15f);
		SoundManager.PlayAudioWithDistance("ChaosLightningCrackle", transform.position, null, 24, -1, Random.Range(0.8f, 1.2f));
	}

	private void Update()
	{
		if (!beamFired && !beamStopped && ChaosStopwatch.Check(targetStopwatchID))
		{
			FireBeam();
		}
	}

	private void FixedUpdate()
	{
		if (!beamFired || beamStopped)
		{
			return;
		}

		UpdateRange();
		switch (ChaosStopwatch.CheckInterval(hitStopwatchID))
		{
			case StopwatchState.Running:
				attackCollider.enabled = false;
				break;
			case StopwatchState.Ready:
				attackCollider.enabled = true;
				break;
			case StopwatchState.Done:
				StopBeam();
				break;
		}
	}

	public void SetSkillInfo(string skillCategory, string skillID, int skillLevel = 1, bool isUltimate = false)
	{
		attack.SetAttackInfo(skillCategory, skillID, skillLevel, isUltimate);
	}

	private void FireBeam()
	{
		beamFired = true;
		if (targetLine != null)
		{
			targetLine.IsVisible(false);
		}
		if (beamSprite != null)
		{
			beamSprite.enabled = true;
		}

		attack.knockbackOverwriteVector = targetVector;
		// Interval count rounds up, e.g. 1 / 0.125 gives 8 hits.
		hitStopwatchID = ChaosStopwatch.Begin(0, true, hitInterval, Mathf.CeilToInt(attackDuration / hitInterval));
		UpdateRange();

		CameraController.ShakeCamera(0.5f);
		SoundManager.PlayAudioWithDistance("ChaosBeamStart", transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
	}

	/// <summary>
	/// Lays the attack box along targetVector from the orb to the first upper wall or obstacle.
	/// </summary>
	private void UpdateRange()
	{
		Vector2 currentPosition = transform.position;
		Vector2 endPosition = Globals.GetLinecastVector(currentPosition, currentPosition + targetVector * maxRange, ChaosCollisions.layerUpperWallAndObst);
		currentRange = Vector2.Distance(currentPosition, endPosition);

		attack.transform.rotation = Globals.GetRotationQuaternion(targetVector);
		atkSizeVector.x = beamWidth;
		atkSizeVector.y = currentRange;
		attackCollider.size = atkSizeVector;
		atkOffsetVector.y = currentRange * 0.5f;
		attackCollider.offset = atkOffsetVector;

		if (beamSprite != null)
		{
			beamSprite.transform.rotation = attack.transform.rotation;
			beamSprite.transform.localScale = new Vector3(beamWidth * 0.5f, currentRange * 16f, 1f);
		}
	}

	private void OnTargetHit(Entity givenEnt)
	{
		if (BeamHitHandler != null)
		{
			BeamHitHandler(givenEnt);
		}
		// Only the first non-destructible hit restarts the timer.
		if (targetHit || givenEnt == null || givenEnt is Destructible || beamStopped)
		{
			return;
		}
		targetHit = true;
		hitStopwatchID = ChaosStopwatch.Begin(0, true, hitInterval, maxHitCount);
	}

	/// <summary>
	/// Ends the beam, or keeps an orb still aiming from ever firing.
	/// </summary>
	public void StopBeam()
	{
		if (beamStopped)
		{
			return;
		}
		beamStopped = true;
		ChaosStopwatch.Stop(beamFired ? hitStopwatchID : targetStopwatchID);
		attackCollider.enabled = false;
		if (targetLine != null)
		{
			targetLine.IsVisible(false);
		}
		if (beamSprite != null)
		{
			beamSprite.enabled = false;
		}
		PoolManager.GetPoolItem<ParticleEffect>("ChaosLightningBurst").Emit(4, transform.position);
		Destroy(gameObject, 0.5f);
	}
}
