/*
 * Exposes a lazily loaded, cached prefab for a melee attack and adds no behaviour.
 */
using UnityEngine;
using Chaos;

public class FlameStrike : MeleeAttackObject {
    static GameObject prefab;
	public static GameObject Prefab {
		get {
			return prefab ?? (prefab = ChaosBundle.Get ("Assets/Prefabs/PlayerSkills/FlameStrikeBasic.prefab"));
		}
	}
}
