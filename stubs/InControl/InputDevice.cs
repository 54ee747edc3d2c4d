// Stand-in for InControl.InputDevice: a device with named controls, a left stick, a d-pad and a
// Direction that follows whichever of the two is pushed further. InputManager updates it once a frame.
using System;
using System.Collections.Generic;

namespace InControl
{
	public class InputDevice
	{
		// What InputManager.ActiveDevice answers while no device is attached: its controls stay at zero.
		public static readonly InputDevice Null = new InputDevice("None");

		readonly Dictionary<InputControlType, InputControl> controls = new Dictionary<InputControlType, InputControl>();

		public string Name { get; protected set; }
		public string Meta { get; protected set; }
		public Guid GUID { get; private set; }

		public TwoAxisInputControl LeftStick { get; } = new TwoAxisInputControl();
		public TwoAxisInputControl Direction { get; } = new TwoAxisInputControl();

		// The update count of InputManager at which a control of this device last changed.
		internal ulong LastChangeTick { get; private set; }

		public InputDevice(string name)
		{
			Name = name;
			Meta = "";
			GUID = Guid.NewGuid();
		}

		// A control the device does not map reads as zero and never pressed.
		public InputControl GetControl(InputControlType controlType)
		{
			InputControl control;
			if (!controls.TryGetValue(controlType, out control))
			{
				control = new InputControl(controlType);
				controls[controlType] = control;
			}
			return control;
		}

		public InputControl DPadUp { get { return GetControl(InputControlType.DPadUp); } }
		public InputControl DPadDown { get { return GetControl(InputControlType.DPadDown); } }
		public InputControl DPadLeft { get { return GetControl(InputControlType.DPadLeft); } }
		public InputControl DPadRight { get { return GetControl(InputControlType.DPadRight); } }
		public InputControl Action1 { get { return GetControl(InputControlType.Action1); } }
		public InputControl Action2 { get { return GetControl(InputControlType.Action2); } }
		public InputControl RightBumper { get { return GetControl(InputControlType.RightBumper); } }

		internal void Update(ulong updateTick)
		{
			foreach (var control in controls.Values)
			{
				control.BeginUpdate();
			}
			UpdateControls();
			bool changed = false;
			foreach (var control in controls.Values)
			{
				control.Commit();
				changed |= control.HasChanged;
			}

			float stickX = GetControl(InputControlType.LeftStickX).Value;
			float stickY = GetControl(InputControlType.LeftStickY).Value;
			LeftStick.UpdateWithAxes(stickX, stickY);
			float dpadX = DPadRight.Value - DPadLeft.Value;
			float dpadY = DPadUp.Value - DPadDown.Value;
			if (dpadX * dpadX + dpadY * dpadY > stickX * stickX + stickY * stickY)
			{
				Direction.UpdateWithAxes(dpadX, dpadY);
			}
			else
			{
				Direction.UpdateWithAxes(stickX, stickY);
			}

			if (changed)
			{
				LastChangeTick = updateTick;
			}
		}

		// Feeds this frame's values to the controls (GetControl(target).UpdateWithValue).
		protected virtual void UpdateControls()
		{
		}
	}
}
