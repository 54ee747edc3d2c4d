/// <summary>
/// Boulder sprite; the value indexes Boulder.sprites, and FistLeft mirrors the FistRight sprite.
/// </summary>
public enum BoulderType
{
	Boulder,
	FistRight,
	FistLeft
}
