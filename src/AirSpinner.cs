using UnityEngine;

/// <summary>
/// Whirlwind of the air basic combo. It circles parentTrans at orbitRange, starting from
/// initVector, until its flight time runs out; the final hit's spinner (no initVector) sits on
/// parentTrans and is larger.
/// </summary>
public class AirSpinner : Projectile
{
	private static GameObject prefab;
	public static GameObject Prefab
	{
		get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/AirSpinner.prefab")); }
	}

	[HideInInspector]
	public Transform parentTrans;
	[HideInInspector]
	public Vector2 initVector;
	[HideInInspector]
	public float orbitRange = 1.75f;
	[HideInInspector]
	public bool isFinal;

	/// <summary>
	/// Degrees per second around parentTrans.
	/// </summary>
	public float orbitSpeed = 540f;
	public float finalScale = 1.5f;

	private float currentAngle;
	private Vector2 orbitVector;

	public override void Start()
	{
		base.Start();
		// The spinner is placed every step; it has no velocity of its own.
		updateVelocity = false;
		rigidbody2D.velocity = Vector2.zero;
		rotation = true;
		currentAngle = Mathf.Atan2(initVector.y, initVector.x) * Mathf.Rad2Deg;
		if (isFinal)
		{
			transform.localScale *= finalScale;
		}
		SoundManager.PlayAudioWithDistance("WindCircle", transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
	}

	public override void FixedUpdate()
	{
		base.FixedUpdate();

		if (parentTrans == null)
		{
			return;
		}

		currentAngle += orbitSpeed * Time.fixedDeltaTime;
		orbitVector.x = Mathf.Cos(currentAngle * Mathf.Deg2Rad);
		orbitVector.y = Mathf.Sin(currentAngle * Mathf.Deg2Rad);
		// With no initVector (the final hit) the distance is zero, so it stays on its owner.
		rigidbody2D.MovePosition((Vector2)parentTrans.position + orbitVector * orbitRange * Mathf.Min(1f, initVector.magnitude));
	}

	public override void ResetProjectile()
	{
		PoolManager.GetPoolItem<DustEmitter>().EmitCircle(15, 0.05f, -1f, -1f, transform.position);
		base.ResetProjectile();
	}
}
