using UnityEngine;
using Chaos.AnimatorExtensions;

public partial class Player
{
    /// <summary>
    /// Controller for LightningFist. Holding this skill charges a lightning fist, then the player dashes in the input direction and punches.
    /// </summary>
    public class UseLightningFist : Player.SkillState
    {
        public static string staticID = "UseLightningFist";

        // Variables
        private LightningFist curLightningFist;
        private float moveSpeed = 32;
        private float animLoopStart = 0.35f;
        private float animLoopEnd = 0.45f;
        /// <summary>
        /// The hold input does nothing for the first 0.0625 s; after activation the state stays for
        /// another 0.25 s before it can conclude.
        /// </summary>
        private ChaosQuickStopwatch delayStopwatch = new ChaosQuickStopwatch(0.0625f);
        private ChaosQuickStopwatch exitStopwatch = new ChaosQuickStopwatch(0.25f);

        /// <summary>
        /// Constructor. Hold skill
        /// </summary>
        public UseLightningFist(FSM parentFSM, Player parentEntity)
            : base(staticID, parentFSM, parentEntity)
        {
            isMeleeSkill = true;
            hasEmpowered = true;
            isHoldSkill = true;
            // The execute and the two later timings all sit at animLoopEnd (0.45), the end of the
            // looped section.
            SetAnimTimes(0.2f, 0.2f, 0.3f, animLoopEnd, animLoopEnd, animLoopEnd);
        }

        /// <summary>
        /// Max hit count of the lightning fist
        /// </summary>
        private int MaxHitCount
        {
            // Hit cap: 14 when empowered, 10 otherwise.
            get { return IsEmpowered ? 14 : 10; }
        }

        /// <summary>
        /// Used for entering enter state
        /// </summary>
        public override string OnEnterAnimStr
        {
            get { return parent.ForehandAnimStr; }
        }

        /// <summary>
        /// Used for entering the hold state
        /// </summary>
        public override string OnHoldAnimStr
        {
            get { return parent.ForehandAnimStr; }
        }

        /// <summary>
        /// Enter initializations
        /// </summary>
        public override void OnEnter()
        {
            base.OnEnter();

            // The fist spawns one input vector behind the attack origin, and followOffset keeps it
            // there until the dash.
            curLightningFist = this.ChaosInst<LightningFist>(LightningFist.Prefab, (Vector2)parent.attackOriginTrans.position - inputVector);
            curLightningFist.attack.SetAttackInfo(parent.skillCategory, staticID);
            curLightningFist.maxHitCount = MaxHitCount;
            curLightningFist.isEmpowered = IsEmpowered;

            curLightningFist.followTrans = parent.attackOriginTrans;
            curLightningFist.followOffset = -inputVector;
            delayStopwatch.IsRunning = true;
        }

        /// <summary>
        /// Overridden method that uses the charging mechanic with this skill
        /// </summary>
        public override void HandleHoldButton()
        {
            // enforcing pre delay on hold if there is predelay, must charge throw during this time
            if(delayStopwatch.IsRunning)
            {
                // During the pre-delay the hold pose is kept and the dash is not started.
                parent.anim.PlayDirectional(OnHoldAnimStr, animHoldTime);
                return;
            }

            // dash toward target and launch hit toward target
            holdReleased = true;
            parent.movement.moveVector = inputVector;
            parent.movement.MoveToMoveVector(moveSpeed);

            if(curLightningFist != null)
            {
                curLightningFist.StartMovement();
            }
            parent.anim.PlayDirectional(OnHoldAnimStr, 0.25f);
        }

        /// <summary>
        /// Activates the attack, starts the anim, and resets the animation loop on enter and exit anims
        /// </summary>
        public override void ExecuteSkill()
        {
            // Does nothing until the animation reaches animExecTime; base.ExecuteSkill runs last,
            // after the fist is activated.
            if (parent.anim.AnimPlayed(animExecTime) == false) return;

            parent.movement.EndMovement();
            if (curLightningFist != null)
            {
                curLightningFist.Activate();
            }
            exitStopwatch.IsRunning = true;

            base.ExecuteSkill();
        }

        /// <summary>
        /// Loops the anim on release
        /// </summary>
        public override void ConcludeSkill()
        {
            // Jumps back from 0.45 to 0.35, so the punch pose loops until the state concludes.
            if(parent.anim.AnimPlayed(animLoopEnd))
            {
                parent.anim.PlayDirectional(parent.ForehandAnimStr, animLoopStart);
            }

            // The base conclude runs only after the 0.25 s exit stopwatch has stopped.
            if(!exitStopwatch.IsRunning)
            {
                base.ConcludeSkill();
            }
            
        }

        /// <summary>
        /// Exit functions for canceling the attack
        /// </summary>
        public override void OnExit()
        {
            base.OnExit();

            if(curLightningFist != null)
            {
                // The fist is detached from the player; a fist that was never activated is
                // disabled, while an activated one is left to finish on its own.
                curLightningFist.followTrans = null;
                if (!SkillExecuted)
                {
                    curLightningFist.Disable();
                }
            }
        }
    }
}
