using UnityEngine;

/// <summary>
/// Moves its object: walking on input, along moveVector, toward a target, dashing along dashVector
/// and orbiting a point. Speeds come from the stats (a speed argument of 0 or less means "use the
/// stat"). With a Rigidbody2D the velocity is set on it; without one the velocity is applied to the
/// transform each physics step.
/// </summary>
public class Movement : MonoBehaviour
{
	// distance under which a target counts as reached
	private const float arrivalTolerance = 0.01f;

	public SyncedNumVarStat moveSpeedStat = new SyncedNumVarStat(4f);
	public SyncedNumVarStat dashSpeedStat = new SyncedNumVarStat(24f);
	public SyncedNumVarStat dashDurationStat = new SyncedNumVarStat(0.125f);

	// direction of the current or last move
	public Vector2 moveVector;

	// dash direction and remaining dash time; a dash started with no time left uses dashDurationStat
	public Vector2 dashVector;
	public float dashTimer;

	// orbit settings: angular speed in radians per second, and the unit vector from the centre
	public bool orbit = true;
	public float orbitRadius = 1f;
	public float orbitSpeed = 4f;
	public bool orbitClockwise;
	[HideInInspector]
	public Vector2 orbitVector;

	// per-direction locks (co-op camera bounds)
	public bool preventUpMovement;
	public bool preventDownMovement;
	public bool preventLeftMovement;
	public bool preventRightMovement;

	private Rigidbody2D body;
	private Entity entity;
	// fetched on first use, since other components may move this one before it wakes
	private Rigidbody2D Body => body != null ? body : (body = GetComponent<Rigidbody2D>());
	private Vector2 velocity;
	private bool dashing;
	private float orbitAngle;

	void FixedUpdate()
	{
		if (velocity != Vector2.zero && Body == null)
			transform.position += (Vector3)(velocity * Time.fixedDeltaTime);
	}

	/// <summary>
	/// Walks by the device's move input at moveSpeedStat; no input stops. The last non-zero input
	/// stays in moveVector.
	/// </summary>
	public void MoveOnInput(ChaosInputDevice inputDevice)
	{
		Vector2 input = inputDevice != null ? inputDevice.GetMoveVector() : Vector2.zero;
		if (input != Vector2.zero)
			moveVector = input;
		SetVelocity(ApplyPrevents(input * moveSpeedStat.CurrentValue));
	}

	/// <summary>
	/// Moves along moveVector at the given speed (0 or less: moveSpeedStat). affectsAxis applies the
	/// per-direction locks.
	/// </summary>
	public void MoveToMoveVector(float speed = 0f, bool affectsAxis = true)
	{
		Vector2 newVelocity = moveVector.normalized * (speed > 0f ? speed : moveSpeedStat.CurrentValue);
		SetVelocity(affectsAxis ? ApplyPrevents(newVelocity) : newVelocity);
	}

	/// <summary>
	/// Steps toward the target and returns true once within radius of it (movement then ends). The
	/// last step is shortened so it stops on the radius. Unless ignoreHazards, it will not step into a
	/// pit.
	/// </summary>
	public bool MoveToTarget(Vector2 targetPosition, float radius = 0f, float maxSpeed = 0f, bool faceTarget = false, bool ignoreHazards = false)
	{
		Vector2 position = transform.position;
		Vector2 diff = targetPosition - position;
		float distance = diff.magnitude;

		if (distance <= radius + arrivalTolerance)
		{
			EndMovement();
			return true;
		}

		float speed = maxSpeed > 0f ? maxSpeed : moveSpeedStat.CurrentValue;
		moveVector = diff / distance;
		if (faceTarget && entity == null)
			entity = GetComponent<Entity>();
		if (faceTarget && entity != null)
			entity.FaceTarget(targetPosition);
		if (speed <= 0f)
		{
			SetVelocity(Vector2.zero);
			return false;
		}

		float step = Mathf.Min(speed * Time.fixedDeltaTime, distance - radius);
		if (!ignoreHazards && IsPitAhead(position, moveVector, step))
		{
			EndMovement();
			return false;
		}

		SetVelocity(moveVector * (step / Time.fixedDeltaTime));
		return false;
	}

	public bool MoveToTarget(Transform target, float radius = 0f, float maxSpeed = 0f)
	{
		if (target == null)
			return false;
		return MoveToTarget((Vector2)target.position, radius, maxSpeed);
	}

	/// <summary>
	/// Advances a dash along dashVector (or toward targetPosition) at dashSpeedStat; call it every
	/// step. Returns true when the dash is over: its time ran out, the target was reached, or (unless
	/// ignoreWalls) a wall is in the way. endMovement stops the entity at that point.
	/// </summary>
	public bool DashToTarget(Vector2? targetPosition = null, bool endMovement = true, bool ignoreTimer = false, bool ignoreWalls = false)
	{
		if (!dashing)
		{
			dashing = true;
			if (dashTimer <= 0f)
				dashTimer = dashDurationStat.CurrentValue;
		}
		else if (!ignoreTimer && dashTimer <= 0f)
		{
			return FinishDash(endMovement);
		}

		float deltaTime = Time.deltaTime;
		float speed = dashSpeedStat.CurrentValue;
		Vector2 position = transform.position;
		Vector2 direction = dashVector.normalized;

		if (targetPosition.HasValue)
		{
			Vector2 diff = targetPosition.Value - position;
			if (diff.magnitude <= Mathf.Max(speed * deltaTime, arrivalTolerance))
			{
				PlaceAt(targetPosition.Value);
				return FinishDash(endMovement);
			}
			direction = diff.normalized;
			dashVector = direction;
		}

		if (!ignoreWalls && direction != Vector2.zero
			&& Physics2D.Raycast(position, direction, speed * deltaTime + 0.1f, ChaosCollisions.layerAllWallAndObst).collider != null)
		{
			return FinishDash(endMovement);
		}

		SetVelocity(direction * speed);
		if (!ignoreTimer)
			dashTimer -= deltaTime;
		return false;
	}

	/// <summary>
	/// Stops moving and ends any dash in progress.
	/// </summary>
	public void EndMovement()
	{
		SetVelocity(Vector2.zero);
		if (dashing)
		{
			dashing = false;
			dashTimer = 0f;
		}
	}

	/// <summary>
	/// Sets the orbit angle from the direction of this object seen from the centre; clockwise is kept
	/// when not given.
	/// </summary>
	public void InitOrbitAngle(Vector2 direction, bool? clockwise = null)
	{
		if (clockwise.HasValue)
			orbitClockwise = clockwise.Value;
		if (direction == Vector2.zero)
			return;
		orbitVector = direction.normalized;
		orbitAngle = Mathf.Atan2(orbitVector.y, orbitVector.x);
	}

	/// <summary>
	/// Advances the orbit angle by orbitSpeed and moves to the point orbitRadius from the centre:
	/// at moveSpeedStat when useMoveSpeed, otherwise straight onto it. With orbit off it stops.
	/// </summary>
	public void OrbitTarget(Vector3 centerPosition, bool useMoveSpeed = true)
	{
		if (!orbit)
		{
			EndMovement();
			return;
		}

		orbitAngle += (orbitClockwise ? -1f : 1f) * orbitSpeed * Time.deltaTime;
		orbitVector = new Vector2(Mathf.Cos(orbitAngle), Mathf.Sin(orbitAngle));
		Vector2 orbitPosition = (Vector2)centerPosition + orbitVector * orbitRadius;

		if (useMoveSpeed)
		{
			MoveToTarget(orbitPosition, 0f, 0f, false, true);
			return;
		}

		Vector2 diff = orbitPosition - (Vector2)transform.position;
		if (diff != Vector2.zero)
			moveVector = diff.normalized;
		SetVelocity(Vector2.zero);
		PlaceAt(orbitPosition);
	}

	public void RemoveAllPrevents(bool horizontal = true, bool vertical = true)
	{
		if (horizontal)
		{
			preventLeftMovement = false;
			preventRightMovement = false;
		}
		if (vertical)
		{
			preventUpMovement = false;
			preventDownMovement = false;
		}
	}

	private Vector2 ApplyPrevents(Vector2 givenVelocity)
	{
		if ((preventUpMovement && givenVelocity.y > 0f) || (preventDownMovement && givenVelocity.y < 0f))
			givenVelocity.y = 0f;
		if ((preventRightMovement && givenVelocity.x > 0f) || (preventLeftMovement && givenVelocity.x < 0f))
			givenVelocity.x = 0f;
		return givenVelocity;
	}

	private void SetVelocity(Vector2 newVelocity)
	{
		velocity = newVelocity;
		if (Body != null)
			Body.velocity = newVelocity;
	}

	private void PlaceAt(Vector2 newPosition)
	{
		if (Body != null)
			Body.MovePosition(newPosition);
		else
			transform.position = new Vector3(newPosition.x, newPosition.y, transform.position.z);
	}

	private bool FinishDash(bool endMovement)
	{
		dashing = false;
		dashTimer = 0f;
		if (endMovement)
			SetVelocity(Vector2.zero);
		return true;
	}

	// a step that would end on a pit while the entity is not already over one
	private static bool IsPitAhead(Vector2 position, Vector2 direction, float step)
	{
		int pitMask = ChaosCollisions.layerPit;
		if (pitMask == 0)
			return false;
		return Physics2D.OverlapCircle(position + direction * step, 0.05f, pitMask) != null
			&& Physics2D.OverlapCircle(position, 0.05f, pitMask) == null;
	}
}
