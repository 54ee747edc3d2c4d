// Stand-in for InControl.InputControlSource: where a mapped control reads its value from.
namespace InControl
{
	public interface InputControlSource
	{
		float GetValue(InputDevice inputDevice);
	}
}
