/// <summary>
/// Size of a floor crack; picks the animation prefix (none, "Med", "Small").
/// </summary>
public enum FloorCrackEffectType
{
	Default,
	Medium,
	Small
}
