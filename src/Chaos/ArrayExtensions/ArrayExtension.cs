namespace Chaos.ArrayExtensions
{
	/// <summary>
	/// Random picks, shuffles and membership tests on arrays. Random numbers come from the
	/// engine's Random, as elsewhere in the game.
	/// </summary>
	public static class ArrayExtension
	{
		/// <summary>
		/// A random element; the type's default for a null or empty array.
		/// </summary>
		public static T GetRandomValue<T>(this T[] array)
		{
			if (array == null || array.Length == 0)
				return default(T);

			return array[UnityEngine.Random.Range(0, array.Length)];
		}

		public static bool Contains<T>(this T[] array, T value)
		{
			return array != null && System.Array.IndexOf(array, value) >= 0;
		}

		/// <summary>
		/// Shuffles the array in place (Fisher-Yates).
		/// </summary>
		public static void Shuffle<T>(this T[] array)
		{
			for (int i = array.Length - 1; i > 0; i--)
			{
				int j = UnityEngine.Random.Range(0, i + 1);
				T temp = array[i];
				array[i] = array[j];
				array[j] = temp;
			}
		}
	}
}
