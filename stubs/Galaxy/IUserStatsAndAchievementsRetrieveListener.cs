// Stand-in for Galaxy.Api.IUserStatsAndAchievementsRetrieveListener: told when a user's stats and
// achievements are loaded.
namespace Galaxy.Api
{
	public abstract class IUserStatsAndAchievementsRetrieveListener : IGalaxyListener
	{
		public enum FailureReason
		{
			FAILURE_REASON_UNDEFINED
		}

		public abstract void OnUserStatsAndAchievementsRetrieveSuccess(GalaxyID userID);
		public abstract void OnUserStatsAndAchievementsRetrieveFailure(GalaxyID userID, FailureReason failureReason);
	}
}
