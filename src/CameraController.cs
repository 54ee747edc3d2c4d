/*
 * Runs a single persistent camera that follows the average position of the players each frame. In
 * PvP it widens the orthographic size to keep both players in view. In co-op it teleports a
 * straying player back to player 0 and sets movement-prevent flags on the two players' Movement
 * components to keep them inside set limits. Shake coroutines add jitter while Update holds the
 * camera at a fixed offset from the players. The override coroutine suspends Update and moves the
 * camera to a target over a duration, with static counters queuing overlapping calls. All of this
 * timing uses ChaosStopwatch entries, which only expire when that stopwatch's Update runs.
 */
using System.Collections;
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using UnityEngine.SceneManagement;
using Chaos.VectorExtensions;

public class CameraController : MonoBehaviour
{
	/// <summary>
	/// The shake offset per step is this value times the ShakeCamera multiplier, times
	/// shakeIntensityMultiplier, times 0.0166.
	/// </summary>
	public const float defaultShakeIntensity = 12f;
	/// <summary>
	/// Captured from Camera.main in Awake and written back at the start of every non-overridden
	/// Update, so the PvP zoom is recomputed from this base each frame.
	/// </summary>
	public static float originalCameraSize;

	public float shakeDuration = 0.15f;
	/// <summary>
	/// Grid used by SnapCameraToPixelUnit: at 16, positions snap to multiples of 1/16 unit.
	/// </summary>
	public static int pixelsPerUnit = 16;

	public float maxHorizontalDistBetweenPlayers = 25.0f;
	public float maxVerticalDistBetweenPlayers = 15.0f;
	/// <summary>
	/// In co-op, if the players are farther apart than this, the other players are teleported to
	/// player 0.
	/// </summary>
	public float teleportToOtherPlayerRange = 32.0f;

	public bool disablePlayerTracking = false;
	public bool lockToSpawnPos = false;
	public bool horiMoveOnly = false;
	public bool vertMoveOnly = false;

	/// <summary>
	/// lockCamera is set by Shake and makes Update keep the camera at a fixed offset from the
	/// players. disableLockCamera is recomputed every Update and vetoes that lock.
	/// </summary>
	private bool lockCamera = false;
	private bool disableLockCamera = false;

	/// <summary>
	/// Vector3.zero marks the offset as not yet captured; Shake resets it to zero when the last
	/// shake ends.
	/// </summary>
	private Vector3 cameraLockLocation = Vector3.zero;
	private Vector3 lockedLocDistToPlayer;

	public Vector3 avgPlayerPos;
	public Vector3 spawnPos;
	private float lerpDistTime;

	public static bool lerp = false;
	public static float lerpSpeed = 12f;
	private const float defaultLerpSpeed = 12f;

	private float distanceBetweenPlayers;
	private Vector2 playerDiff;

	private Movement p1Movement;
	private Movement p2Movement;

	[HideInInspector]
	public static float shakeIntensityMultiplier = 1f;

	private Vector3 shakeOffsetVector = Vector3.zero;

	public bool overrideCameraUpdate = false;
	private bool overrideCameraInProgress = false;
	private bool overrideCameraFollowPlayer = true;
	/// <summary>
	/// Static, so the queue of override calls is shared across instances. The count is the number
	/// of calls started and not yet finished or abandoned. The ticket identifies the newest call.
	/// </summary>
	private static int currentOverrideAndMoveCount = 0;
	private static int latestOverrideAndMoveTicket = 0;

	/// <summary>
	/// Holds the frozen coordinate: y while HoriMoveOnly is on, x while VertMoveOnly is on.
	/// SetCameraPosition applies it.
	/// </summary>
	private Vector2 moveLockVector = Vector2.zero;

	public Blur blur;

	/// <summary>
	/// Cached so each shake step does not allocate a new wait object.
	/// </summary>
	private WaitForSeconds waitForShakeDelay = new WaitForSeconds(0.0166f);

	/// <summary>
	/// Number of Shake coroutines currently running. Once it reaches shakeCounterMax, new shakes
	/// are skipped unless they pass ignoreShakeCount.
	/// </summary>
	public static int shakeCounter = 0;
	public int shakeCounterMax = 4;

	public Movement movement;
	private static CameraController instance;
	public static CameraHurtEffect cameraHurtEffect;

	public static Vector2 V2Position
	{
		get
		{
			// Returns Vector2.zero when no controller exists yet, so callers need no null check.
			return instance == null ? Vector2.zero : (Vector2)instance.transform.position;
		}
	}

	public bool HoriMoveOnly
	{
		get { return horiMoveOnly; }
		set
		{
			horiMoveOnly = value;

			// Enabling the lock freezes y at the camera's current height. Disabling it leaves the
			// stored value untouched.
			if (value)
				moveLockVector.y = transform.position.y;
		}
	}

	public bool VertMoveOnly
	{
		get { return vertMoveOnly; }
		set
		{
			vertMoveOnly = value;

			// Enabling the lock freezes x at the camera's current position.
			if (value)
				moveLockVector.x = transform.position.x;
		}
	}

	[HideInInspector]
	public Transform cameraWorldTrans;

	public static CameraController Instance
	{
		get { return instance; }
	}

	public void Awake()
	{
		// A later duplicate destroys itself, so the first controller survives scene loads through
		// DontDestroyOnLoad.
		if (instance != null && instance != this)
		{
			Destroy(gameObject);
			return;
		}
		else
		{
			instance = this;
		}

		DontDestroyOnLoad(gameObject);

		// Static fields keep their values across scene loads, so the surviving instance's Awake
		// resets shake and lerp settings here.
		spawnPos = transform.position;
		shakeDuration = 0.15f;
		shakeCounter = 0;
		shakeCounterMax = 4;
		lerp = false;
		lerpSpeed = defaultLerpSpeed;
		overrideCameraUpdate = false;

		originalCameraSize = Camera.main.orthographicSize;

		blur = GetComponent<Blur>();
		blur.enabled = false;
		movement = GetComponent<Movement>();
		// Awake expects a Blur component on this object and child objects named CameraHurtEffect
		// and CameraWorldPosition.
		cameraHurtEffect = transform.Find("CameraHurtEffect").GetComponent<CameraHurtEffect>();
		cameraWorldTrans = transform.Find("CameraWorldPosition");
	}

	private void Update()
	{
		// While an override coroutine runs, the whole Update is skipped, including the zoom reset
		// and the co-op movement limits.
		if (overrideCameraUpdate)
			return;

		Camera.main.orthographicSize = originalCameraSize;

		if (GameController.playerScripts[0] != null && GameController.playerScripts[1] != null)
		{
			if (p1Movement == null)
				p1Movement = GameController.playerScripts[0].movement;
			
			if (p2Movement == null)
				p2Movement = GameController.playerScripts[1].movement;

			playerDiff = GameController.playerScripts[0].transform.position - GameController.playerScripts[1].transform.position;
			distanceBetweenPlayers = playerDiff.magnitude;

			if (GameController.pvpOn || SceneManager.GetActiveScene().name.Contains("PvP"))
			{
				// Example: players 30 units apart give 16.5. With an original size of 9, the size
				// becomes 16.5; below 9, the original size is kept.
				distanceBetweenPlayers *= 0.55f;

				Camera.main.orthographicSize = distanceBetweenPlayers > originalCameraSize ? distanceBetweenPlayers : originalCameraSize;
			}
			else if (GameController.coopOn)
			{
				// A dead player forces the distance to -1. This skips both the teleport and the
				// clamp branches, and later makes Update snap the camera instead of lerping.
				if (GameController.PlayerIsDead())
					distanceBetweenPlayers = -1f;

				if (distanceBetweenPlayers > teleportToOtherPlayerRange)
				{
					Vector2 playerZeroPos = Vector2.zero;

					// Players are sent to the position recorded for player 0 so far, so list order
					// matters: a player enumerated before player 0 is sent to Vector2.zero.
					foreach (Player player in GameController.activePlayers)
					{
						if (player.playerID == 0)
						{
							playerZeroPos = player.transform.position;
						}
						else if (player.IsAvailable && !player.IsDead)
						{
							player.RequestTeleportMoveToLocation(playerZeroPos);
						}
					}
				}

				// playerDiff is player 0 minus player 1. Example with a limit of 15: player 0 at y
				// 20 and player 1 at y 3 give diff.y 17 > 0, so player 0 may not move up and
				// player 1 may not move down. Flags set here stay set until a RemoveAllPrevents
				// call clears them.
				if (distanceBetweenPlayers > maxVerticalDistBetweenPlayers)
				{
					if (Mathf.Abs(playerDiff.y) > maxVerticalDistBetweenPlayers)
					{
						if (playerDiff.y > 0)
						{
							p1Movement.preventUpMovement = true;
							p2Movement.preventDownMovement = true;
						}
						else
						{
							p1Movement.preventDownMovement = true;
							p2Movement.preventUpMovement = true;
						}
					}
					else
					{
						p1Movement.RemoveAllPrevents(false, true);
						p2Movement.RemoveAllPrevents(false, true);
					}

					if (Mathf.Abs(playerDiff.x) > maxHorizontalDistBetweenPlayers)
					{
						if (playerDiff.x > 0)
						{
							p1Movement.preventRightMovement = true;
							p2Movement.preventLeftMovement = true;
						}
						else
						{
							p1Movement.preventLeftMovement = true;
							p2Movement.preventRightMovement = true;
						}
					}
					else
					{
						p1Movement.RemoveAllPrevents(true, false);
						p2Movement.RemoveAllPrevents(true, false);
					}
				}
				else
				{
					p1Movement.RemoveAllPrevents(true, true);
					p2Movement.RemoveAllPrevents(true, true);
				}
			}
		}

		if (disablePlayerTracking)
		{
			if (lockToSpawnPos)
				transform.position = spawnPos;

			return;
		}

		if (GameController.GetAlivePlayerCount() == 0)
			return;

		avgPlayerPos = GameController.GetPlayerPositionAverage();

		// True when the camera follows the players with neither axis locked and lags more than 3
		// units behind their average. In that case the shake offset lock is ignored and new shakes
		// do nothing.
		disableLockCamera = overrideCameraFollowPlayer && !HoriMoveOnly && !VertMoveOnly && Vector2.Distance(avgPlayerPos, transform.position) > 3f;
		avgPlayerPos.z = transform.position.z;

		// On the first locked frame, the offset between the players' average and the camera is
		// stored. The camera then keeps that offset each frame, so the shake jitter added
		// afterwards does not build up.
		if (lockCamera && !disableLockCamera)
		{
			if (cameraLockLocation == Vector3.zero)
			{
				cameraLockLocation = transform.position;
				lockedLocDistToPlayer = avgPlayerPos - cameraLockLocation;
				lockedLocDistToPlayer.z = 0f; // Don't let this bit of distance mess up the z value
			}

			SetCameraPosition(avgPlayerPos - lockedLocDistToPlayer);
		}
		// Lerp in co-op while both players are alive, or if lerping is toggled on (i.e. at the very start of the level when starting locations are set)
		else if ((GameController.coopOn && distanceBetweenPlayers > 0) || lerp)
		{
			LerpCamera(avgPlayerPos, lerpSpeed);
		}
		else
		{
			SetCameraPosition(avgPlayerPos);
		}
	}

	private void SetCameraPosition(Vector3 newPosition)
	{
		// Every positioning path goes through here, so the axis locks hold for Update, lerping and
		// overrides alike.
		if (horiMoveOnly)
			newPosition.y = moveLockVector.y;

		if (vertMoveOnly)
			newPosition.x = moveLockVector.x;

		transform.position = newPosition;
	}

	private void LerpCamera(Vector3 targetPosition, float speed)
	{
		targetPosition.z = transform.position.z;

		// The fraction speed × deltaTime moves the camera part of the remaining gap each frame.
		// Example: 12 × 0.016 ≈ 0.19. When deltaTime exceeds 1/speed, the fraction reaches 1 and
		// the camera lands on the target.
		SetCameraPosition(Vector3.Lerp(transform.position, targetPosition, speed * Time.deltaTime));
	}

	public void OverrideAndMoveCameraToLocation(Transform targetTrans = null, Vector3 ? targetLoc = null, float duration = 1f,
		bool followPlayer = false, bool setLocks = false, bool vertLockStatus = false, bool horiLockStatus = false)
	{
		// With no transform, no location and no follow request, there is nothing to move toward.
		if (!followPlayer && targetTrans == null && targetLoc == null)
			return;

		if (!targetLoc.HasValue)
			targetLoc = Vector3.zero;

		StartCoroutine(OverrideAndMoveToLocation(targetTrans, targetLoc.Value, duration, followPlayer, setLocks, vertLockStatus, horiLockStatus));
	}

	IEnumerator OverrideAndMoveToLocation(Transform targetTransform, Vector3 targetLocation, float duration, bool followPlayer,
		bool setLocks, bool vertLockStatus, bool horiLockStatus)
	{
		// If both axes are locked and this call will not change the locks, the camera could not
		// move, so the call is dropped before it joins the queue.
		if (!setLocks && VertMoveOnly && HoriMoveOnly)
			yield break;

		// The shared counter serialises overrides: a newer call makes the running one stop on its
		// next loop and wait until the count drops back to 1.
		// A waiting call that is no longer the newest gives up so only the newest one runs next.
		currentOverrideAndMoveCount++;
		int overrideAndMoveTicket = ++latestOverrideAndMoveTicket;

		while (currentOverrideAndMoveCount > 1)
		{
			if (overrideAndMoveTicket != latestOverrideAndMoveTicket)
			{
				currentOverrideAndMoveCount--;
				yield break;
			}

			// Clearing this flag ends the running override's loop at its next check. That override
			// then decrements the count and lets this one proceed.
			overrideCameraInProgress = false;
			yield return null;
		}

		overrideCameraInProgress = true;
		overrideCameraUpdate = true;

		overrideCameraFollowPlayer = followPlayer;

		if (setLocks)
		{
			HoriMoveOnly = false;
			VertMoveOnly = false;
		}

		targetLocation.z = transform.position.z;
		// Each step lerps from the current position by the elapsed fraction of the duration, so
		// the movement eases in and reaches the target when the stopwatch ends.
		int durationStopwatchID = ChaosStopwatch.Begin(duration);

		// The loop ends when the stopwatch entry expires, when a newer call clears
		// overrideCameraInProgress, or when overrideCameraUpdate is turned off.
		while (overrideCameraUpdate && overrideCameraInProgress && !ChaosStopwatch.Check(durationStopwatchID))
		{
			if (targetTransform != null)
			{
				targetLocation = targetTransform.position;
			}
			else if (GameController.GetAlivePlayerCount() > 0)
			{
				if (followPlayer)
				{
					targetLocation = GameController.GetPlayerPositionAverage();
				}
				else if (vertLockStatus && !horiLockStatus)
				{
					targetLocation.x = GameController.GetPlayerPositionAverage().x;
				}
				else if (!vertLockStatus && horiLockStatus)
				{
					targetLocation.y = GameController.GetPlayerPositionAverage().y;
				}
			}

			targetLocation.z = transform.position.z;

			SetCameraPosition(Vector3.Lerp(transform.position, targetLocation, ChaosStopwatch.GetTimePercentage(durationStopwatchID)));

			yield return null;
		}

		// The final snap lands exactly on the target, even if the loop ended early.
		SetCameraPosition(targetLocation);

		if (setLocks)
		{
			// The names cross over on purpose: a vertical lock freezes y, which is what
			// HoriMoveOnly does, and a horizontal lock freezes x.
			HoriMoveOnly = vertLockStatus;
			VertMoveOnly = horiLockStatus;
		}

		currentOverrideAndMoveCount--;

		overrideCameraInProgress = false;
		// Update regains control only when no other override is still queued.
		overrideCameraUpdate = (currentOverrideAndMoveCount == 0 ? false : true);
	}
	
	public static void ShakeCamera(float intensityMultiplier = 1f, bool ignoreShakeCount = false)
	{
		// A global multiplier of zero disables all shakes before any coroutine starts.
		if (Instance == null || shakeIntensityMultiplier == 0f)
			return;

		Instance.StartCoroutine(Instance.Shake(defaultShakeIntensity * intensityMultiplier, ignoreShakeCount));
	}

	private IEnumerator Shake(float shakeIntensity, bool ignoreShakeCounter = false)
	{
		if (disableLockCamera)
			yield break;

		// This is set even when the counter cap then skips the shake. The shakes that are already
		// running clear it when the last one finishes.
		lockCamera = true;

		if (shakeCounter >= shakeCounterMax && !ignoreShakeCounter)
			yield break;

		shakeCounter++;
		shakeIntensity *= shakeIntensityMultiplier;
		
		int shakeStopwatchID = ChaosStopwatch.Begin(shakeDuration);

		// Each step waits about 0.0166 s and adds a random offset. The loop stops once the
		// stopwatch entry has been removed.
		while (!ChaosStopwatch.Check(shakeStopwatchID))
		{
			transform.position += (shakeOffsetVector.Randomize(1f, 1f, 1f) * shakeIntensity * 0.0166f);

			yield return waitForShakeDelay;
		}
		
		shakeCounter--;

		// Only the last running shake releases the lock and clears the captured offset, so the
		// next shake captures a fresh one.
		if (shakeCounter == 0)
		{
			lockCamera = false;
			cameraLockLocation = Vector3.zero;
		}
	}

	/// <summary>
	/// Rounds the fractional part of each axis to the nearest 1/pixelsPerUnit, working on the
	/// absolute value and restoring the sign afterwards. Example with 16: x = -3.53 gives a
	/// fraction of 0.53 × 16 = 8.48, which rounds to 8, then 0.5, so x becomes -3.5. An exact half
	/// rounds down because the test is &gt; 0.5.
	/// </summary>
	public static void SnapCameraToPixelUnit(Transform trans)
	{
		sctpuXAbs = Mathf.Abs(trans.position.x);
		sctpuYAbs = Mathf.Abs(trans.position.y);

		sctpuXDiff = sctpuXAbs - (int)sctpuXAbs;
		sctpuYDiff = sctpuYAbs - (int)sctpuYAbs;

		sctpuXDiff *= pixelsPerUnit;
		sctpuYDiff *= pixelsPerUnit;

		sctpuXDiff = sctpuXDiff - (int)sctpuXDiff > 0.5f ? (int)sctpuXDiff + 1 : (int)sctpuXDiff;
		sctpuYDiff = sctpuYDiff - (int)sctpuYDiff > 0.5f ? (int)sctpuYDiff + 1 : (int)sctpuYDiff;

		sctpuXDiff /= pixelsPerUnit;
		sctpuYDiff /= pixelsPerUnit;

		sctpuXAbs = sctpuXDiff + (int)sctpuXAbs;
		sctpuYAbs = sctpuYDiff + (int)sctpuYAbs;

		if (trans.position.x < 0f)
			sctpuXAbs = -sctpuXAbs;

		if (trans.position.y < 0f)
			sctpuYAbs = -sctpuYAbs;

		trans.position = new Vector3(sctpuXAbs, sctpuYAbs, trans.position.z);
	}

	public void ToggleMomentFilters(bool filterOn = true)
	{
		// Requires a ColorCorrectionCurves component on this same object.
		GetComponent<UnityStandardAssets.ImageEffects.ColorCorrectionCurves>().enabled = filterOn;
	}

	/// <summary>
	/// Static scratch values reused by SnapCameraToPixelUnit across calls.
	/// </summary>
	static float sctpuXAbs, sctpuYAbs;
	static float sctpuXDiff, sctpuYDiff;
}
