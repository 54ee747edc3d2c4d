/// <summary>
/// Style of the splash behind an overhead number.
/// </summary>
public enum CritType
{
	Default,
	Heal
}
