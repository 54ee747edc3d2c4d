// Stands in for the engine's Animator: nothing is animated; it keeps the state last played and its parameters.
using System.Collections.Generic;

namespace UnityEngine
{
	// The state's normalized time grows with game time times speed over the length of the controller's clip
	// named like the state (1 s when there is none).
	public class Animator : Behaviour
	{
		private const string baseLayerName = "Base Layer";

		private int stateHash;
		private int statePathHash;
		private float stateLength = 1f;
		private bool hasState;
		// normalizedTime = startNormalizedTime + (Time.time - startTime) * speed / stateLength
		private float startNormalizedTime;
		private float startTime;
		private float m_Speed = 1f;

		private Dictionary<int, float> floats = new Dictionary<int, float>();
		private Dictionary<int, int> ints = new Dictionary<int, int>();
		private Dictionary<int, bool> bools = new Dictionary<int, bool>();

		public RuntimeAnimatorController runtimeAnimatorController { get; set; }

		public float speed
		{
			get { return m_Speed; }
			set
			{
				// Time played so far keeps the old speed.
				startNormalizedTime = CurrentNormalizedTime();
				startTime = Time.time;
				m_Speed = value;
			}
		}

		public void Play(string stateName)
		{
			Play(stateName, -1, float.NegativeInfinity);
		}

		// Without a normalized time the state starts from its beginning, unless it is already playing.
		public void Play(string stateName, int layer, float normalizedTime = float.NegativeInfinity)
		{
			int hash = StringToHash(stateName);
			if (float.IsNegativeInfinity(normalizedTime) && hasState && hash == stateHash)
				return;
			StartState(hash, StringToHash(baseLayerName + "." + stateName), ClipLength(stateName), normalizedTime);
		}

		public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			if (float.IsNegativeInfinity(normalizedTime) && hasState && (stateNameHash == stateHash || stateNameHash == statePathHash))
				return;
			StartState(stateNameHash, stateNameHash, ClipLength(stateNameHash), normalizedTime);
		}

		public void StopPlayback()
		{
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo(stateHash, statePathHash, CurrentNormalizedTime(), stateLength, m_Speed);
		}

		public void SetFloat(string name, float value) { floats[StringToHash(name)] = value; }
		public float GetFloat(string name) { float v; return floats.TryGetValue(StringToHash(name), out v) ? v : 0f; }
		public void SetInteger(string name, int value) { ints[StringToHash(name)] = value; }
		public int GetInteger(string name) { int v; return ints.TryGetValue(StringToHash(name), out v) ? v : 0; }
		public void SetBool(string name, bool value) { bools[StringToHash(name)] = value; }
		public bool GetBool(string name) { bool v; return bools.TryGetValue(StringToHash(name), out v) && v; }
		// A trigger is a bool that stays set until reset (no transition here consumes it).
		public void SetTrigger(string name) { bools[StringToHash(name)] = true; }
		public void ResetTrigger(string name) { bools[StringToHash(name)] = false; }

		// The engine's hash of a state or parameter name: CRC-32 of its text.
		public static int StringToHash(string name)
		{
			uint crc = 0xFFFFFFFF;
			foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name))
			{
				crc ^= b;
				for (int k = 0; k < 8; k++)
					crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
			}
			return (int)~crc;
		}

		private void StartState(int hash, int pathHash, float length, float normalizedTime)
		{
			hasState = true;
			stateHash = hash;
			statePathHash = pathHash;
			stateLength = length;
			startNormalizedTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
			startTime = Time.time;
		}

		private float CurrentNormalizedTime()
		{
			if (!hasState)
				return 0f;
			return startNormalizedTime + (Time.time - startTime) * m_Speed / stateLength;
		}

		// The length of the controller's clip named like the state, else 1 s.
		private float ClipLength(string stateName)
		{
			return ClipLength(StringToHash(stateName));
		}

		private float ClipLength(int hash)
		{
			if (runtimeAnimatorController != null)
			{
				foreach (AnimationClip clip in runtimeAnimatorController.animationClips)
				{
					if (clip != null && StringToHash(clip.name) == hash && clip.length > 0f)
						return clip.length;
				}
			}
			return 1f;
		}
	}
}
