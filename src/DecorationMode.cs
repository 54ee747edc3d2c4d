/// <summary>
/// Which decorations a Decorator pass places: across the whole grid, inside one room, or along
/// a hallway.
/// </summary>
public enum DecorationMode
{
	Global,
	Room,
	Hallway
}
