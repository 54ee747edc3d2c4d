// Stand-in for InControl.InputManager: the attached devices, the active one (the last to change) and
// the attach/detach events. Update runs once a frame from InControlManager.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace InControl
{
	public static class InputManager
	{
		static readonly List<InputDevice> devices = new List<InputDevice>();
		static InputDevice activeDevice;
		static ulong updateTick;

		public static event Action<InputDevice> OnDeviceAttached;
		public static event Action<InputDevice> OnDeviceDetached;

		public static ReadOnlyCollection<InputDevice> Devices { get; } = devices.AsReadOnly();

		public static InputDevice ActiveDevice
		{
			get { return activeDevice ?? InputDevice.Null; }
		}

		public static void AttachDevice(InputDevice inputDevice)
		{
			if (devices.Contains(inputDevice))
			{
				return;
			}
			devices.Add(inputDevice);
			if (activeDevice == null)
			{
				activeDevice = inputDevice;
			}
			if (OnDeviceAttached != null)
			{
				OnDeviceAttached(inputDevice);
			}
		}

		public static void DetachDevice(InputDevice inputDevice)
		{
			if (!devices.Remove(inputDevice))
			{
				return;
			}
			if (activeDevice == inputDevice)
			{
				activeDevice = null;
			}
			if (OnDeviceDetached != null)
			{
				OnDeviceDetached(inputDevice);
			}
		}

		// A program start: no device attached, nobody listening.
		internal static void ResetState()
		{
			devices.Clear();
			activeDevice = null;
			OnDeviceAttached = null;
			OnDeviceDetached = null;
		}

		// Reads every device's sources into its controls; a device whose controls changed becomes active.
		public static void Update()
		{
			updateTick++;
			foreach (var device in devices)
			{
				device.Update(updateTick);
				if (device.LastChangeTick == updateTick)
				{
					activeDevice = device;
				}
			}
		}
	}
}
