/*
 * Fire variant of the elemental burst. Its factories reuse the base factories with the fire
 * prefab, and Start adds a fire explosion whose size and particle counts follow the burst's scale.
 */
using UnityEngine;

public class FlameBurst : ElementalBurst
{
    #region Static Properties
    private static GameObject prefab;
    public const string standardSkillID = "FlameBurst";
    public const string burnSkillID = "FlameBurstBurn";
    #endregion

    #region Static Properties
    public static GameObject Prefab
    {
        get { return prefab == null ? prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/FlameBurst.prefab") : prefab; }
    }
    #endregion

    [HideInInspector]
    public Vector2 effectOffset = Vector2.zero;

    public override void Start()
    {
        base.Start();
        // Particle counts grow with scale and are truncated: a scale of 3 gives 45 and 75, and a
        // scale of 0.5 gives 7 and 12.
        FireExplosion.SpawnExplosion((Vector2)transform.position + effectOffset, scaleValue, 1, (int)(scaleValue * 15), (int)(scaleValue * 25));
    }

    public static FlameBurst CreateBurst(Vector3 givenPosition, string skillCategory = "", string skillID = "", int skillLevel = 1, float givenScale = 1)
    {
        // The cast succeeds only if the prefab's burst component is a FlameBurst; otherwise it
        // throws InvalidCastException.
        return (FlameBurst)ElementalBurst.CreateBurst(Prefab, givenPosition, skillCategory, skillID, skillLevel, givenScale);
    }

    public static FlameBurst CreateBurst(Vector3 givenPosition, AttackInfo givenAtkInfo, float givenScale = 1)
    {
        return (FlameBurst)ElementalBurst.CreateBurst(Prefab, givenPosition, givenAtkInfo, givenScale);
    }
}
