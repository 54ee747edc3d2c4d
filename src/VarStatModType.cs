/// <summary>
/// How a VarStatMod changes a stat. Mods of equal priority apply in this order (VarStat sorts by
/// priority, then by type), so an OverrideWithMods value is set first and the other mods still
/// scale it, while Absolute lands last.
/// </summary>
public enum VarStatModType
{
	OverrideWithMods,
	Additive,
	Multiplicative,
	LateMultiplicative,
	Override,
	Absolute,
	PriorityOverride
}
