/// <summary>
/// The four directions an entity faces, and Neutral for none. The names are appended to
/// animation names ("Run" + Left gives "RunLeft").
/// </summary>
public enum FacingDirection
{
	Up,
	Right,
	Down,
	Left,
	Neutral
}
