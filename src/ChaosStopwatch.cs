/*
 * Keeps timers in a static dictionary keyed by int ID, with the state of each timer held in a
 * ChaosTimeValues object. Begin records an end time against the clock last passed to Update. Each
 * Update advances interval timers into charges and removes finished entries, so Check reports a
 * timer as done once its ID is gone. InitStopwatch must run first, since the dictionary is null
 * until then. ChaosQuickStopwatch wraps a single ID.
 */
using UnityEngine;
using System.Collections.Generic;

public static class ChaosStopwatch
{
	static float currentTime;

	public static Dictionary<int, ChaosTimeValues> entries;
	static int currentIndex;
	static int modValue;
	static float maxTime;

	static List<int> removalList;
	static int removalCount;

	static float simDeltaTime;

	/// <summary>
	/// minDiffVal is the floor for the step threshold, and maxSpeedVal is the catch-up factor
	/// applied when time has piled up.
	/// </summary>
	const float minDiffVal = 0.05f, maxSpeedVal = 1.15f;

	static float upkeepVal;
	static float calcDiffThreshold;
	static float tenFrameAvgVal;
	static float tempRemainingTime;

	public static void InitStopwatch()
	{
		entries = new Dictionary<int, ChaosTimeValues>();
		removalList = new List<int>();
		currentIndex = 0;
		modValue = ushort.MaxValue;
		currentTime = 0f;
		maxTime = 300f;
		upkeepVal = 0f;

		calcDiffThreshold = minDiffVal;
		tenFrameAvgVal = minDiffVal;
	}

	/// <summary>
	/// Adds the time since the last Update clock to a backlog and returns at most 1.15 × threshold
	/// of it. The threshold is 3 × a moving average of the steps (weight 0.1), never below 0.05.
	/// Example from init: a 0.2 backlog gives a step of 0.0575, leaves 0.1425, and raises the
	/// threshold to about 0.152. currentTime is set only by Update, so two calls between Updates
	/// both add the same elapsed time.
	/// </summary>
	public static float GetSimDeltaTime(float curTime)
	{
		upkeepVal += (curTime - currentTime);

		simDeltaTime = (upkeepVal < calcDiffThreshold ? upkeepVal : calcDiffThreshold * maxSpeedVal);

		if (simDeltaTime > upkeepVal)
			simDeltaTime = upkeepVal;

		upkeepVal -= simDeltaTime;
		tenFrameAvgVal = tenFrameAvgVal * 0.9f + simDeltaTime * 0.1f;
		calcDiffThreshold = 3f * tenFrameAvgVal;

		if (calcDiffThreshold < minDiffVal)
			calcDiffThreshold = minDiffVal;

		return simDeltaTime;
	}

	public static void Update(float curTime)
	{
		currentTime = curTime;

		foreach (KeyValuePair<int, ChaosTimeValues> kvp in entries)
		{
			if (kvp.Value.paused)
			{
				// A paused entry's end time does not advance, so it is dropped 300 s (maxTime)
				// after its original end.
				if (kvp.Value.endTime + maxTime < currentTime)
					removalList.Add(kvp.Key);

				continue;
			}

			if (kvp.Value.useInterval)
			{
				if (kvp.Value.intervalsRemaining > 0)
				{
					// Only one interval is credited per Update, even if several have elapsed.
					if (kvp.Value.endTime <= currentTime)
					{
						kvp.Value.endTime += kvp.Value.intervalTime;
						kvp.Value.intervalsRemaining--;
						kvp.Value.charges++;
					}
				}
				else if (kvp.Value.charges <= 0 || kvp.Value.endTime + maxTime < currentTime)
				{
					removalList.Add(kvp.Key);
				}
			}
			else if (kvp.Value.endTime <= currentTime)
			{
				removalList.Add(kvp.Key);
			}
		}

		removalCount = removalList.Count;

		// Removal happens after the enumeration because the dictionary cannot be changed while it
		// is being enumerated.
		for (int i = 0; i < removalCount; i++)
		{
			entries.Remove(removalList[0]);
			removalList.RemoveAt(0);
		}
	}

	public static float GetRemainingTime(this int entryID)
	{
		if (entries.ContainsKey(entryID))
			return entries[entryID].paused ? entries[entryID].pauseTime : entries[entryID].endTime - currentTime;

		return 0f;
	}

	public static float GetTimePercentage(this int entryID)
	{
		if (!entries.ContainsKey(entryID))
			return 1f;

		tempRemainingTime = GetRemainingTime(entryID);

		if (entries[entryID].useInterval)
			return tempRemainingTime > entries[entryID].intervalTime ? 0f : 1f - tempRemainingTime / entries[entryID].intervalTime;

		return 1f - tempRemainingTime / entries[entryID].timeVal;
	}

	/// <summary>
	/// Get number of remaining charges currently stored
	/// </summary>
	public static int GetRemainingCharges(int entryID)
	{
		return entries.ContainsKey(entryID) ? entries[entryID].charges : 0;
	}

	/// <summary>
	/// Get number of remaining intervals (includes charges)
	/// </summary>
	public static int GetRemainingIntervals(int entryID)
	{
		return entries.ContainsKey(entryID) ? entries[entryID].charges + entries[entryID].intervalsRemaining : 0;
	}

	public static int Begin(out int stopwatchID, float timeValue, bool useInterval = false, float intervalTime = 0, int totalIntervals = 0, int startingCharges = 0)
	{
		stopwatchID = Begin(timeValue, useInterval, intervalTime, totalIntervals, startingCharges);

		return stopwatchID;
	}

	public static int Begin(float timeValue, bool useInterval = false, float intervalTime = 0, int totalIntervals = 0, int startingCharges = 0)
	{
		// IDs count up from 1 and wrap after 65535 to 0. A wrapped ID replaces any entry still
		// stored under it.
		currentIndex = (currentIndex + 1) & modValue;

		if (useInterval)
		{
			// A start time of zero or less grants the first charge immediately and counts that
			// interval as already used.
			if (timeValue <= 0f)
				entries[currentIndex] = new ChaosTimeValues(timeValue, currentTime + intervalTime, useInterval, intervalTime, totalIntervals - 1, startingCharges + 1);
			else
				entries[currentIndex] = new ChaosTimeValues(timeValue, timeValue + currentTime, useInterval, intervalTime, totalIntervals, startingCharges);
		}
		else
			entries[currentIndex] = new ChaosTimeValues(timeValue, timeValue + currentTime, false, 0, 0, 0);

		return currentIndex;
	}

	public static bool Check(this int entryID)
	{
		// True when the ID has no entry, whether it finished, was stopped, or was never started.
		return !entries.ContainsKey(entryID);
	}

	public static StopwatchState CheckInterval(int entryID, bool getCharge = true)
	{
		if (entries.ContainsKey(entryID))
		{
			// Ready consumes one charge. Otherwise the call reports Running while charges or
			// intervals remain, and Done when none remain or the ID is unknown.
			if (getCharge && entries[entryID].charges > 0)
			{
				entries[entryID].charges--;
				return StopwatchState.Ready;
			}

			return entries[entryID].charges > 0 || entries[entryID].intervalsRemaining > 0 ? StopwatchState.Running : StopwatchState.Done;
		}

		return StopwatchState.Done;
	}

	public static bool IntervalIsActive(int entryID)
	{
		return entries.ContainsKey(entryID) && (entries[entryID].charges > 0 || entries[entryID].intervalsRemaining > 0);
	}

	public static void AddToRemaingTime(int entryID, float additionalTimeValue, bool updateIntervalTime = false)
	{
		if (entries.ContainsKey(entryID))
		{
			entries[entryID].endTime += additionalTimeValue;

			if (updateIntervalTime && entries[entryID].useInterval)
				entries[entryID].intervalTime += additionalTimeValue;
		}
		else if (!updateIntervalTime)
		{
			// An unknown ID gets a new one-shot entry lasting the added time.
			entries[entryID] = new ChaosTimeValues(additionalTimeValue, currentTime + additionalTimeValue, false, 0, 0, 0);
		}
	}

	public static void Refresh(int entryID, float timeValue)
	{
		if (entries.ContainsKey(entryID))
			entries[entryID].endTime = currentTime + timeValue + (entries[entryID].useInterval ? entries[entryID].intervalTime : 0);
		else
			entries[entryID] = new ChaosTimeValues(timeValue, currentTime + timeValue, false, 0, 0, 0);
	}

	public static void RefreshIntervals(int entryID, int newIntervalsRemaining)
	{
		if (entries.ContainsKey(entryID) && entries[entryID].useInterval)
			entries[entryID].intervalsRemaining = newIntervalsRemaining - entries[entryID].charges;
	}

	public static void IncrementRemainingIntervals(int entryID, int incrementCount = 0)
	{
		if (entries.ContainsKey(entryID) && entries[entryID].useInterval)
			entries[entryID].intervalsRemaining += incrementCount > 0 ? incrementCount : 1;
	}

	public static void ReduceTimeRemaining(int entryID, float timeReduction)
	{
		if (entries.ContainsKey(entryID))
			entries[entryID].endTime -= timeReduction;
	}

	public static void SetIntervalTime(int entryID, float newIntervalTime)
	{
		if (entries.ContainsKey(entryID))
		{
			ChaosTimeValues newValues = entries[entryID];

			if (!newValues.useInterval)
				return;

			// ChaosTimeValues is a class, so changing the local copy of the reference updates the
			// stored entry.
			newValues.intervalTime = newIntervalTime;
		}
	}

	public static void Pause(int entryID)
	{
		if (entries.ContainsKey(entryID) && !entries[entryID].paused)
		{
			entries[entryID].paused = true;
			// Stores the remainder so that Resume can rebuild the end time from the clock at that
			// point.
			entries[entryID].pauseTime = entries[entryID].endTime - currentTime;
		}
	}

	public static void Resume(int entryID)
	{
		if (entries.ContainsKey(entryID) && entries[entryID].paused)
		{
			entries[entryID].paused = false;
			entries[entryID].endTime = currentTime + entries[entryID].pauseTime;
		}
	}
	
	public static void Stop(int entryID)
	{
		entries.Remove(entryID);
	}
}

/// <summary>
/// Wraps a single ChaosStopwatch entry so it can be started, checked and refreshed without tracking its ID
/// </summary>
public class ChaosQuickStopwatch
{
	private float cswDelay;
	/// <summary>
	/// -1 is never returned by Begin, so a new wrapper reports not running and a TimePercentage of
	/// 1.
	/// </summary>
	private int cswID = -1;
	
	/// <summary>
	/// Initializes a new instance of the <see cref="ChaosQuickStopwatch"/> class.
	/// </summary>	
	/// <param name="newDelay">New start-out delay value.</param>
	public ChaosQuickStopwatch(float newDelay = 1f)
	{
		cswID = -1;
		cswDelay = newDelay;
	}

	/// <summary>
	/// Readonly getter for current ID
	/// </summary>	
	public int ID
	{
		get { return cswID; }
	}
	
	/// <summary>
	/// Readonly getter for current delay
	/// </summary>
	public float Delay
	{
		get { return cswDelay; }
	}
	
	/// <summary>
	/// Set new delay value
	/// </summary>
	public void SetDelay(float newDelay, bool stopCurrent = false, bool autoStart = false)
	{
		cswDelay = newDelay;

		// The stop happens before the start, so passing both flags restarts the timer with the new
		// delay. Without autoStart, the new delay applies at the next start or Refresh.
		if ( stopCurrent )
			IsRunning = false;

		if ( autoStart )
			IsRunning = true;
	}

	public float TimePercentage
	{
		get { return ChaosStopwatch.GetTimePercentage(cswID); }
	}

	public bool IsRunning
	{
		set
		{
			// Each true assignment begins a fresh entry and keeps only its ID. False stops the
			// entry under the current ID.
			if (value)
				cswID = ChaosStopwatch.Begin(cswDelay);
			else
				ChaosStopwatch.Stop(cswID);
		}
		get
		{ 
			return !ChaosStopwatch.Check(cswID);
		}
	}

	public bool IsPaused
	{
		set
		{
			if (value)
				ChaosStopwatch.Pause(cswID);
			else
				ChaosStopwatch.Resume(cswID);
		}
	}

	public void Refresh()
	{
		ChaosStopwatch.Refresh(cswID, cswDelay);
	}
}
