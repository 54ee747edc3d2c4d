// Stand-in for Galaxy.Api.GalaxyTypeAwareListenerAuth: names the ListenerType of IAuthListener.
namespace Galaxy.Api
{
	public abstract class GalaxyTypeAwareListenerAuth : IAuthListener
	{
		public static ListenerType GetListenerType()
		{
			return ListenerType.AUTH;
		}
	}
}
