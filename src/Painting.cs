/*
 * Makes a wooden destructible whose death counts toward a game statistic and unlocks an
 * achievement, and whose loot drops at an offset.
 */
using UnityEngine;
using Chaos;

public class Painting : WoodDestructible
{
    public override void InitFSM()
    {
        base.InitFSM();
        // Swaps the base Dead state for the painting version while the base states stay as they
        // are.
        fsm.ReplaceState(new PaintingDeadState("Dead", fsm, this));
    }

    public override void Start()
    {
        lootDropOffset = new Vector3(1f, -3f, 0); base.Start();
    }

    public class PaintingDeadState : DestructibleDeadState
    {
        public PaintingDeadState(string newName, FSM newFSM, Destructible newEnt) : base(newName, newFSM, newEnt){}
        /// <summary>
        /// Records the destroyed painting and unlocks the achievement before the normal death
        /// handling runs.
        /// </summary>
        public override void OnEnter()
        {
            GameDataManager.gameData.gameStats.UpdateIntStatValue(GameData.Stat.Painting, 1);
            AchievementManager.UnlockAchievement(Achievement.DestroyPaintings);
            base.OnEnter();
        }
    }
}
