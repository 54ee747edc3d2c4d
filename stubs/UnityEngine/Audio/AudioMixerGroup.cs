// Stands in for the engine's AudioMixerGroup: a named group of its mixer.
namespace UnityEngine.Audio
{
	public class AudioMixerGroup : Object
	{
		internal readonly string path;

		internal AudioMixerGroup(AudioMixer mixer, string path)
		{
			audioMixer = mixer;
			this.path = path;
			int slash = path.LastIndexOf('/');
			name = slash < 0 ? path : path.Substring(slash + 1);
		}

		public AudioMixer audioMixer { get; private set; }
	}
}
