/// <summary>
/// Poison tint; Green is the default (player) poison, enemy skills use Purple.
/// </summary>
public enum PoisonType
{
	Green,
	Purple,
	DarkGreen
}
