using UnityEngine;

/// <summary>
/// The rare chest that takes a standard chest's place; it drops from the elemental loot table.
/// </summary>
public class TreasureChestElemental : TreasureChest
{
	private static GameObject prefab;
	public static new GameObject Prefab => prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Environment/Destructibles/TreasureChestElemental.prefab"));

	public override void Start()
	{
		lootTableName = "TreasureChestElemental";
		// An elemental chest is never swapped again.
		preventElemental = true;
		base.Start();
	}
}
