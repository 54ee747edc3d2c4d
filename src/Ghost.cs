using UnityEngine;

/// <summary>
/// The co-op ghost a player leaves on death (Player/Ghost.prefab). The dead player's input moves
/// it; it collects souls (SoulPowerup), and once it holds requiredSoulCount of them the player
/// comes back to life where the ghost floats.
/// </summary>
public class Ghost : MonoBehaviour
{
	/// <summary>
	/// The ghost spawned last, or null when none is left.
	/// </summary>
	public static Ghost currentGhost;

	[HideInInspector]
	public Player parentPlayer;
	[HideInInspector]
	public ChaosInputDevice inputDevice;
	/// <summary>
	/// Where emotes aimed at the ghost appear; the ghost itself when the prefab has no
	/// EmoteTrans child.
	/// </summary>
	[HideInInspector]
	public Transform emoteTrans;

	public int requiredSoulCount = 3;
	public float moveSpeed = 6f;
	/// <summary>
	/// Share of max health the player comes back with.
	/// </summary>
	public float resurrectHealthPercentage = 0.25f;

	[HideInInspector]
	public int soulCount;

	private Rigidbody2D rigidbody2D;
	private Vector2 moveVector;
	private bool destroyed;

	private void Awake()
	{
		rigidbody2D = GetComponent<Rigidbody2D>();
		emoteTrans = transform.Find("EmoteTrans");
		if (emoteTrans == null)
		{
			emoteTrans = transform;
		}
	}

	private void Start()
	{
		currentGhost = this;
		if (GameController.ghosts != null && !GameController.ghosts.Contains(gameObject))
		{
			GameController.ghosts.Add(gameObject);
		}
		SoundManager.PlayAudioWithDistance("Resurrect", transform.position);
	}

	private void Update()
	{
		// A player brought back some other way (a heal, a level load) no longer needs the ghost.
		if (parentPlayer == null || !parentPlayer.IsDead)
		{
			DestroyGhost();
			return;
		}

		moveVector = inputDevice != null ? inputDevice.GetMoveVector() : Vector2.zero;
		if (rigidbody2D == null)
		{
			transform.position += (Vector3)(moveVector * moveSpeed * Time.deltaTime);
		}
	}

	private void FixedUpdate()
	{
		if (rigidbody2D != null)
		{
			rigidbody2D.velocity = moveVector * moveSpeed;
		}
	}

	public void ModifySoulCount(int amount)
	{
		if (destroyed)
		{
			return;
		}
		soulCount = Mathf.Max(0, soulCount + amount);
		if (soulCount >= requiredSoulCount)
		{
			Resurrect();
		}
	}

	private void Resurrect()
	{
		if (parentPlayer != null && parentPlayer.IsDead)
		{
			parentPlayer.transform.position = transform.position;
			parentPlayer.ResetPlayer(false, false, true, true, resurrectHealthPercentage);
			SoundManager.PlayAudioWithDistance("Resurrect", transform.position);
		}
		DestroyGhost();
	}

	public void DestroyGhost()
	{
		if (destroyed)
		{
			return;
		}
		destroyed = true;
		Unregister();
		Destroy(gameObject);
	}

	private void OnDestroy()
	{
		Unregister();
	}

	private void Unregister()
	{
		if (GameController.ghosts != null)
		{
			GameController.ghosts.Remove(gameObject);
		}
		if (currentGhost == this)
		{
			currentGhost = null;
		}
	}
}
