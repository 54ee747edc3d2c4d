using UnityEngine;

/// <summary>
/// Ball of lightning charged while held: it grows with currentCharge / maxCharge and cannot hit
/// until released. Once released it flies faster the more it was charged, hits harder, and bursts
/// on impact with a lightning burst sized by its charge (the ultimate adds a strike).
/// </summary>
public class BallLightning : Projectile
{
	private static GameObject prefab;
	public static GameObject Prefab
	{
		get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/BallLightning.prefab")); }
	}

	[HideInInspector]
	public bool released;
	[HideInInspector]
	public bool isUltimate;
	[HideInInspector]
	public int maxCharge = 10;
	[HideInInspector]
	public int currentCharge = 5;
	/// <summary>
	/// Fraction of full charge, 0 to 1; frozen on release.
	/// </summary>
	[HideInInspector]
	public float chargeProgress;

	private Vector3 spriteMin = new Vector3(0.5f, 0.5f, 1f);
	private Vector3 spriteMax = Vector3.one;
	private Collider2D[] colliders;
	private int baseDamage;
	private bool releaseVarsSet;
	private bool burstCreated;

	private float LerpValue
	{
		get { return maxCharge > 0 ? Mathf.Clamp01((float)currentCharge / maxCharge) : 1f; }
	}

	public override void Awake()
	{
		base.Awake();
		colliders = GetComponentsInChildren<Collider2D>();
		// A charging ball cannot hit anything.
		EnableColliders(false);
	}

	public override void Start()
	{
		base.Start();
		baseDamage = calculatedDamage;
	}

	private void EnableColliders(bool status)
	{
		for (int i = 0; i < colliders.Length; i++)
		{
			colliders[i].enabled = status;
		}
	}

	public override void Update()
	{
		if (!released)
		{
			chargeProgress = LerpValue;
			projectileSprite.transform.localScale = Vector3.Lerp(spriteMin, spriteMax, chargeProgress);
			moveSpeed = Mathf.Lerp(12f, 20f, chargeProgress);
			return;
		}

		if (!releaseVarsSet)
		{
			releaseVarsSet = true;
			chargeProgress = LerpValue;
			EnableColliders(true);
			// Damage follows the charge: half a charge hits for half, a full one for all.
			attackBox.damageModifier = chargeProgress;
			calculatedDamage = Mathf.CeilToInt(baseDamage * chargeProgress);
			RefreshFlightTime();
		}

		base.Update();
	}

	public override void ResetProjectile()
	{
		if (released && !burstCreated)
		{
			burstCreated = true;
			LightningBurst.CreateBurst(transform.position, attackBox.atkInfo, Mathf.Lerp(1f, 2.5f, chargeProgress));
			if (isUltimate)
			{
				Globals.ChaosInst<LightningStrike>(LightningStrike.Prefab, null, transform.position).attack.SetAttackInfo(attackBox.atkInfo);
			}
			CameraController.ShakeCamera(0.5f * chargeProgress);
		}
		base.ResetProjectile();
	}
}
