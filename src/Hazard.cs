using UnityEngine;

/// <summary>
/// A trap that cycles Deactivated -> Windup -> Activated -> Deactivated while it is running.
/// Direct hazards follow their timerType: a shared global clock (Global, its half-cycle-shifted
/// GlobalAlt, the faster GRapidAlt) so whole rooms pulse together, or their own times (Local).
/// Trigger hazards run their own times from the moment they are started (HazardRoom starts them).
/// Disable stops the cycle and leaves the hazard as Trigger; HazardRoom restores the type.
/// </summary>
public class Hazard : MonoBehaviour
{
	public enum ActivationType
	{
		Direct,
		Trigger
	}

	public enum TimerType
	{
		Global,
		GlobalAlt,
		GRapidAlt,
		Local
	}

	private enum HazardState
	{
		Deactivated,
		Windup,
		Activated
	}

	public static string hazardSkillCategory = "EnemyFFA";

	// global cycles: deactivated, windup and activated lengths in seconds
	private const float globalOffTime = 1f, globalWindupTime = 1f, globalActiveTime = 2f;
	private const float rapidOffTime = 0.25f, rapidWindupTime = 0.75f, rapidActiveTime = 1f;
	private static float globalTime;

	public ActivationType activationType = ActivationType.Direct;
	public TimerType timerType = TimerType.Global;
	public string skillID = string.Empty;
	// own cycle lengths (Local timer and Trigger activation)
	public float deactivatedTime = 2f;
	public float windupTime = 1f;
	public float activeTime = 2f;

	private HazardState currentState = HazardState.Deactivated;
	private bool running;
	private bool disabled;
	private float localTime;

	/// <summary>
	/// Advances the clock shared by every Global/GlobalAlt/GRapidAlt hazard; called once per physics
	/// step by the GameController.
	/// </summary>
	public static void HandleGlobalTime()
	{
		globalTime += Time.fixedDeltaTime;
	}

	public virtual void Awake()
	{
	}

	public virtual void Start()
	{
		// a hazard that was not disabled before Start (e.g. by its HazardRoom) runs on its own
		if (!running && !disabled)
			Initialize();
	}

	public virtual void FixedUpdate()
	{
		if (!running)
			return;

		localTime += Time.fixedDeltaTime;
		HazardState nextState;
		if (activationType == ActivationType.Trigger || timerType == TimerType.Local)
		{
			// Trigger hazards start at their windup, Local ones at rest
			float offset = activationType == ActivationType.Trigger ? deactivatedTime : 0f;
			nextState = GetCycleState(localTime, deactivatedTime, windupTime, activeTime, offset);
		}
		else
		{
			nextState = GetGlobalState(timerType);
		}

		SetState(nextState);
	}

	/// <summary>
	/// Starts the cycle from rest.
	/// </summary>
	public virtual void Initialize()
	{
		running = true;
		disabled = false;
		localTime = 0f;
		SetState(HazardState.Deactivated, true);
	}

	/// <summary>
	/// Stops the cycle at rest; the hazard waits as a Trigger hazard until started again.
	/// </summary>
	public virtual void Disable()
	{
		bool wasActive = currentState != HazardState.Deactivated;
		running = false;
		disabled = true;
		activationType = ActivationType.Trigger;
		if (wasActive)
			SetState(HazardState.Deactivated, true);
	}

	public virtual void OnWindup()
	{
	}

	public virtual void OnActivated()
	{
	}

	public virtual void OnDeactivated()
	{
	}

	private void SetState(HazardState newState, bool force = false)
	{
		if (newState == currentState && !force)
			return;
		currentState = newState;
		switch (newState)
		{
			case HazardState.Windup:
				OnWindup();
				break;
			case HazardState.Activated:
				OnActivated();
				break;
			default:
				OnDeactivated();
				break;
		}
	}

	private static HazardState GetGlobalState(TimerType givenType)
	{
		switch (givenType)
		{
			case TimerType.GlobalAlt:
				// half a cycle behind Global, so the two sets take turns
				return GetCycleState(globalTime, globalOffTime + 0.25f, globalWindupTime - 0.25f, globalActiveTime, globalActiveTime);
			case TimerType.GRapidAlt:
				return GetCycleState(globalTime, rapidOffTime, rapidWindupTime, rapidActiveTime, rapidActiveTime);
			default:
				return GetCycleState(globalTime, globalOffTime, globalWindupTime, globalActiveTime, 0f);
		}
	}

	private static HazardState GetCycleState(float time, float offTime, float givenWindupTime, float givenActiveTime, float offset)
	{
		float period = offTime + givenWindupTime + givenActiveTime;
		if (period <= 0f)
			return HazardState.Activated;
		float phase = Mathf.Repeat(time + offset, period);
		if (phase < offTime)
			return HazardState.Deactivated;
		if (phase < offTime + givenWindupTime)
			return HazardState.Windup;
		return HazardState.Activated;
	}
}
