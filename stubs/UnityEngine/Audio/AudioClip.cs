// Stands in for the engine's AudioClip: a named clip with its length in seconds (1 s unless set); nothing is decoded.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get; set; } = 1f;
		public AudioDataLoadState loadState { get; private set; } = AudioDataLoadState.Unloaded;

		public bool LoadAudioData()
		{
			loadState = AudioDataLoadState.Loaded;
			return true;
		}
	}
}
