/// <summary>
/// Mutable state for one stopwatch entry. ChaosStopwatch keeps these by reference and edits the
/// fields in place, so changes through the dictionary take effect without re-inserting the entry.
/// </summary>
public class ChaosTimeValues
{
	public bool paused;
	public float pauseTime;
	public float endTime;

	public bool useInterval;
	public float timeVal;
	public float intervalTime;
	public int intervalsRemaining;
	public int charges;

	public ChaosTimeValues(float newTimeVal, float newEndTime, bool newUseInterval = false,
		float newIntervalTime = 0, int totalIntervals = 0, int startingCharges = 0)
	{
		paused = false;
		pauseTime = 0;

		timeVal = newTimeVal;
		endTime = newEndTime;

		useInterval = newUseInterval;
		intervalTime = newIntervalTime;
		intervalsRemaining = totalIntervals;
		charges = startingCharges;
	}
}
