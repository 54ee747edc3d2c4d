/*
 * Summons an aqua bubble at the player's position. Movement stops and the area animation plays.
 * The bubble is instantiated and named with the player object's name appended. It gets this
 * skill's attack info at level 1, with the player as its parent object. Update only checks for
 * exit.
 */
using UnityEngine;

//Custom
using Chaos;
using Chaos.AnimatorExtensions;

public partial class Player : Entity
{
    public class SummonAquaBubbleState : SkillState
    {
        public static string staticID = "SummonAquaBubble";

        GameObject aquaBubbleObj;

        public SummonAquaBubbleState(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {

        }

        public override void OnEnter()
        {
            base.OnEnter();

            parent.movement.EndMovement();
            parent.anim.PlayDirectional(parent.PBAoEAnimStr, -1, animStartTime);

            aquaBubbleObj = Object.Instantiate(AquaBubble.Prefab, parent.transform.position, Quaternion.identity);
            aquaBubbleObj.name += parent.gameObject.name;

            AquaBubble aqb = aquaBubbleObj.GetComponent<AquaBubble>();
            aqb.attack.SetAttackInfo(parent.skillCategory, skillID, 1);
            aqb.parentObject = parent.gameObject;
        }

        public override void Update()
        {
            ExitToSkillOrRunOrIdle();
        }
    }
}
