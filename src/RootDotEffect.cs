/*
 * Roots an entity for a set time by overriding its move and dash speed to 0 and adding a
 * knockback-ignore modifier, with a root visual spawned at its hurt box. Init applies the
 * modifiers once, and Update removes them and plays the visual's Destroy animation when the entity
 * is gone, dead or the stopwatch ends. The static ToggleMovementMods lets other code apply or lift
 * the same kind of modifiers under its own ID.
 */
using UnityEngine;


public class RootDotEffect : DoTEffect {

    #region Variables

    GameObject rootEffectPrefab;
    BaseEffect effectObject;
    Animator effectAnim;

    const string rootModID = "RootDot";
    bool rootApplied;

    /// <summary>
    /// Shared across all roots and rebuilt on every ToggleMovementMods call, so they always hold
    /// the modifiers from the latest call.
    /// </summary>
    static NumVarStatMod rootNumMod;
    static BoolVarStatMod rootBoolMod;

    #endregion
    #region Properties

    #endregion
    #region Initialization / Update

    public RootDotEffect(string skillCat, string skillID, int newSkillLevel, Entity parentEntity, Entity attackEntity, bool instant = true, float duration = 2f) : base(skillCat, skillID, newSkillLevel, parentEntity, attackEntity, instant) {

        useInterval = false;
        // Players in PvP are rooted for 0.4 of the duration: the default 2 seconds becomes 0.8.
        damageInterval = duration * (GameController.pvpOn && parentEntity is Player ? 0.4f : 1);
        damageStopwatchID = ChaosStopwatch.Begin(damageInterval);

        rootEffectPrefab = ChaosBundle.Get("Assets/Prefabs/Effects/RootEffect.prefab");
    }

    public override bool Update() {
        if (parentEntity == null ||
            parentEntity.health == null ||
            parentEntity.health.healthStat.CurrentValue <= 0 ||
            ChaosStopwatch.Check(damageStopwatchID)) {

            ToggleMovementMods(parentEntity, false, true, true, rootModID);
            if (effectObject != null) {
                // The visual is not disabled here; layer -1 lets the Animator pick the first state
                // named Destroy, and time 0 restarts it from the beginning.
                effectAnim.Play("Destroy", -1, 0f);
            }

            return true;
        }

        return false;
    }

    public override void Init() {
        if (parentEntity == null) {
            return;
        }

        if (effectObject == null) {
            effectObject = GameObject.Instantiate(rootEffectPrefab, parentEntity.hurtBoxTransform.position, Quaternion.identity).GetComponent<BaseEffect>();
            effectObject.entity = parentEntity;
            effectAnim = effectObject.GetComponent<Animator>();
        }


        // This guard keeps repeated Init calls from adding the modifiers twice.
        if (!rootApplied) {
            rootApplied = true;
            ToggleMovementMods(parentEntity, true, true, true, rootModID);
        }
    }

    public static void ToggleMovementMods(Entity givenEntity, bool status, bool setMovement = true, bool setKnockback = true, string modID = rootModID) {
        if (givenEntity == null) {
            return;
        }

        rootNumMod = GetRootNumMod(modID);
        rootBoolMod = GetRootBoolMod(modID);

        // Each part is optional and skipped when the entity lacks the matching component, so an
        // entity without movement can still be made to ignore knockback.
        if (setMovement && givenEntity.movement != null) {
            givenEntity.movement.moveSpeedStat.Modify(rootNumMod, status);
            givenEntity.movement.dashSpeedStat.Modify(rootNumMod, status);
        }

        if (setKnockback && givenEntity.health != null) {
            givenEntity.health.ignoreKnockbackVarStat.Modify(rootBoolMod, status);
        }
    }

    static NumVarStatMod GetRootNumMod(string modID = rootModID) {
        // An Override modifier with value 0, so move and dash speed read 0 while it is applied.
        return new NumVarStatMod(modID, 0, 7, VarStatModType.Override);
    }
    static BoolVarStatMod GetRootBoolMod(string modID = rootModID) {
        return new BoolVarStatMod(modID, Health.skillIgnoreMod);
    }
    #endregion
}
