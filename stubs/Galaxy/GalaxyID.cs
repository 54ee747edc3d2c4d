// Stand-in for Galaxy.Api.GalaxyID: the id of a Galaxy user.
namespace Galaxy.Api
{
	public class GalaxyID
	{
		readonly ulong id;

		public GalaxyID(ulong id)
		{
			this.id = id;
		}
	}
}
