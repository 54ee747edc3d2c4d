/*
 * Player skill state that raises a stone wall in front of the player. On entry it turns the player
 * toward the aim vector when there is one, plays the directional AoE animation, picks a wall
 * prefab by facing axis, and spawns the wall one unit out with a target four units out. Health and
 * lifetime come from the skill data. Update only checks for a way out of the state.
 */
using Chaos;
using UnityEngine;
using Chaos.AnimatorExtensions;

public partial class Player : Entity
{
    public class SummonStoneWallState : SkillState
    {
        public StoneWall horWallPrefab;
        public StoneWall vertWallPrefab;

        private float travelDistance;

        /// <summary>
        /// Unlike the other summon states, this one takes its state name from the caller.
        /// </summary>
        public SummonStoneWallState(string stateName, FSM parentFSM, Player parentEntity) :
            base(stateName, parentFSM, parentEntity)
        {
            allowSelfTransition = false;

            horWallPrefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/SummonedHorWall.prefab").GetComponent<StoneWall>();
            vertWallPrefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/SummonedVertWall.prefab").GetComponent<StoneWall>();
            travelDistance = 4f;
        }

        public override void OnEnter()
        {
            base.OnEnter();

            // A zero aim vector means no aim input, so the player keeps its current facing.
            Vector3 spawnRot = parent.inputDevice.GetAimVector();

            if (spawnRot != Vector3.zero)
            {
                parent.FaceTarget((Vector2)spawnRot + (Vector2)parent.transform.position, 4);
            }

            parent.anim.PlayDirectional(pbaoeAnimStr + parent.facingDirection);

            // The facing direction is turned into a unit axis vector; Down and any other value
            // fall through to Vector3.down.
            switch (parent.facingDirection)
            {
                case FacingDirection.Right:
                    spawnRot = Vector3.right;
                    break;
                case FacingDirection.Left:
                    spawnRot = Vector3.left;
                    break;
                case FacingDirection.Up:
                    spawnRot = Vector3.up;
                    break;
                default:
                    spawnRot = Vector3.down;
                    break;
            }

            StoneWall potentialPrefab = horWallPrefab;

            // Left and right facings use the vertical wall prefab, and up and down use the
            // horizontal one, so the wall lies across the path it travels.
            if (parent.facingDirection == FacingDirection.Right || parent.facingDirection == FacingDirection.Left)
            {
                potentialPrefab = vertWallPrefab;
            }

            // The wall spawns one unit from the hurt box along the facing axis and keeps the
            // prefab's own rotation.
            var currentWall = Object.Instantiate(potentialPrefab, parent.hurtBoxTransform.position + spawnRot, potentialPrefab.transform.rotation);
            currentWall.attack.SetAttackInfo(parent.skillCategory, skillID, currentLevel, isUltimate);
            currentWall.health.healthStat.SetInitialBaseValue(skillData.GetValue<int>("baseHealth"));
            currentWall.deactivationTime = skillData.GetValue<float>("duration");
            // For a hurt box at (0,0) facing Right, the wall spawns at (1,0) and its target is
            // (4,0).
            currentWall.targetVector = parent.hurtBoxTransform.position + spawnRot * travelDistance;
        }

        public override void Update()
        {
            ExitToSkillOrRunOrIdle();
        }
    }
}
