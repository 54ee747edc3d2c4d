using System.Collections.Generic;

/// <summary>
/// One player's counters for the death summary: gold spent, enemies defeated, damage taken and
/// inflicted. Each change counts toward both the current level and the whole run.
/// </summary>
public class PlayerEndStats
{
	public enum Stat
	{
		Spent,
		Enemies,
		Taken,
		Inflicted
	}

	Dictionary<Stat, int> levelValues = new Dictionary<Stat, int>();
	Dictionary<Stat, int> totalValues = new Dictionary<Stat, int>();

	public PlayerEndStats()
	{
		ResetStats(true);
	}

	public void ModifyValue(Stat stat, int amount)
	{
		levelValues[stat] += amount;
		totalValues[stat] += amount;
	}

	/// <summary>
	/// The run total, or only what was counted since the last level reset.
	/// </summary>
	public int GetStatValue(Stat stat, bool levelValue = false)
	{
		return levelValue ? levelValues[stat] : totalValues[stat];
	}

	/// <summary>
	/// Clears the level counters; a full reset clears the run totals too.
	/// </summary>
	public void ResetStats(bool fullReset = false)
	{
		foreach (Stat stat in System.Enum.GetValues(typeof(Stat)))
		{
			levelValues[stat] = 0;
			if (fullReset)
				totalValues[stat] = 0;
		}
	}
}
