// Stand-in for InControl.UnityKeyCodeSource: a button source that is 1 while any of its keys is held.
using UnityEngine;

namespace InControl
{
	public class UnityKeyCodeSource : InputControlSource
	{
		public KeyCode[] keyCodeList;

		public UnityKeyCodeSource(params KeyCode[] keyCodeList)
		{
			this.keyCodeList = keyCodeList;
		}

		public float GetValue(InputDevice inputDevice)
		{
			for (int i = 0; i < keyCodeList.Length; i++)
			{
				if (Input.GetKey(keyCodeList[i]))
				{
					return 1.0f;
				}
			}
			return 0.0f;
		}
	}
}
