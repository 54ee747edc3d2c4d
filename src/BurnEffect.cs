/// <summary>
/// Flames on a burning entity (Effects/BurnEffect.prefab), spawned by BurnDoTEffect and disabled when
/// the burn ends.
/// </summary>
public class BurnEffect : BaseEffect
{
}
