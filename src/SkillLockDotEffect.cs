/*
 * Shows a skill-lock visual on an entity for a fixed time: Init spawns it under the entity's
 * parent at its hurt box, and Update disables it and returns true once the entity is gone, dead or
 * the stopwatch started in the constructor ends.
 */
using UnityEngine;


public class SkillLockDotEffect : DoTEffect {

    #region Variables

    BaseEffect effectObject;

    #endregion
    #region Initialization / Update

    public SkillLockDotEffect(Entity targetEntity, float givenDuration) : base(string.Empty, string.Empty, 0, targetEntity) {

        // With interval damage off, damageInterval acts as the full duration of the lock.
        useInterval = false;
        damageInterval = givenDuration;
        damageStopwatchID = ChaosStopwatch.Begin(damageInterval);
    }

    public override bool Update() {
        if (parentEntity == null || parentEntity.health == null || parentEntity.health.healthStat.CurrentValue <= 0 || ChaosStopwatch.Check(damageStopwatchID)) {
            CleanUp();
            return true;
        }

        return false;
    }

    public override void Init() {
        if (parentEntity == null) {
            return;
        }

        effectObject = Globals.ChaosInst<BaseEffect>(SkillLockEffect.Prefab, parentEntity.transform.parent, parentEntity.hurtBoxTransform.position);
        effectObject.entity = parentEntity;
    }

    public override void CleanUp() {
        if (effectObject != null) {
            effectObject.Disable();
        }
    }

    #endregion
}
