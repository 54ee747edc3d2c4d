/*
 * Melee combo that can end in a jump. Before the jump starts, Update calls ExecuteSkill whenever
 * the animation reaches animExecTime, and calls ConcludeSkill once SkillExecuted is set. Each
 * primed strike spawns a rebound and a movement burst, then waits for attackStopwatch. After that,
 * either the next combo animation plays or, on the last strike, the state jumps if a target was
 * hit and completes.
 */
using System.Collections.Generic;
using UnityEngine;
using Chaos.AnimatorExtensions;

public partial class Player
{
    public partial class UseEarthRebound : BaseJumpState
    {
        // CLASS VARIABLES
        private int comboCounter, maxComboCount = 3;
        private bool atkPrimed, targetHit, jumpStarted;
        private float movementSpeedBurst = 24f;
        private List<EarthRebound> erList = new List<EarthRebound>();
        private EarthRebound currentER;
        private ChaosQuickStopwatch attackStopwatch = new ChaosQuickStopwatch(0.0825f);

        // PROPERTIES        

        public override string OnEnterAnimStr
        {
            get
            {
                return parent.ForehandAnimStr;
            }
        }

        // CONSTRUCTOR
        public UseEarthRebound(FSM parentFSM, Player parentEnt) : base(staticID, parentFSM, parentEnt)
        {
            isMeleeSkill = true;
            isMovementSkill = true;
            hasEmpowered = true;
            SetAnimTimes(0.15f, 0.2f, 0.3f, 0.5f, 0.8f, 1f);
            useCalcValues = false;
            jumpTime = 0.3f;
            jumpHeight = 1.25f;
            jumpBalance = 0.5f;
            jumpRange = 4f;
        }

        // METHODS

        public override void SetEmpowered(bool givenStatus, BoolVarStatMod givenMod)
        {
            base.SetEmpowered(givenStatus, givenMod);
            // Empowered adds a fourth strike to the combo.
            maxComboCount = IsEmpowered ? 4 : 3;
        }

        public override void OnEnter()
        {
            // BaseOnEnter is used in place of base.OnEnter, so the hold, execution and combo flags
            // are cleared here.
            BaseOnEnter();
            // The direction is read once per entry, and every strike moves along it.
            inputVector = parent.GetInputVector(true, true, true);
            parent.anim.PlayDirectional(OnEnterAnimStr, -1, animStartTime);
            holdStarted = false;
            holdReleased = false;
            SkillExecuted = false;
            comboCounter = 0;
            atkPrimed = false;
            targetHit = false;
            jumpStarted = false;
            erList.Clear();
        }

        public override void Update()
        {
            if (jumpStarted)
                base.Update();
            else
            {
                if (SkillExecuted)
                    ConcludeSkill();
                else if (parent.anim.AnimPlayed(animExecTime))
                    ExecuteSkill();
            }
        }

        public override void ExecuteSkill()
        {
            // Priming runs once per strike; later calls for the same strike only wait.
            if (!atkPrimed)
            {
                atkPrimed = true;
                attackStopwatch.IsRunning = true;
                comboCounter++;
                CreateEarthRebound();
                parent.movement.moveVector = inputVector;
                parent.movement.MoveToMoveVector(movementSpeedBurst);
            }

            // Until the 0.0825 stopwatch stops, each call only checks for a dash cancel.
            if (CancelToDash(true) || attackStopwatch.IsRunning)
                return;

            parent.movement.EndMovement();

            // With a maximum of 3, strike 1 is followed by the next-hand animation and strike 2 by
            // the kick. After strike 3, atkPrimed stays true and the combo finishes.
            if (comboCounter < maxComboCount)
                atkPrimed = false;

            if (!atkPrimed)
                parent.anim.PlayDirectional(comboCounter < (maxComboCount - 1) ? parent.NextHandAnimStr : parent.KickAnimStr, -1, 0.225f);
            else
            {
                if (targetHit)
                    InitJump();
                
                base.ExecuteSkill();
            }
        }
    }
}
