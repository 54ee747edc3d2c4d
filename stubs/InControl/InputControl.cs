// Stand-in for InControl.InputControl: a named control of a device (a button or a stick axis).
namespace InControl
{
	public class InputControl : OneAxisInputControl
	{
		public InputControlType Target { get; private set; }

		public InputControl(InputControlType target)
		{
			Target = target;
		}
	}
}
