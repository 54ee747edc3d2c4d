/// <summary>
/// Icon shown beside an overhead damage number.
/// </summary>
public enum OverheadNumberIcon
{
	None,
	DamageDown,
	DamageUp
}
