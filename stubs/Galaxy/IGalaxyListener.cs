// Stand-in for Galaxy.Api.IGalaxyListener: the base of every listener.
namespace Galaxy.Api
{
	public abstract class IGalaxyListener
	{
	}
}
