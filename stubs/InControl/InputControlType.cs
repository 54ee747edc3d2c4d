// Stand-in for InControl.InputControlType: the named controls of a device (the ones the game maps or reads).
namespace InControl
{
	public enum InputControlType
	{
		None,
		LeftStickX,
		LeftStickY,
		DPadUp,
		DPadDown,
		DPadLeft,
		DPadRight,
		Action1,
		Action2,
		Action3,
		Action4,
		LeftBumper,
		RightBumper,
		LeftTrigger,
		RightTrigger,
		RightStickButton,
		Start,
		Back,
		Select,
		Menu,
		Button10,
		Button13
	}
}
