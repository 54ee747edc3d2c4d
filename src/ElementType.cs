/// <summary>
/// Element kinds; EarthMage and EarthRogue pick Earth before base Awake.
/// </summary>
public enum ElementType
{
	Fire,
	Air,
	Earth,
	Lightning,
	Water,
	Chaos,
	Neutral,
	Ice,
	Poison,
	Wind
}
