// Stand-in for Galaxy.Api.GalaxyTypeAwareListenerUserStatsAndAchievementsRetrieve: names the ListenerType of IUserStatsAndAchievementsRetrieveListener.
namespace Galaxy.Api
{
	public abstract class GalaxyTypeAwareListenerUserStatsAndAchievementsRetrieve : IUserStatsAndAchievementsRetrieveListener
	{
		public static ListenerType GetListenerType()
		{
			return ListenerType.USER_STATS_AND_ACHIEVEMENTS_RETRIEVE;
		}
	}
}
