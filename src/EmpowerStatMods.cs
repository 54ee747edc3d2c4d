/// <summary>
/// Shared mods for SkillState.SetEmpowered: the default one that signature equips use, and a
/// separate one for the debug menu so toggling it there never clears the default.
/// </summary>
public static class EmpowerStatMods
{
	public static readonly BoolVarStatMod DefaultEmpowerMod = new BoolVarStatMod("DefaultEmpower", true);
	public static readonly BoolVarStatMod DebugEmpowerMod = new BoolVarStatMod("DebugEmpower", true);
}
