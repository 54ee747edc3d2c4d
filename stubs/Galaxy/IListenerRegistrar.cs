// Stand-in for Galaxy.Api.IListenerRegistrar: holds the listeners the game registers, by type.
using System.Collections.Generic;

namespace Galaxy.Api
{
	public class IListenerRegistrar
	{
		readonly Dictionary<ListenerType, List<IGalaxyListener>> listeners = new Dictionary<ListenerType, List<IGalaxyListener>>();

		internal IListenerRegistrar()
		{
		}

		public void Register(ListenerType listenerType, IGalaxyListener listener)
		{
			List<IGalaxyListener> list;
			if (!listeners.TryGetValue(listenerType, out list))
			{
				list = new List<IGalaxyListener>();
				listeners[listenerType] = list;
			}
			if (!list.Contains(listener))
			{
				list.Add(listener);
			}
		}

		internal List<T> Get<T>(ListenerType listenerType) where T : IGalaxyListener
		{
			var result = new List<T>();
			List<IGalaxyListener> list;
			if (listeners.TryGetValue(listenerType, out list))
			{
				foreach (var listener in list)
				{
					if (listener is T typed)
					{
						result.Add(typed);
					}
				}
			}
			return result;
		}

		internal void Clear()
		{
			listeners.Clear();
		}
	}
}
