/// <summary>
/// A four-way menu navigation direction read from a move vector; None when the stick is idle.
/// </summary>
public enum InputDirection
{
	None,
	Up,
	Down,
	Left,
	Right
}
