/*
 * Fireball skill. On entry a fireball is created at the right hand with its attack box and wall
 * collider off. On execute it moves to the attack origin, is fired, and both are switched on. The
 * ultimate fires that first shot, then during ConcludeSkill fires a re-aimed extra shot whenever
 * the interval stopwatch reports Ready, until it reports Done; a dash can cancel in between.
 * Empowerment adds a knockback multiplier mod to the skill data. Leaving before execution resets
 * the unreleased fireball.
 */
using UnityEngine;

//Custom
using Chaos;
using Chaos.AnimatorExtensions;

public partial class Player : Entity
{
    public class ShootFireball : ProjectileAttackState
    {
        public static string staticID = "ShootFireball";

        Fireball currentFB;

        NumVarStatMod knockbackMod;

        int ultStopwatchID;
        int ultShotCount = 2;
        int ultShotCounter;
        float ultInterval = 0.2f;
        bool ultFinished;

        public ShootFireball(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            SetAnimTimes(0.2f, 0.2f, 0.3f, 0.55f, odPauseValue, 1f);

            knockbackMod = new NumVarStatMod("empower", 0.25f, 10, VarStatModType.Multiplicative, false);

            hasSignatureVariant = true;
            hasEmpowered = true;
        }

        public override string OnEnterAnimStr { get => parent.ForehandAnimStr; }

        public override void SetEmpowered(bool givenStatus, BoolVarStatMod givenMod)
        {
            base.SetEmpowered(givenStatus, givenMod);

            if (IsEmpowered)
            {
                skillData.AddMod("knockbackMultiplier", knockbackMod);
            }
            else
            {
                // Removal uses the same mod's ID, so toggling empowerment back and forth does not
                // stack the mod.
                skillData.RemoveMod("knockbackMultiplier", knockbackMod.ID);
            }
        }

        public override void OnEnter()
        {
            base.OnEnter();

            CreateFireball(parent.rightHandTransform.position);
        }
        public override void ExecuteSkill()
        {
            base.ExecuteSkill();

            CameraController.ShakeCamera(0.3f);
            ReleaseFireball();

            if (isUltimate)
            {
                // The counter starts at 1 for the shot just released; the stopwatch runs with a
                // 0.2 interval and a count of 2.
                ultShotCounter = 1;
                ultFinished = false;
                ultStopwatchID = ChaosStopwatch.Begin(ultInterval, true, ultInterval, ultShotCount);
            }
        }
        public override void ConcludeSkill()
        {
            if(isUltimate && !ultFinished)
            {
                // A dash can cut the ultimate volley short.
                if (CancelToDash(false))
                    return;

                switch (ChaosStopwatch.CheckInterval(ultStopwatchID))
                {
                    case StopwatchState.Ready:
                        inputVector = GetInputVector();

                        parent.anim.PlayDirectional(parent.NextHandAnimStr, -1, animExecTime);
                        CreateFireball(parent.attackOriginTrans.position);
                        ReleaseFireball();
                        ultShotCounter++;
                        break;

                    case StopwatchState.Done:
                        ultFinished = true;
                        break;
                }

                // Returning here keeps the state alive until the volley is done; only then does it
                // exit.
                return;
            }

            ExitToSkillOrRunOrIdle();
        }

        public override void OnExit()
        {
            base.OnExit();
            // Only a fireball that was never fired is reset; a released one keeps flying.
            if (!SkillExecuted && currentFB != null)
            {
                currentFB.BaseResetOnly();
            }
        }

        public void CreateFireball(Vector2 givenLocation)
        {
            // Non-ultimate is level 1. In the ultimate, a fireball created while ultShotCounter is
            // 1 is level 2, and one created at 2 (equal to ultShotCount) is level 3.
            currentLevel = isUltimate ? ultShotCounter == ultShotCount ? 3 : 2 : 1;

            currentFB = (Fireball)CreateProjectile(Fireball.Prefab, (Vector3)givenLocation, Globals.GetRotationQuaternion(inputVector));
            // Kept off while the fireball sits in the hand, so it cannot hit or collide before
            // ReleaseFireball turns both back on.
            currentFB.attackBox.gameObject.SetActive(false);
            currentFB.wallCollider.enabled = false;
            currentFB.isEmpowered = IsEmpowered;
        }
        public void ReleaseFireball()
        {
            if (currentFB == null)
                return;

            currentFB.transform.position = parent.attackOriginTrans.position;
            FireProjectile(currentFB, inputVector);
            currentFB.attackBox.gameObject.SetActive(true);
            currentFB.wallCollider.enabled = true;
            currentFB.autoEmitSmoke = true;

            PoolManager.GetPoolItem<FireBurst>().EmitSingle(3, parent.attackOriginTrans.position, localEulerAngles: Globals.GetRotationVector(inputVector));
        }
    }
}
