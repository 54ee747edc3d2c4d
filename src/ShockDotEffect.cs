/*
 * Shock damage over time that spawns a shock visual on its target in Init and disables it in
 * CleanUp, lowering the skill level for players in PvP.
 */
using UnityEngine;


public class ShockDotEffect : DoTEffect {

    #region Variables

    static GameObject shockPrefab;
    public BaseEffect shockEffect;

    #endregion
    #region Properties

    public static GameObject ShockPrefab {
        get {
            if (shockPrefab == null) {
                shockPrefab = ChaosBundle.Get("Assets/Prefabs/Effects/ShockEffect.prefab");
            }

            return shockPrefab;
        }
    }
    #endregion
    #region Initialization

    public ShockDotEffect(string skillCat, string skillID, int newSkillLevel, Entity parentEntity, Entity attackEntity, bool instant = true) : base(skillCat, skillID, newSkillLevel, parentEntity, attackEntity, instant) {


    }

    public override void Init() {
        // The level drops by one and is clamped to 1–5 before base.Init, so anything base.Init
        // reads from skillLevel sees the lowered value: 3 becomes 2, 1 stays 1, 7 becomes 5.
        if (GameController.pvpOn && parentEntity is Player) {
            skillLevel = Mathf.Clamp(skillLevel - 1, 1, 5);
        }

        base.Init();

        shockEffect = GameObject.Instantiate(ShockPrefab, parentEntity.transform.position, Quaternion.identity).GetComponent<BaseEffect>();
        shockEffect.entity = parentEntity;
    }

    public override void CleanUp() {
        // Only the visual is disabled; the base CleanUp is not called.
        shockEffect.Disable();
    }
    #endregion
}
