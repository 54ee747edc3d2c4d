/*
 * Idle state between attack cycles. It waits a difficulty-scaled time with hurt reactions enabled,
 * and once a target exists it disables them and moves to the ready state. Returning from the hurt
 * state keeps the running timer instead of restarting it.
 */
using UnityEngine;

public partial class Boss : Enemy
{
    public class BossIdleState : IdleState
    {
        public bool waitTimeSet, ignoreWait, notHurt;
        public Boss parent;
        public float idleWaitTime;
        public int idleStopwatchID;
        public float minTime = 1.45f, maxTime = 2f;
        
        public BossIdleState(string newName, FSM newFSM, Boss newEnt) : base (newName, newFSM, newEnt) 
        {
            parent = newEnt;
            idleWaitTime = 0;
        }
        
        public override void OnEnter()
        {
            base.OnEnter();

            notHurt = !(fsm.previousState == parent.bossHurtState);

            if(notHurt)
            {
                idleStopwatchID = ChaosStopwatch.Begin(idleWaitTime);
                parent.AllowHurtState(true);
            }

            // This runs after the timer has begun, so the first idle uses the constructor's 0
            // wait. Later idles use 2 seconds at DifficultyValue 0, down to 1.45 seconds at 1.
            if(!waitTimeSet)
            {
                waitTimeSet = true;
                idleWaitTime = Mathf.Lerp(maxTime, minTime, parent.DifficultyValue);
            }
        }

        public override void Update()
        {
            if(ChaosStopwatch.Check(idleStopwatchID))
            {
                // Without a target the boss stays idle and retries every frame.
                if(parent.UpdateTargetInfo() == null || parent.closestTargetInfo.entity == null)    
                    return;

                parent.AllowHurtState(false);
                fsm.ChangeState(parent.bossReadyState.name, false);
            }
        }
    }
}
