/// <summary>
/// How a VarStatMod changes a stat. Mods of equal priority apply in this order (VarStat sorts by
/// priority, then by type), so an OverrideWithMods value is set first and the other mods still
/// scale it, while an Absolute value lands last and wins. Override is the same as Absolute: it sets
/// the value outright (a root's 0 speed, the hurt state's forced animation speed of 1).
/// </summary>
public enum VarStatModType
{
	OverrideWithMods,
	Additive,
	Multiplicative,
	LateMultiplicative,
	Absolute,
	Override = Absolute,
	PriorityOverride
}
