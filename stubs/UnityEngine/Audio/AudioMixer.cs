// Stands in for the engine's AudioMixer: its groups (known by path, made on first ask), snapshots and exposed parameters.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
	public class AudioMixer : Object
	{
		private List<AudioMixerGroup> groups = new List<AudioMixerGroup>();
		private Dictionary<string, AudioMixerSnapshot> snapshots = new Dictionary<string, AudioMixerSnapshot>();
		private Dictionary<string, float> parameters = new Dictionary<string, float>();

		// The snapshot last transitioned to.
		internal AudioMixerSnapshot currentSnapshot;

		// The group at that path, then the groups below it.
		public AudioMixerGroup[] FindMatchingGroups(string subPath)
		{
			string path = subPath.Trim('/');
			List<AudioMixerGroup> found = new List<AudioMixerGroup>();
			foreach (AudioMixerGroup g in groups)
			{
				if (g.path == path)
					found.Insert(0, g);
				else if (g.path.StartsWith(path + "/"))
					found.Add(g);
			}
			if (found.Count == 0 || found[0].path != path)
			{
				AudioMixerGroup g = new AudioMixerGroup(this, path);
				groups.Add(g);
				found.Insert(0, g);
			}
			return found.ToArray();
		}

		public AudioMixerSnapshot FindSnapshot(string name)
		{
			AudioMixerSnapshot s;
			if (!snapshots.TryGetValue(name, out s))
			{
				s = new AudioMixerSnapshot(this, name);
				snapshots[name] = s;
			}
			return s;
		}

		public bool SetFloat(string name, float value)
		{
			parameters[name] = value;
			return true;
		}

		public bool GetFloat(string name, out float value)
		{
			return parameters.TryGetValue(name, out value);
		}
	}
}
