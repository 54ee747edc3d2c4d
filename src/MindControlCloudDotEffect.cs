/*
 * Temporarily switches an enemy's affiliation and shows a cloud effect on it for a set time. Init
 * sets affiliation false and spawns the cloud; Update ends the effect on death, loss of the entity
 * or stopwatch expiry, and CleanUp sets affiliation back to true and disables the cloud.
 */
using UnityEngine;


public class MindControlCloudDotEffect : DoTEffect {

    #region Variables

    [HideInInspector]
    public BaseEffect effectObject;
    Enemy enemyEntity;
    #endregion
    #region Initialization /Update

    public MindControlCloudDotEffect(Entity targetEntity, float givenDuration) : base(string.Empty, string.Empty, 0, targetEntity) {

        // damageInterval serves as the total duration, measured by the single stopwatch started
        // here.
        useInterval = false;
        damageInterval = givenDuration;
        damageStopwatchID = ChaosStopwatch.Begin(damageInterval);
    }

    public override bool Update() {
        if (parentEntity == null ||
            parentEntity.health == null ||
            parentEntity.health.healthStat.CurrentValue <= 0 ||
            ChaosStopwatch.Check(damageStopwatchID)) {

            CleanUp();
            return true;
        }

        return false;
    }

    public override void Init() {
        // Only Enemy targets are affected; for any other entity Init returns before creating a
        // cloud.
        enemyEntity = parentEntity as Enemy;

        if (enemyEntity == null) {
            return;
        }

        enemyEntity.SetAffiliation(false);

        if (effectObject == null) {
            CreateEffectObject();
        }
    }

    public override void CleanUp() {
        // The cast is repeated here so CleanUp works on its own, even when Init never ran.
        enemyEntity = parentEntity as Enemy;

        if (enemyEntity == null) {
            return;
        }

        enemyEntity.SetAffiliation(true);

        if (effectObject != null) {
            effectObject.Disable();
        }
    }

    public virtual void CreateEffectObject() {
        effectObject = Globals.ChaosInst<BaseEffect>(MindControlCloudEffect.Prefab, parentEntity.transform.parent, parentEntity.hurtBoxTransform.position);
        effectObject.entity = parentEntity;
    }
    #endregion
}
