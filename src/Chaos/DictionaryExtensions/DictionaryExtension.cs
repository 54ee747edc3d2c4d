using System.Collections.Generic;

namespace Chaos.DictionaryExtensions
{
	/// <summary>
	/// Typed reads from dictionaries of boxed values.
	/// </summary>
	public static class DictionaryExtension
	{
		/// <summary>
		/// The value under the key cast to T; the type's default when the key is absent. A value
		/// of another type throws InvalidCastException, which StatData relies on to tell a
		/// per-level list from a single value.
		/// </summary>
		public static T GetValue<T>(this Dictionary<string, object> dict, string key)
		{
			object value;
			if (!dict.TryGetValue(key, out value))
				return default(T);

			return (T)value;
		}
	}
}
