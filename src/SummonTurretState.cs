/*
 * Player skill state that places a Turret ally near the player when the skill executes. The turret
 * is tagged with the player's skill category and this skill's ID, marked as not an enemy, linked
 * to the player and added to the player's summons list.
 */
using UnityEngine;
using Chaos;

public partial class Player : Entity
{
    public class SummonTurretState : SkillState
    {
        public static string staticID = "SummonTurret";
        /// <summary>
        /// Static and assigned again by every constructor call, so all instances share the prefab
        /// loaded last.
        /// </summary>
        public static GameObject turretPrefab;
        private Turret currentST;

        public SummonTurretState(FSM parentFSM, Player parentEntity) :
            base(staticID, parentFSM, parentEntity)
        {
            SetAnimTimes(0f, 0.2f, 0.4f, 0.8f, 0.9f, 1f);
            turretPrefab = ChaosBundle.Get("Assets/Prefabs/Allies/Turret.prefab");
        }

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();
            // The turret spawns at a nearby free location, falling back to the player's position
            // when no location is found (zero vector).
            Vector3 spawnPos = GetAvailableNearbyLocation(parent.transform.position);
            if (spawnPos == Vector3.zero)
                spawnPos = parent.transform.position;
            currentST = this.ChaosInst<Turret>(turretPrefab, spawnPos);
            var currentST_GO = currentST.gameObject;
            // The skill category is added to the object's name, which tells the player's turrets
            // apart by category.
            currentST_GO.name += parent.skillCategory;

            currentST.skillCategory = parent.skillCategory;
            currentST.skillID = skillID;
            currentST.isEnemy = false;

            currentST.parentPlayer = parent;
            // Registering the object lets the player keep track of its summons.
            parent.playerSummonsList.Add(currentST.gameObject);
        }
    }
}
