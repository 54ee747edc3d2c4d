/*
 * The intro state fades in the health bar. On exit it starts the ultimate cooldown, so the
 * ultimate is unavailable right after the intro.
 */
using UnityEngine;

public partial class Boss : Enemy
{
    public virtual void ExitIntro() {}

    public class BossIntroState : State<Boss>
    {
        public BossIntroState(string newName, FSM newFSM, Boss newEnt) : base (newName, newFSM, newEnt) 
        {
        }

        public override void OnEnter()
        {
            parent.healthBar.FadeIn();
        }

        public override void OnExit()
        {
            if(parent.bossUltimateState != null)
                parent.bossUltimateState.UltIsReady = false;
        }
    }
}
