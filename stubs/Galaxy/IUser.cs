// Stand-in for Galaxy.Api.IUser: signs the local user in; the auth listeners hear of it in ProcessData.
namespace Galaxy.Api
{
	public class IUser
	{
		internal IUser()
		{
		}

		public void SignIn()
		{
			GalaxyInstance.Post(() =>
			{
				foreach (var listener in GalaxyInstance.ListenerRegistrar().Get<IAuthListener>(ListenerType.AUTH))
				{
					listener.OnAuthSuccess();
				}
			});
		}
	}
}
