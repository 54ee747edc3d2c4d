/*
 * Ready state played before each attack pattern. It plays the ready animation through the windup
 * and a flair on execute, then switches to the idle animation and the end flair at fixed fractions
 * of the exit timer. When the exit timer finishes, it chooses the next pattern and begins it
 * through TransitionToNextState.
 */
using UnityEngine;

public partial class Boss : Enemy
{
    public class BossReadyState : BossSkillState
    {
        public Boss parent;
        bool flairPlayed, flairEndPlayed;
        
        protected bool idlePlayed;
        protected string idleAnimName;
        protected float idleNormalizedTime = 0.33f;
        protected float endFlairNormalizedTime = 0.85f;
        
        public BossReadyState(string newName, FSM newFSM, Boss newEnt) : base (newName, newFSM, newEnt) 
        {
            parent = newEnt;
            disablePowerUpEffect = true; 
            castingAnimName = "Ready";  
            idleAnimName = parent.fsm.defaultStateName;
        }

        public override void OnEnter()
        {
            base.OnEnter();

            flairPlayed = false;
            flairEndPlayed = false;
            idlePlayed = false;

            parent.anim.Play(castingAnimName, -1, 0f);

            // The doubled exit time is split one third windup and two thirds exit. For example,
            // StdExitTime 0.5 gives a windup of 0.33 and an exit of 0.67.
            exitTime = StdExitTime * 2;

            float windupTime = exitTime * .33f;
            exitTime -= windupTime;

            windupStopwatchID = ChaosStopwatch.Begin(windupTime);
        }

        public override void WindupUpdate()
        {
            parent.anim.Play(castingAnimName, -1, 0f);
        }

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();

            if(!flairPlayed)
            {
                PlayFlair();
                flairPlayed = true;
            }
        }

        public override void Update()
        {
            base.Update();

            if(!flairEndPlayed && exitQueued)
            {
                // t is the elapsed fraction of the exit timer. The idle animation starts after
                // 0.33 and the end flair fires at 0.85.
                float t = ChaosStopwatch.GetTimePercentage(exitStopwatchID);
                
                if(!idlePlayed && t > idleNormalizedTime)
                {
                    parent.anim.Play(idleAnimName, -1, 0f);
                    idlePlayed = true;
                } 

                if(t >= 0.85f)
                {
                    PlayEndFlair();
                    flairEndPlayed = true;
                }
            }
        }

        public virtual void PlayFlair()
        {
            parent.anim.Play(castingAnimName, -1, .5f);
            CameraController.ShakeCamera(1);
            PoolManager.GetPoolItem<DustEmitter>().EmitCircle(70, .5f, -1f, -1f, parent.transform.position);
        }

        public virtual void PlayEndFlair()
        {
        }

        public override void ExitTransition()
        {
            StartAttackPattern();
        }

        public virtual void StartAttackPattern()
        {
            parent.attackPatternIndex = GetAttackPatternIndex();
            // Starting at -1 makes the increment in TransitionToNextState land on slot 0.
            parent.attackIndex = -1;
            parent.TransitionToNextState();
        }

        public virtual int GetAttackPatternIndex()
        {
            // The ultimate pattern is returned when its cooldown has finished. It is also forced
            // once when health is below forceUltHealthPercentage and the ultimate has not been
            // used.
            if(parent.bossUltimateState != null)
            {
                if(parent.bossUltimateState.UltIsReady)
                    return parent.bossUltimateAttackPatternIndex;
                
                else if(!parent.ultUsed && parent.health.HealthPercentage < parent.forceUltHealthPercentage)
                {
                    parent.bossUltimateState.UltIsReady = true;
                    return parent.bossUltimateAttackPatternIndex;
                }
            }

            // Adding 1 to count-1 and wrapping never repeats the current pattern. For example,
            // count 3, index 1 and a roll of 2 give 0.
            return (parent.attackPatternIndex + Random.Range(1, parent.attackPatternCount)) % (parent.attackPatternCount);
        }
    }
}
