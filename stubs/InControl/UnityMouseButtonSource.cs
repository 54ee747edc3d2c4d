// Stand-in for InControl.UnityMouseButtonSource: a button source that is 1 while the mouse button is held.
using UnityEngine;

namespace InControl
{
	public class UnityMouseButtonSource : InputControlSource
	{
		public int ButtonId;

		public UnityMouseButtonSource(int buttonId)
		{
			ButtonId = buttonId;
		}

		public float GetValue(InputDevice inputDevice)
		{
			return Input.GetMouseButton(ButtonId) ? 1.0f : 0.0f;
		}
	}
}
