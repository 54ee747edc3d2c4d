// Stands in for the engine's AudioSource: nothing is heard; a clip counts as playing for its length.
using UnityEngine.Audio;

namespace UnityEngine
{
	// Playing time runs at the source's pitch in real time (unscaled), as the engine's audio does; a looping clip
	// plays until stopped.
	public class AudioSource : Behaviour
	{
		private bool playing;
		private bool paused;
		// Seconds of the clip played before the last start or resume.
		private float playedBefore;
		private float resumedAt;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public AudioMixerGroup outputAudioMixerGroup { get; set; }

		public bool isPlaying
		{
			get
			{
				if (!playing || paused || clip == null)
					return false;
				if (loop)
					return true;
				return Played() < clip.length;
			}
		}

		public void Play()
		{
			playing = true;
			paused = false;
			playedBefore = 0f;
			resumedAt = Time.unscaledTime;
		}

		public void Stop()
		{
			playing = false;
			paused = false;
			playedBefore = 0f;
		}

		public void Pause()
		{
			if (!playing || paused)
				return;
			playedBefore = Played();
			paused = true;
		}

		public void UnPause()
		{
			if (!paused)
				return;
			paused = false;
			resumedAt = Time.unscaledTime;
		}

		private float Played()
		{
			if (paused)
				return playedBefore;
			return playedBefore + (Time.unscaledTime - resumedAt) * Mathf.Abs(pitch);
		}
	}
}
