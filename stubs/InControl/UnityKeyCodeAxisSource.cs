// Stand-in for InControl.UnityKeyCodeAxisSource: an axis source from two keys, -1, 0 or 1.
using UnityEngine;

namespace InControl
{
	/// <summary>
	/// Holding both keys gives 0; either one alone gives -1 or 1.
	/// </summary>
	public class UnityKeyCodeAxisSource : InputControlSource
	{
		public KeyCode negativeKeyCode;
		public KeyCode positiveKeyCode;

		public UnityKeyCodeAxisSource(KeyCode negativeKeyCode, KeyCode positiveKeyCode)
		{
			this.negativeKeyCode = negativeKeyCode;
			this.positiveKeyCode = positiveKeyCode;
		}

		public float GetValue(InputDevice inputDevice)
		{
			int axisValue = 0;
			if (Input.GetKey(negativeKeyCode))
			{
				axisValue--;
			}
			if (Input.GetKey(positiveKeyCode))
			{
				axisValue++;
			}
			return axisValue;
		}
	}
}
