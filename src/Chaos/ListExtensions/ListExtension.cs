using System.Collections.Generic;

namespace Chaos.ListExtensions
{
	/// <summary>
	/// Random picks, shuffles and clean-up of lists. Random numbers come from the engine's
	/// Random, as elsewhere in the game.
	/// </summary>
	public static class ListExtension
	{
		/// <summary>
		/// Removes null entries, including engine objects that have been destroyed.
		/// </summary>
		public static void RemoveNullValues<T>(this List<T> list)
		{
			list.RemoveAll(item => item == null || (item is UnityEngine.Object obj && obj == null));
		}

		/// <summary>
		/// Shuffles the list in place (Fisher-Yates).
		/// </summary>
		public static void Shuffle<T>(this List<T> list)
		{
			for (int i = list.Count - 1; i > 0; i--)
			{
				int j = UnityEngine.Random.Range(0, i + 1);
				T temp = list[i];
				list[i] = list[j];
				list[j] = temp;
			}
		}

		/// <summary>
		/// A random element; the type's default for a null or empty list.
		/// </summary>
		public static T GetRandomValue<T>(this List<T> list)
		{
			if (list == null || list.Count == 0)
				return default(T);

			return list[UnityEngine.Random.Range(0, list.Count)];
		}
	}
}
