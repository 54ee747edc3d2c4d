/// <summary>
/// Mod priorities; Persistent (item bonuses) sits at VarStatMod's default priority of 10.
/// </summary>
public enum StatPriority
{
	Persistent = 10
}
