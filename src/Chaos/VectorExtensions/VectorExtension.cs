using UnityEngine;

namespace Chaos.VectorExtensions
{
	/// <summary>
	/// Random points around a position.
	/// </summary>
	public static class VectorExtension
	{
		/// <summary>
		/// A random point minDistance to maxDistance away from the vector, in a random direction
		/// (a maxDistance below zero means exactly minDistance away). yScale stretches the offset
		/// vertically. For example Randomize(1, 3) lands 1 to 3 units away, Randomize(1, 1, 1)
		/// exactly one unit away.
		/// </summary>
		public static Vector2 Randomize(this Vector2 vector, float minDistance, float maxDistance = -1f, float yScale = 1f)
		{
			float distance = maxDistance < 0f ? minDistance : Random.Range(minDistance, maxDistance);
			float angle = Random.Range(0f, 2f * Mathf.PI);

			return new Vector2(vector.x + Mathf.Cos(angle) * distance, vector.y + Mathf.Sin(angle) * distance * yScale);
		}

		/// <summary>
		/// As the Vector2 form, on x and y; z is kept.
		/// </summary>
		public static Vector3 Randomize(this Vector3 vector, float minDistance, float maxDistance = -1f, float yScale = 1f)
		{
			Vector2 randomized = Randomize(new Vector2(vector.x, vector.y), minDistance, maxDistance, yScale);

			return new Vector3(randomized.x, randomized.y, vector.z);
		}
	}
}
