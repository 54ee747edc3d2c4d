// Stand-in for Galaxy.Api.IStats: the local user's achievements, kept in memory for the run.
using System.Collections.Generic;

namespace Galaxy.Api
{
	public class IStats
	{
		// Unlocked achievements by API name, with their unlock time (seconds since 1970).
		readonly Dictionary<string, uint> unlockedAchievements = new Dictionary<string, uint>();

		internal IStats()
		{
		}

		// The retrieve listeners hear of it in ProcessData; the achievements are already in memory.
		public void RequestUserStatsAndAchievements()
		{
			GalaxyInstance.Post(() =>
			{
				foreach (var listener in GalaxyInstance.ListenerRegistrar().Get<IUserStatsAndAchievementsRetrieveListener>(ListenerType.USER_STATS_AND_ACHIEVEMENTS_RETRIEVE))
				{
					listener.OnUserStatsAndAchievementsRetrieveSuccess(GalaxyInstance.LocalUserID);
				}
			});
		}

		public void GetAchievement(string name, ref bool unlocked, ref uint unlockTime)
		{
			uint time;
			unlocked = unlockedAchievements.TryGetValue(name, out time);
			unlockTime = unlocked ? time : 0;
		}

		public void SetAchievement(string name)
		{
			if (!unlockedAchievements.ContainsKey(name))
			{
				unlockedAchievements[name] = (uint)System.DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			}
		}

		public void ClearAchievement(string name)
		{
			unlockedAchievements.Remove(name);
		}

		public void ResetStatsAndAchievements()
		{
			unlockedAchievements.Clear();
		}

		// The SDK would send the changes to the server here; the stand-in keeps them in memory only.
		public void StoreStatsAndAchievements()
		{
		}
	}
}
