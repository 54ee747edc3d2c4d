// Stand-in for the GOG Galaxy SDK entry point (Galaxy.Api.GalaxyInstance): a local sign-in and
// achievements service. Answers are queued and reach the registered listeners in ProcessData, as the
// SDK's do; nothing leaves the machine.
using System;
using System.Collections.Generic;

namespace Galaxy.Api
{
	public static class GalaxyInstance
	{
		static readonly IUser user = new IUser();
		static readonly IStats stats = new IStats();
		static readonly IListenerRegistrar listenerRegistrar = new IListenerRegistrar();
		static readonly List<Action> pendingCallbacks = new List<Action>();

		// The signed-in local user.
		internal static readonly GalaxyID LocalUserID = new GalaxyID(1);

		public static void Init(string clientID, string clientSecret)
		{
		}

		public static IUser User()
		{
			return user;
		}

		public static IStats Stats()
		{
			return stats;
		}

		public static IListenerRegistrar ListenerRegistrar()
		{
			return listenerRegistrar;
		}

		// Delivers the answers queued before this call; answers queued by a listener wait for the next one.
		public static void ProcessData()
		{
			var callbacks = pendingCallbacks.ToArray();
			pendingCallbacks.Clear();
			foreach (var callback in callbacks)
			{
				callback();
			}
		}

		public static void Shutdown()
		{
			pendingCallbacks.Clear();
			listenerRegistrar.Clear();
		}

		internal static void Post(Action callback)
		{
			pendingCallbacks.Add(callback);
		}
	}
}
