// Stand-in for InControl.UnityInputDeviceProfile: a device description whose mappings turn keys and
// mouse buttons into controls. Devices read the mappings every frame, so edits to them apply at once.
using UnityEngine;

namespace InControl
{
	public class UnityInputDeviceProfile
	{
		public string Name { get; protected set; }
		public string Meta { get; protected set; }
		public string[] SupportedPlatforms { get; protected set; }
		public float Sensitivity { get; protected set; } = 1.0f;
		public float LowerDeadZone { get; protected set; } = 0.2f;
		public float UpperDeadZone { get; protected set; } = 0.9f;
		public InputControlMapping[] ButtonMappings { get; protected set; } = new InputControlMapping[0];
		public InputControlMapping[] AnalogMappings { get; protected set; } = new InputControlMapping[0];

		protected static InputControlSource MouseButton0 = new UnityMouseButtonSource(0);
		protected static InputControlSource MouseButton1 = new UnityMouseButtonSource(1);

		public static InputControlSource KeyCodeButton(params KeyCode[] keyCodeList)
		{
			return new UnityKeyCodeSource(keyCodeList);
		}

		public static InputControlSource KeyCodeAxis(KeyCode negativeKeyCode, KeyCode positiveKeyCode)
		{
			return new UnityKeyCodeAxisSource(negativeKeyCode, positiveKeyCode);
		}
	}
}
