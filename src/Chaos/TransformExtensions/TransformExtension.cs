using UnityEngine;

namespace Chaos.TransformExtensions
{
	/// <summary>
	/// Child helpers for transforms.
	/// </summary>
	public static class TransformExtension
	{
		/// <summary>
		/// Destroys every child of the transform, at once when immediate is set, otherwise at
		/// the end of the frame.
		/// </summary>
		public static void DestroyChildren(this Transform transform, bool immediate = false)
		{
			for (int i = transform.childCount - 1; i >= 0; i--)
			{
				GameObject child = transform.GetChild(i).gameObject;

				if (immediate)
					Object.DestroyImmediate(child);
				else
					Object.Destroy(child);
			}
		}

		/// <summary>
		/// The component T on the child at the given path, or null when there is no such child.
		/// </summary>
		public static T FindAndGet<T>(this Transform transform, string childPath) where T : Component
		{
			Transform child = transform.Find(childPath);

			return child == null ? null : child.GetComponent<T>();
		}
	}
}
