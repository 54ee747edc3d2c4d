using UnityEngine;

/// <summary>
/// Wind sword thrown as a boomerang: it flies out, bending to one side when useArc is set (more
/// with a larger arcBias), then comes back to parentTrans. An empowered sword lets out a gust
/// where it hits, at most once per empoweredStopwatch delay (shared by a whole volley).
/// </summary>
public class SwordThrowProjectile : Projectile
{
	private static GameObject prefab;
	public static GameObject Prefab
	{
		get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/SwordThrow.prefab")); }
	}

	[HideInInspector]
	public Transform parentTrans;
	[HideInInspector]
	public bool isEmpowered;
	[HideInInspector]
	public bool useArc;
	[HideInInspector]
	public bool positiveArc = true;
	[HideInInspector]
	public float arcBias;
	[HideInInspector]
	public ChaosQuickStopwatch empoweredStopwatch = new ChaosQuickStopwatch(0.25f);

	/// <summary>
	/// Turn rate in degrees per second at an arcBias of 1.
	/// </summary>
	public float arcTurnRate = 180f;
	public float gustScale = 1.5f;

	public override void Awake()
	{
		base.Awake();
		boomerang = true;
	}

	public override void FixedUpdate()
	{
		if (useArc && !boomerangReturning && moveVector != Vector2.zero)
		{
			// Bends the flight a little each step, clockwise or anticlockwise.
			float turn = (positiveArc ? 1f : -1f) * arcBias * arcTurnRate * Time.fixedDeltaTime * Mathf.Deg2Rad;
			float cos = Mathf.Cos(turn);
			float sin = Mathf.Sin(turn);
			moveVector = new Vector2(moveVector.x * cos - moveVector.y * sin, moveVector.x * sin + moveVector.y * cos);
			isPointedAtMoveVector = false;
		}
		base.FixedUpdate();
	}

	public override void HandleBoomerang()
	{
		if (parentTrans != null)
		{
			moveVector = ((Vector2)(parentTrans.position - transform.position)).normalized;
		}
		else
		{
			base.HandleBoomerang();
		}
	}

	public override void HandleCollision(Collider2D other)
	{
		// Only hits on entities make a gust, not walls or clashing projectiles.
		if (isEmpowered && !empoweredStopwatch.IsRunning && other.transform.parent != null
			&& other.GetComponentInParent<Entity>() != null && !IsParentObject(other.gameObject))
		{
			empoweredStopwatch.IsRunning = true;
			WindBurst.CreateBurst(other.transform.position, attackBox.atkInfo, gustScale);
		}
		base.HandleCollision(other);
	}
}
