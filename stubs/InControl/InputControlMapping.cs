// Stand-in for InControl.InputControlMapping: one profile entry, a source feeding a target control.
namespace InControl
{
	public class InputControlMapping
	{
		public string Handle;
		public InputControlType Target;
		public InputControlSource Source;
	}
}
