/// <summary>
/// The medium-sized rock chunk burst (Effects/RockMedDebrisEmitter.prefab); same calls and presets
/// as RockDebrisEmitter.
/// </summary>
public class RockMedDebrisEmitter : RockDebrisEmitter
{
}
