// Stand-in for Galaxy.Api.IAuthListener: told how a sign-in went.
namespace Galaxy.Api
{
	public abstract class IAuthListener : IGalaxyListener
	{
		public enum FailureReason
		{
			FAILURE_REASON_UNDEFINED
		}

		public abstract void OnAuthSuccess();
		public abstract void OnAuthFailure(FailureReason failureReason);
		public abstract void OnAuthLost();
	}
}
