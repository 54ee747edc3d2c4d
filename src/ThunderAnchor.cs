using UnityEngine;

/// <summary>
/// Anchor of lightning thrown in an arc. It lands with a lightning burst, then stays tethered to
/// its thrower (parentTrans): every hitInterval the tether strikes everything between them, until
/// tetherDuration is over, the thrower is down or out of maxTetherRange. Empowered anchors burst
/// wider and hold longer.
/// </summary>
public class ThunderAnchor : ThrownItem
{
	private static GameObject prefab;
	public static GameObject Prefab
	{
		get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/ThrownItems/ThunderAnchor.prefab")); }
	}

	/// <summary>
	/// Moves the landing point off the aimed one.
	/// </summary>
	[HideInInspector]
	public Vector2 positionOffset;
	[HideInInspector]
	public bool isEmpowered;

	public float burstScale = 1.75f;
	public float empoweredBurstScale = 2.5f;
	public float tetherDuration = 3f;
	public float empoweredTetherDuration = 5f;
	public float hitInterval = 0.25f;
	public float tetherWidth = 0.75f;
	public float maxTetherRange = 12f;

	private Attack attack;
	private BoxCollider2D attackCollider;
	private Transform parentTrans;
	private Health parentHealth;
	private string skillCategory = string.Empty;
	private string skillID = string.Empty;
	private int skillLevel = 1;
	private int tetherStopwatchID = -1;
	private bool tethered;
	private bool finished;

	public override void Awake()
	{
		base.Awake();
		attack = GetComponentInChildren<Attack>();
		attackCollider = attack.GetComponent<BoxCollider2D>();
		attackCollider.enabled = false;
	}

	public void SetSkillInfo(Transform givenParentTrans, Health givenParentHealth, string givenCategory, string givenID, int givenLevel)
	{
		parentTrans = givenParentTrans;
		parentHealth = givenParentHealth;
		skillCategory = givenCategory;
		skillID = givenID;
		skillLevel = givenLevel;
		attack.SetAttackInfo(givenCategory, givenID, givenLevel);
	}

	public override void ThrowToTargetVector(Vector2 givenPosition)
	{
		base.ThrowToTargetVector(givenPosition);
		// Shifted after the throw starts, as the flight lerps toward targetPosition every step.
		targetPosition += positionOffset;
	}

	public override void OnLanding()
	{
		base.OnLanding();

		LightningBurst.CreateBurst(transform.position, skillCategory, skillID, skillLevel, isEmpowered ? empoweredBurstScale : burstScale);
		PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(4, transform.position);
		SoundManager.PlayAudioWithDistance("ThunderClap", transform.position);
		CameraController.ShakeCamera(0.5f);

		tethered = true;
		float duration = isEmpowered ? empoweredTetherDuration : tetherDuration;
		tetherStopwatchID = ChaosStopwatch.Begin(0, true, hitInterval, Mathf.CeilToInt(duration / hitInterval));
	}

	public override void FixedUpdate()
	{
		base.FixedUpdate();
		if (!tethered || finished)
		{
			return;
		}

		if (parentTrans == null || (parentHealth != null && parentHealth.CurrentHealthValue <= 0)
			|| Vector2.Distance(transform.position, parentTrans.position) > maxTetherRange)
		{
			Finish();
			return;
		}

		PlaceTether();
		switch (ChaosStopwatch.CheckInterval(tetherStopwatchID))
		{
			case StopwatchState.Running:
				attackCollider.enabled = false;
				break;
			case StopwatchState.Ready:
				attackCollider.enabled = true;
				PoolManager.GetPoolItem<SectionedTrailEmitter>("LightningLine").Emit(transform.position, parentTrans.position);
				break;
			case StopwatchState.Done:
				Finish();
				break;
		}
	}

	/// <summary>
	/// Lays the attack box along the tether, from the anchor to its thrower.
	/// </summary>
	private void PlaceTether()
	{
		Vector2 startPosition = transform.position;
		Vector2 tetherVector = (Vector2)parentTrans.position - startPosition;
		attack.transform.position = startPosition + tetherVector * 0.5f;
		if (tetherVector != Vector2.zero)
		{
			attack.transform.rotation = Globals.GetRotationQuaternion(tetherVector.normalized);
		}
		attackCollider.offset = Vector2.zero;
		attackCollider.size = new Vector2(tetherWidth, Mathf.Max(tetherVector.magnitude, tetherWidth));
	}

	private void Finish()
	{
		finished = true;
		ChaosStopwatch.Stop(tetherStopwatchID);
		attackCollider.enabled = false;
		PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(2, transform.position);
		SoundManager.PlayAudioWithDistance("BallLightningEnd", transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
		Destroy(gameObject, 0.25f);
	}
}
