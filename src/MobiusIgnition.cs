using UnityEngine;

/// <summary>
/// Flaming strike of Mobius Ignition's combo; the melee object itself adds nothing, the skill
/// state hangs the detonation markers on what it hits.
/// </summary>
public class MobiusIgnition : MeleeAttackObject
{
	private static GameObject prefab;
	public static GameObject Prefab
	{
		get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/PlayerSkills/MobiusIgnition.prefab")); }
	}
}
