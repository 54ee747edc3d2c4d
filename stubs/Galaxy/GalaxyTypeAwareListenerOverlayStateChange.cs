// Stand-in for Galaxy.Api.GalaxyTypeAwareListenerOverlayStateChange: names the ListenerType of IOverlayStateChangeListener.
namespace Galaxy.Api
{
	public abstract class GalaxyTypeAwareListenerOverlayStateChange : IOverlayStateChangeListener
	{
		public static ListenerType GetListenerType()
		{
			return ListenerType.OVERLAY_STATE_CHANGE;
		}
	}
}
