/*
 * Poison damage over time that adds a poison visual on top of the base effect's behaviour and
 * plays a distance-attenuated impact sound after the base InitDotVars.
 */
using UnityEngine;
using System;


public class PoisonDotEffect : DoTEffect {

    #region Variables

    public PoisonEffect poisonEffect;
    PoisonType poisonType;

    #endregion
    #region Initialization

    public PoisonDotEffect(string skillCat, string skillID, int newSkillLevel, Entity parentEntity, Entity attackEntity, bool instant = true) : base(skillCat, skillID, newSkillLevel, parentEntity, attackEntity, instant) {

        sfxName = "PoisonEffect";
        randomFacingDir = true;

        // Skill categories containing "Enemy" get the Purple poison type; any other category keeps
        // the enum's default value.
        if (skillCat.Contains("Enemy")) {
            poisonType = PoisonType.Purple;
        }
    }

    public override void Init() {
        base.Init();

        // base.Init runs first, then the visual is spawned at the entity and given its entity and
        // poison type.
        poisonEffect = GameObject.Instantiate(PoisonEffect.Prefab, parentEntity.transform.position, Quaternion.identity).GetComponent<PoisonEffect>();
        poisonEffect.entity = parentEntity;
        poisonEffect.poisonType = poisonType;
    }

    public override void InitDotVars() {
        base.InitDotVars();
        // The sound plays from the entity's position with 24 as its distance argument and the
        // standard pitch range.
        SoundManager.PlayAudioWithDistance("ImpactPoison", parentEntity.transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
    }

    /// <summary>
    /// Only the visual is disabled; the base CleanUp is not called.
    /// </summary>
    public override void CleanUp() {
        if (poisonEffect != null) {
            poisonEffect.Disable();
        }
    }

    #endregion
}
