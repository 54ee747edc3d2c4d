/// <summary>
/// Rock chunks thrown in one direction (Effects/Earth/RockBurstDirectionalEffect.prefab); the
/// localEulerAngles of an emit aim the burst.
/// </summary>
public class RockBurstDirectionalEffect : RockDebrisEmitter
{
}
