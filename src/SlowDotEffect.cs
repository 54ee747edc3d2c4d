/*
 * Slows an entity's movement and animation according to skill level, with a slow visual and sound.
 * Movement and dash speed modifiers are applied on the first Init and reapplied on each Refresh,
 * and stay until Update ends the effect on death, loss of entity or stopwatch expiry. The
 * animation slowdown is toggled in Update and kept only while the entity's current state name
 * contains Run, Chase, GoBack or Surround.
 */
using UnityEngine;
using System;


public class SlowDotEffect : DoTEffect {

    #region Variables

    [HideInInspector]
    public GameObject slowPrefab;
    [HideInInspector]
    public BaseEffect effectObject;

    /// <summary>
    /// effectIsActive tracks only the animation slowdown; slowApplied tracks the movement
    /// modifiers, which survive CleanUp.
    /// </summary>
    bool effectIsActive;
    bool effectAllowed;
    bool slowApplied;

    [HideInInspector]
    public NumVarStatMod slowMod;
    string parentStateName;

    public string modIDString = "SlowDot";
    public float slowValue = 0.5f;
    #endregion
    #region Initialization / Update

    public SlowDotEffect(string skillCat, string skillID, int newSkillLevel, Entity parentEntity, Entity attackEntity, bool instant = true) : base(skillCat, skillID, newSkillLevel, parentEntity, attackEntity, instant) {
        slowPrefab = ChaosBundle.Get("Assets/Prefabs/Effects/SlowEffect.prefab");
        useInterval = false;

        SetSlowValues(newSkillLevel);
        // The stopwatch uses the level-based damageInterval set just above, so the duration is
        // fixed here; level 3, for example, lasts 2 seconds.
        damageStopwatchID = ChaosStopwatch.Begin(damageInterval);
    }

    public override bool Update() {
        if (parentEntity == null ||
            parentEntity.health == null ||
            parentEntity.health.healthStat.CurrentValue <= 0 ||
            ChaosStopwatch.Check(damageStopwatchID)) {

            CleanUp();
            ToggleMovementMods(false);
            if (effectObject != null) {
                effectObject.Disable();
            }
            return true;
        }

        parentStateName = parentEntity.currentStateName;
        // Outside these states the animation slowdown is lifted; when the state returns, Init
        // restores it, and its effectObject and slowApplied checks keep it from making a second
        // visual or reapplying the movement modifiers.
        effectAllowed = parentStateName.Contains("Run") || parentStateName.Contains("Chase") || parentStateName.Contains("GoBack") || parentStateName.Contains("Surround");
        if (effectIsActive && !effectAllowed) {
            CleanUp();
        }

        if (!effectIsActive && effectAllowed) {
            Init();
        }

        return false;
    }

    /// <summary>
    /// After the base refresh, the sound replays and the movement modifiers are applied again.
    /// </summary>
    public override void Refresh(int hits = 0, float time = 0f) {
        base.Refresh(hits, time);

        PlayAudio();

        ToggleMovementMods(true);
    }

    public override void Init() {
        if (parentEntity == null) {
            return;
        }

        if (effectObject == null) {
            CreateEffectObject();
        }

        if (!slowApplied) {
            slowApplied = true;
            ToggleMovementMods(true);
        }

        effectIsActive = true;

        if (parentEntity.animSpeedHandler != null) {
            parentEntity.animSpeedHandler.Modify(slowMod, true);
        }
    }

    /// <summary>
    /// Replaces the base version without calling it, so only the level table in SetSlowValues
    /// decides duration and slow amount.
    /// </summary>
    public override void InitDotVars() {
        SetSlowValues(skillLevel);
    }

    /// <summary>
    /// Clears only the animation slowdown; Update's end branch removes the movement modifiers and
    /// the visual separately.
    /// </summary>
    public override void CleanUp() {
        effectIsActive = false;

        if (parentEntity == null) {
            return;
        }

        if (parentEntity.animSpeedHandler != null) {
            parentEntity.animSpeedHandler.Modify(slowMod, false);
        }
    }

    public virtual void SetSlowValues(int givenLevel) {
        // Levels below 1 count as 1, and levels above 4 fall to the default case: level 0 gives
        // 1.5 seconds and 0.375, level 9 gives 2.5 seconds and 0.75.
        skillLevel = Mathf.Max(1, givenLevel);

        switch (skillLevel) {
            case 1:
                damageInterval = 1.5f;
                slowValue = 0.375f;
                break;
            case 2:
                damageInterval = 1.75f;
                slowValue = 0.5f;
                break;
            case 3:
                damageInterval = 2;
                slowValue = 0.625f;
                break;
            case 4:
                damageInterval = 2.25f;
                slowValue = 0.6875f;
                break;
            default:
                damageInterval = 2.5f;
                slowValue = 0.75f;
                break;
        }

        // The modifier is multiplicative with the negated slow value, so at level 2 it is -0.5;
        // the same modifier serves movement, dash and animation speed.
        slowMod = new NumVarStatMod(modIDString, -slowValue, 7, VarStatModType.Multiplicative);
    }

    public virtual void ToggleMovementMods(bool status) {
        if (parentEntity == null || parentEntity.movement == null) {
            return;
        }

        parentEntity.movement.moveSpeedStat.Modify(slowMod, status);
        parentEntity.movement.dashSpeedStat.Modify(slowMod, status);
    }

    public virtual void CreateEffectObject() {
        effectObject = Globals.ChaosInst<BaseEffect>(slowPrefab, parentEntity.transform.parent, parentEntity.hurtBoxTransform.position);
        effectObject.entity = parentEntity;

        PlayAudio();
    }

    public virtual void PlayAudio() {
        // Plays at the entity's current position, both when the visual is first created and on
        // every Refresh.
        SoundManager.PlayAudioWithDistance("SlowEffect", parentEntity.transform.position);
    }
    #endregion
}
