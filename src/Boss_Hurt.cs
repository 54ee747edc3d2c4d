/*
 * Hurt state that turns repeated hits into a combo stun. A fresh stun starts a timer at
 * baseHurtDuration and counts one hit. Each re-entry from itself counts another hit and extends
 * the timer by a shrinking amount, capped at maxHurtDuration. Heavy damage since the stun began
 * ends the timer early instead. When the timer expires, the state announces the combo and moves to
 * the ready state, and leaving for any state without "Hurt" in its name clears the counter and the
 * stun effect.
 */
using UnityEngine;

public partial class Boss : Enemy
{
    public class BossHurtState : EnemyHurtState
    {
        public string animName = "Hurt";
        public float baseHurtDuration;
        public float maxHurtDuration;
        public int hurtStopwatchID;
        public float durationIncreaseMultiplier = 1;
        public AttackInfo lastAttackInfo;
        public int hitCounter = 0;
        bool varsSet;
        public float stunOverrideValue = 2;
        public float maxDmgMultiplier = .5f;
        public float hitToDmgRatio = .02f;
        public int minComboCount = 5;
        float recoveryHealthPercentage, maxHealthDiff = .3f;

        public Boss parent;

        public BossHurtState(string newName, FSM newFSM, Boss newEnt) : base (newName, newFSM, newEnt) 
        {
            parent = newEnt;
            Reset();
        }

        public virtual void SetHurtVars()
        {
            // For example, DifficultyValue 0 gives 1 second and 1 gives 0.7 seconds, with the cap
            // at twice that.
            baseHurtDuration = Mathf.Lerp(1, 0.7f, parent.DifficultyValue);
            maxHurtDuration = baseHurtDuration * 2;
        }

        public override void OnEnter()
        {
            // Computed once on the first hurt, so later difficulty changes do not alter the
            // durations.
            if(!varsSet) 
            {
                varsSet = true;
                SetHurtVars();
            }

            if(animName != string.Empty)
                parent.anim.Play(animName, -1, 0f);
            
            PlayHurtAudio();
            
            lastAttackInfo = parent.health.lastAttack;

            // Entering from another state starts a new stun. The recovery threshold is set 0.3
            // below the current health fraction, for example 0.5 when entering at 0.8.
            if(fsm.previousStateName != name)
            {
                HandleDurationIncrease(true);
                recoveryHealthPercentage = parent.health.HealthPercentage - maxHealthDiff;
            }
            
            else if(parent.health.HealthPercentage < recoveryHealthPercentage) // big damage taken, would take forever to recover due to capping hit counter, so this forces it to be stun recovered! 
            {
                // Health has dropped below the threshold, so the stun timer is stopped instead of
                // extended.
                ChaosStopwatch.Stop(hurtStopwatchID);
                parent.OverdriveBurst(200);
            }

            else HandleDurationIncrease();

            HandleStunEffect();
            
            if(parent.health != null)  
                parent.ApplyKnockback(lastAttackInfo);

            // Once the combo reaches minComboCount, every further hit broadcasts the running
            // count.
            if(hitCounter >= minComboCount)
                GameUI.BroadcastNoticeMessage(hitCounter + TextManager.GetUIText("bossRoom-comboCounter"), 3);
        }

        public override void Update()
        {
            exitHurtState = ChaosStopwatch.Check(hurtStopwatchID);

            if(exitHurtState)
            {
                if(hitCounter >= minComboCount)
                    GameController.stageTitleUI.AnnounceCombo(hitCounter);

                if(hitCounter >= 50)    
                    AchievementManager.UnlockAchievement(Achievement.HitSpellCombo);

                ExitTransition();
            }

        }

        public override void OnExit()
        {
            // Hurt-to-hurt transitions keep the combo and stun effect alive, and any other target
            // state resets them.
            if(!parent.fsm.nextStateName.Contains("Hurt"))
                Reset();
        }

        public override void ExitTransition()
        {
            fsm.ChangeState(parent.bossReadyState.name);
        }

        public virtual void Reset(bool playStunRecoveryFX = true)
        {
            hitCounter = 0;
            parent.AllowHurtState(false);

            if(stunEffect != null)
            {
                // The stun effect's flag is true only when the next state is a fall and not a
                // death.
                stunEffect.Stop(!fsm.nextStateName.Contains("Dead") && (fsm.nextStateName.Contains("Fall")));
                stunEffect = null;
            }
        }

        public virtual void HandleDurationIncrease(bool first = false)
        {
            if(first)
            {
                hitCounter = 1;
                hurtStopwatchID = ChaosStopwatch.Begin(baseHurtDuration);
            }
            
            else
            {
                if(lastAttackInfo != null && !lastAttackInfo.skillID.Contains("Status"))
                    hitCounter ++;

                // Each hit adds a share of the base duration that shrinks with the hit count. For
                // example, with base 1, multiplier 1, hitCounter 4 and 0.5 seconds left, this
                // gives min(2, 0.25 + 0.5) = 0.75. Status-effect hits extend the timer but do not
                // raise the count.
                hurtStopwatchID = ChaosStopwatch.Begin(Mathf.Min(maxHurtDuration, durationIncreaseMultiplier * baseHurtDuration / hitCounter + ChaosStopwatch.GetRemainingTime(hurtStopwatchID)));
            }
        }

        public virtual void HandleStunEffect()
        {
            if(stunEffect != null)     
            {
                // The existing effect is re-pointed at the newly begun stopwatch, and otherwise
                // one is taken from the pool 3.25 units above the boss.
                stunEffect.Readjust(-1f, hurtStopwatchID);
            }
            
            else
            {
                stunEffect = PoolManager.GetPoolItem<StunEffect>();
                stunEffect.fullStunOverride = stunOverrideValue;
                stunEffect.Play(hurtStopwatchID, parent.transform, Vector3.up * 3.25f);
            }
        }
    }
}
