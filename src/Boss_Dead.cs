/*
 * Death state for bosses. It clears the outline, stops movement, takes a screenshot and eases the
 * time scale. It then destroys the bossObjects holder, so all spawned boss effects vanish with the
 * boss.
 */
using UnityEngine;

public partial class Boss : Enemy
{
    public class BossDeadState : EnemyDeadState
    {
        public Boss parent;

        public BossDeadState(string newName, FSM newFSM, Boss newEnt) : base (newName, newFSM, newEnt) 
        {
            parent = newEnt;
            // Loot drops four units below the boss's origin point.
            lootSpawnLocation = parent.myOrigin + Vector3.down * 4;
        }

        public override void OnEnter()
        {
            base.OnEnter();
            parent.SetOutlineColor(Color.clear, Color.clear);
            parent.movement.EndMovement();
            parent.TakeScreenshot();

            TimeScaleController.StandardFreezeIntoEaseOutTimeScale();
           
            if(parent.bossObjects != null)
                GameObject.Destroy(parent.bossObjects.gameObject);
        }

        /// <summary>
        /// This empty override removes the base dead state's per-frame logic.
        /// </summary>
        public override void Update() 
        { 

        }
    }
}
