// Stand-in for Galaxy.Api.ListenerType: the kinds of listener the game registers.
namespace Galaxy.Api
{
	public enum ListenerType
	{
		AUTH,
		USER_STATS_AND_ACHIEVEMENTS_RETRIEVE,
		OVERLAY_STATE_CHANGE
	}
}
