// Stands in for the engine's AnimatorStateInfo: a snapshot of the state an Animator layer is playing.
namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		private readonly int m_ShortNameHash;
		private readonly int m_FullPathHash;
		private readonly float m_NormalizedTime;
		private readonly float m_Length;
		private readonly float m_Speed;

		internal AnimatorStateInfo(int shortNameHash, int fullPathHash, float normalizedTime, float length, float speed)
		{
			m_ShortNameHash = shortNameHash;
			m_FullPathHash = fullPathHash;
			m_NormalizedTime = normalizedTime;
			m_Length = length;
			m_Speed = speed;
		}

		public int shortNameHash { get { return m_ShortNameHash; } }
		public int fullPathHash { get { return m_FullPathHash; } }
		// Whole part: loops completed; fraction: progress through the current loop.
		public float normalizedTime { get { return m_NormalizedTime; } }
		public float length { get { return m_Length; } }
		public float speed { get { return m_Speed; } }

		// Matches the state's name or its full path ("Base Layer.Name").
		public bool IsName(string name)
		{
			int hash = Animator.StringToHash(name);
			return hash == m_ShortNameHash || hash == m_FullPathHash;
		}
	}
}
