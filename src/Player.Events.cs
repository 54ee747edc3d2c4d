/*
 * Declares the delegate signatures the player uses for events about itself, its skills, skill
 * slots and killed enemies. SkillApplyCondition is the only one that returns a value: a bool that
 * lets a handler answer a yes-or-no question about a skill.
 */
using UnityEngine;



using Chaos;

using System.Linq.Expressions;

public partial class Player : Entity {
    #region Events
    public delegate void PlayerEventHandler (Player player);

    public delegate void SkillEventHandler (SkillState givenSkill);

    public delegate bool SkillApplyCondition (SkillState givenSkill);

    public delegate void SkillApplyResult (SkillState givenSkill, bool givenStatus);

    public delegate void AssignSkillSlotEventHandler (SkillState newSkill, int skillSlot);

    public delegate void SkillCancelEventHandler (SkillState currentSkill, SkillState prevSkill);

    public delegate void EnemyKillEventHandler (Entity entity);
    #endregion
}
