using InControl;
using UnityEngine;

namespace Game.Tests
{
	/// <summary>
	/// A gamepad as InControl would describe it (an Xbox 360 pad): its face buttons and Start, read
	/// from the joystick buttons the host holds through UnityEngine.Input.SetKey.
	/// </summary>
	public class PadProfile : UnityInputDeviceProfile
	{
		public PadProfile()
		{
			Name = "Xbox 360 Controller";
			Meta = "Xbox 360 Controller";
			ButtonMappings = new[]
			{
				new InputControlMapping { Handle = "A", Target = InputControlType.Action1, Source = KeyCodeButton(KeyCode.JoystickButton0) },
				new InputControlMapping { Handle = "B", Target = InputControlType.Action2, Source = KeyCodeButton(KeyCode.JoystickButton1) },
				new InputControlMapping { Handle = "Start", Target = InputControlType.Start, Source = KeyCodeButton(KeyCode.JoystickButton7) }
			};
		}
	}
}
