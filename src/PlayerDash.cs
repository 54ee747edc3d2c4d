/*
 * Implements a standard dash. When empowered, it hides the base effects, carries a circle attack
 * that knocks targets along the dash direction, and emits air bursts timed by a 0.03-second
 * stopwatch. The attack is destroyed on exit.
 */
using UnityEngine;

public partial class Player
{
    public class DashState : BaseDashState
    {
        public static new string staticID = "Dash";
        Attack currentAttack;

        ChaosQuickStopwatch effectStopwatch = new ChaosQuickStopwatch(0.03f);

        public DashState(FSM fsm, Player player)
        : base(staticID, fsm, player)
        {
            hasEmpowered = true;
        }

        public override void SetEmpowered(bool givenStatus, BoolVarStatMod givenMod)
        {
            base.SetEmpowered(givenStatus, givenMod);
            // Base dash effects show only while the dash is not empowered.
            showEffects = !IsEmpowered;
        }

        public override void OnEnter()
        {
            base.OnEnter();

            if (IsEmpowered)
            {
                currentAttack = ChaosInst<Attack>(Attack.CirclePrefab, null, null, parent.attackOriginTrans);
                currentAttack.SetAttackInfo(parent.skillCategory, skillID);
                // Knockback follows the dash input instead of the attack's own direction.
                currentAttack.knockbackOverwriteVector = inputVector;
                GameObject.Destroy(currentAttack.gameObject.GetComponent<Rigidbody2D>());
                effectStopwatch.IsRunning = true;
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            // The stopwatch is restarted whenever it stops, so a burst is emitted about every 0.03
            // seconds during an empowered dash.
            if (IsEmpowered && !effectStopwatch.IsRunning)
            {
                effectStopwatch.IsRunning = true;
                DashAirBurstPool.Burst(parent.attackOriginTrans.position, inputVector);
            }
        }

        public override void OnExit()
        {
            base.OnExit();

            if (currentAttack != null && currentAttack.gameObject != null)
            {
                GameObject.Destroy(currentAttack.gameObject);
            }
        }
    }
}
