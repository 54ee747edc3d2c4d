// Stand-in for InControl.UnityInputDevice: a device built from a UnityInputDeviceProfile, reading the
// profile's key and mouse sources from the engine's Input each frame.
namespace InControl
{
	public class UnityInputDevice : InputDevice
	{
		public UnityInputDeviceProfile Profile { get; private set; }

		public UnityInputDevice(UnityInputDeviceProfile deviceProfile)
			: base(deviceProfile.Name)
		{
			Profile = deviceProfile;
			Meta = deviceProfile.Meta;
		}

		protected override void UpdateControls()
		{
			foreach (var mapping in Profile.AnalogMappings)
			{
				GetControl(mapping.Target).UpdateWithValue(mapping.Source.GetValue(this));
			}
			foreach (var mapping in Profile.ButtonMappings)
			{
				GetControl(mapping.Target).UpdateWithValue(mapping.Source.GetValue(this));
			}
		}
	}
}
