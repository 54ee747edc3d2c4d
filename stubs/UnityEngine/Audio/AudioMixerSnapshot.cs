// Stands in for the engine's AudioMixerSnapshot: a named state of its mixer; TransitionTo makes it the current one.
namespace UnityEngine.Audio
{
	public class AudioMixerSnapshot : Object
	{
		internal AudioMixerSnapshot(AudioMixer mixer, string name)
		{
			audioMixer = mixer;
			this.name = name;
		}

		public AudioMixer audioMixer { get; private set; }

		public void TransitionTo(float timeToReach)
		{
			audioMixer.currentSnapshot = this;
		}
	}
}
