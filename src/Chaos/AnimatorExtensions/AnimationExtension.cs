using UnityEngine;

namespace Chaos.AnimatorExtensions
{
	/// <summary>
	/// Animator helpers for directional clips (the state name already holds the direction, e.g.
	/// "RunLeft") and for reading progress on the base layer. Times are normalized: 0 is the
	/// start of the clip, 1 its end.
	/// </summary>
	public static class AnimationExtension
	{
		/// <summary>
		/// Plays the state from startTime, restarting it if it is already playing.
		/// </summary>
		public static void PlayDirectional(this Animator anim, string stateName, int layer = -1, float startTime = 0f)
		{
			anim.Play(stateName, layer, startTime);
		}

		public static void PlayDirectional(this Animator anim, string stateName, float givenStartTime)
		{
			PlayDirectional(anim, stateName, -1, givenStartTime);
		}

		/// <summary>
		/// Plays the state without restarting it when it is already the one playing.
		/// </summary>
		public static void PlayDirSimple(this Animator anim, string stateName)
		{
			anim.Play(stateName);
		}

		/// <summary>
		/// Normalized time of the state playing on the base layer; past 1 once a looping clip
		/// has gone round.
		/// </summary>
		public static float GetAnimTime(this Animator anim)
		{
			return anim.GetCurrentAnimatorStateInfo(0).normalizedTime;
		}

		/// <summary>
		/// True once the state playing on the base layer has reached the given normalized time.
		/// </summary>
		public static bool AnimPlayed(this Animator anim, float threshold = 1f)
		{
			return GetAnimTime(anim) >= threshold;
		}

		/// <summary>
		/// The controller's clip with the given name, or null.
		/// </summary>
		public static AnimationClip GetAnimClip(this Animator anim, string clipName)
		{
			if (anim.runtimeAnimatorController == null)
				return null;

			foreach (AnimationClip clip in anim.runtimeAnimatorController.animationClips)
			{
				if (clip != null && clip.name == clipName)
					return clip;
			}

			return null;
		}

		/// <summary>
		/// Sets the animator's speed so the named clip lasts the given number of seconds.
		/// </summary>
		public static void AdjustAnimSpeed(this Animator anim, string clipName, float duration)
		{
			AdjustAnimSpeed(anim, GetAnimClip(anim, clipName), duration);
		}

		/// <summary>
		/// Sets the animator's speed so the clip lasts the given number of seconds; a missing
		/// clip or a duration of zero or less leaves the speed alone.
		/// </summary>
		public static void AdjustAnimSpeed(this Animator anim, AnimationClip clip, float duration)
		{
			if (clip == null || duration <= 0f)
				return;

			anim.speed = clip.length / duration;
		}
	}
}
