using UnityEngine;

/// <summary>
/// Poison bolas: while held it spins up to maxRotation turns per second and cannot hit; once
/// released it flies as a normal projectile and leaves a poison cloud where it ends. Empowered
/// bolas hit at level 2 and leave a wider cloud.
/// </summary>
public class PoisonBolasProjectile : Projectile
{
	private static GameObject prefab;
	public static GameObject Prefab
	{
		get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/PoisonBolas.prefab")); }
	}

	[HideInInspector]
	public bool isEmpowered;
	/// <summary>
	/// Spin speed reached while held, in turns per second.
	/// </summary>
	[HideInInspector]
	public float maxRotation = 2f;
	[HideInInspector]
	public PoisonType poisonType = PoisonType.Green;

	public float cloudRadius = 1f;
	public float empoweredCloudRadius = 2f;
	public float cloudDuration = 1.5f;

	private bool released;
	private float currentRotation;
	private Collider2D attackCollider;

	public override void Awake()
	{
		base.Awake();
		attackCollider = attackBox.GetComponent<Collider2D>();
	}

	public override void Start()
	{
		base.Start();
		rotation = true;
		currentRotation = 0f;
		// A held bolas is harmless; ReleaseBolas arms it.
		attackCollider.enabled = released;
	}

	public override void Update()
	{
		// Spins up over one second to maxRotation, then holds it.
		currentRotation = Mathf.MoveTowards(currentRotation, maxRotation, maxRotation * Time.deltaTime);
		rotationVector = new Vector3(0f, 0f, currentRotation * 360f);

		if (released || flagForReset)
		{
			base.Update();
		}
		else
		{
			RefreshFlightTime();
		}
	}

	/// <summary>
	/// Arms and lets go of the bolas; the caller has already given it its moveVector.
	/// </summary>
	public void ReleaseBolas()
	{
		released = true;
		attackCollider.enabled = true;
		currentRotation = maxRotation;
		if (isEmpowered)
		{
			attackBox.ChangeAttackInfoLevel(2);
			UpdateCalculatedDamage();
		}
		RefreshFlightTime();
		SoundManager.PlayAudioWithDistance("Spin", transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
	}

	public override void ResetProjectile()
	{
		// A bolas dropped before release leaves no cloud.
		if (released)
		{
			PoisonCircle cloud = PoolManager.GetPoolItem<PoisonCircle>();
			cloud.Play(transform.position, isEmpowered ? empoweredCloudRadius : cloudRadius, poisonType);
			cloud.Invoke("Stop", cloudDuration);
			SoundManager.PlayAudioWithDistance("ExplosionPop", transform.position, null, 24, -1, 1, false);
		}
		released = false;
		base.ResetProjectile();
	}
}
