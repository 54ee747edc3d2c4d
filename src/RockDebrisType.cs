/// <summary>
/// Rock debris look; the value is the row of the debris texture sheet.
/// </summary>
public enum RockDebrisType
{
	Default,
	Dark
}
