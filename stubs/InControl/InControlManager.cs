// Stand-in for InControl.InControlManager: the scene component that updates InputManager each frame.
using UnityEngine;

namespace InControl
{
	public class InControlManager : MonoBehaviour
	{
		public bool dontDestroyOnLoad = true;

		void OnEnable()
		{
			if (dontDestroyOnLoad)
			{
				DontDestroyOnLoad(gameObject);
			}
		}

		void Update()
		{
			InputManager.Update();
		}
	}
}
