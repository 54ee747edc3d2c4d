/// <summary>
/// Stats a status effect can change.
/// </summary>
public enum VarStatType
{
	MoveSpeed
}
