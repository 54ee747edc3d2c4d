/*
 * Tracks the ultimate's cooldown with a stopwatch. UltIsReady reads whether the stopwatch has
 * finished; setting it true stops the stopwatch, and setting it false restarts a cooldown of 30
 * seconds at DifficultyValue 0 down to 20 at 1. An entry with queueUltimate set counts as the real
 * ultimate and marks ultUsed. Leaving that entry restarts the cooldown and takes a screenshot.
 */
using UnityEngine;

public partial class Boss : Enemy
{
    public class BossUltimateState : BossSkillState
    {
        public bool queueUltimate;
        public bool isUltimate;
        public int ultCooldownStopwatchID;

        public Boss parent;

        public BossUltimateState(string newName, FSM newFSM, Boss newEnt) : base (newName, newFSM, newEnt) 
        {
            parent = newEnt;
        }

        public float GetUltCDTime { get { return Mathf.Lerp(30, 20, parent.DifficultyValue); } }
        public bool UltIsReady 
        {
            get { return ChaosStopwatch.Check(ultCooldownStopwatchID); }
            set 
            {
                if(value)
                    ChaosStopwatch.Stop(ultCooldownStopwatchID);
                else
                    ultCooldownStopwatchID = ChaosStopwatch.Begin(GetUltCDTime);
            }
        }

        #region State Functions
        public override void OnEnter()
        {
            base.OnEnter();

            if(queueUltimate)
            {
                queueUltimate = false;
                isUltimate = true;
                parent.ultUsed = true;
                parent.OverdriveBurst(80);
            }
        }

        public override void OnExit()
        {
            base.OnExit();

            if(isUltimate)
            {
                isUltimate = false;
                UltIsReady = false;
                parent.TakeScreenshot();
            }
        }
        #endregion
    }
}
