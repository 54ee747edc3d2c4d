using UnityEngine;

namespace Chaos.ParentObjectExtension
{
	/// <summary>
	/// Pooled effects played at an object's position.
	/// </summary>
	public static class PoolEmitExtension
	{
		/// <summary>
		/// A pooled dust emitter bursts minCount to maxCount particles in a circle of the given
		/// radius at the transform's position.
		/// </summary>
		public static void PoolEmitCircle(this Transform transform, int minCount, int maxCount, float radius)
		{
			PoolManager.GetPoolItem<DustEmitter>().EmitCircle(Random.Range(minCount, maxCount + 1), radius, -1f, -1f, transform.position);
		}
	}
}
