/// <summary>
/// Chest kinds, read from the loot table name; each has its own spawn/open animations
/// ("Spawning" + type, "Opened" + type, "OpenIdle" + type).
/// </summary>
public enum TreasureChestType
{
	Standard,
	Mini,
	MiniBoss,
	Boss,
	Elemental
}
