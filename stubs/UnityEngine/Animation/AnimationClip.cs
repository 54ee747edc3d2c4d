// Stands in for the engine's AnimationClip: a named clip with its length in seconds (1 s unless set).
namespace UnityEngine
{
	public class AnimationClip : Object
	{
		public float length { get; set; } = 1f;
	}
}
