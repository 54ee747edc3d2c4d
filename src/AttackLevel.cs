/// <summary>
/// Named skill levels. Constants rather than an enum, since they are passed where an int level is
/// taken (Attack.SetAttackInfo).
/// </summary>
public static class AttackLevel
{
	public const int L3 = 3;
	public const int L4 = 4;
}
