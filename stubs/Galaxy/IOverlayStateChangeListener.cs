// Stand-in for Galaxy.Api.IOverlayStateChangeListener: told when the Galaxy overlay shows or hides
// (the stand-in has no overlay, so it is never called).
namespace Galaxy.Api
{
	public abstract class IOverlayStateChangeListener : IGalaxyListener
	{
		public abstract void OnOverlayStateChanged(bool overlayIsActive);
	}
}
