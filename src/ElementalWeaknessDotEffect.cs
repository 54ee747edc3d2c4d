/*
 * Scales how an entity's health treats one element for a fixed time by adding a multiplicative
 * modifier to that element's entry in the health's modifier table. Init adds it, and Update
 * removes it once the entity is gone, dead, or the stopwatch ends, then returns true to mark the
 * effect finished.
 */
using UnityEngine;

public class ElementalWeaknessDotEffect : DoTEffect {

    #region Variables

    GameObject effectPrefab;
    BaseEffect effectObject;
    ElementType element;
    NumVarStatMod elementMod;
    Health parentHealth;

    #endregion
    #region Initialization / Update

    public ElementalWeaknessDotEffect(Entity givenEntity, ElementType givenElement, float givenMultiplier, float givenDuration) : base(string.Empty, string.Empty, 0, givenEntity, null) {

        // With no entity the constructor stops here, leaving ID, the stopwatch and the modifier
        // unset; Init and ToggleMods check the entity and health before touching them.
        if (givenEntity == null) {
            return;
        }

        // The modifier below carries this same ID, e.g. ElementType.Fire gives "FireWeakDotMod".
        ID = givenElement.ToString() + "WeakDotMod";

        // With interval damage off, damageInterval is the whole duration and a single stopwatch
        // check ends the effect.
        useInterval = false;
        damageInterval = givenDuration;
        damageStopwatchID = ChaosStopwatch.Begin(damageInterval);

        parentHealth = givenEntity.health;
        element = givenElement;
        elementMod = new NumVarStatMod(ID, givenMultiplier, 10, VarStatModType.Multiplicative);
    }

    public override bool Update() {
        if (parentEntity == null || parentHealth == null || parentHealth.healthStat.CurrentValue <= 0 || ChaosStopwatch.Check(damageStopwatchID)) {
            CleanUp();
            // Removing the modifier undoes what Init added; the visual, if one was created, is
            // disabled right after.
            ToggleMods(false);
            if (effectObject != null) {
                effectObject.Disable();
            }
            return true;
        }

        return false;
    }

    public override void Init() {
        if (parentEntity == null) {
            return;
        }

        if (effectObject == null && effectPrefab != null) {
            CreateEffectObject();
        }

        ToggleMods(true);
    }

    void ToggleMods(bool status) {
        if (parentEntity == null || parentHealth == null) {
            return;
        }

        // Since some elements are never applied to entites on the enemy team
        if (parentHealth.elemModDict.ContainsKey(element)) {
            parentHealth.elemModDict[element].Modify(elementMod, status);
        }
    }

    void CreateEffectObject() {
        // The visual is placed under the entity's parent at its hurt box position and told which
        // entity it belongs to.
        effectObject = Globals.ChaosInst<BaseEffect>(effectPrefab, parentEntity.transform.parent, parentEntity.hurtBoxTransform.position);
        effectObject.entity = parentEntity;
    }
    #endregion
}
