// Stands in for the engine's RuntimeAnimatorController: the clips an Animator's states play.
namespace UnityEngine
{
	public class RuntimeAnimatorController : Object
	{
		public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
	}
}
