/*
 * Player melee skill with a hold phase and a finisher. In the hold phase a TumbleFist sits in
 * front of the attack origin and deals repeated hits while the player steers its direction with
 * input. When that fist's attack completes, a forehand lunge follows and a larger "gust" fist with
 * a knockback vector is spawned. The ultimate adds four more fists fanned around the aim; over the
 * hold they close in toward the main direction and pull in from radius 2 to 1.5. OnEnter prepares
 * movement and hit counts, FixedUpdate keeps the fists positioned, and each ExecuteSkill call
 * moves through windup, lunge, gust fist and then the base execution.
 */
using Chaos;
using Chaos.AnimatorExtensions;
using UnityEngine;

public partial class Player : Entity
{
    public class SummonTumbleFistState : SkillState
    {
        public static string staticID = "SummonTumbleFist";
        private TumbleFist currentTF;
        private TumbleFist currentKF;
        private bool tumbleFistCreated;
        private bool gustFistStarted;
        private bool gustFistCreated;
        private int hitCount;
        private float hitInterval;
        /// <summary>
        /// ID of the stopwatch that times the hold; FixedUpdate reads it as a 0 to 1 progress value
        /// for the ultimate fists.
        /// </summary>
        private int durationStopwatchID;

        // Sig variant fields
        private float calcHoldRange;
        private Vector2 targetVector;
        private Vector2 atkPosition;
        private string atkMoveModStr;
        private NumVarStatMod atkMoveMod;
        private NumVarStatMod finalAtkMoveMod;
        /// <summary>
        /// Number of extra ultimate fists; it also sizes ultFists and sets how many slots the fan
        /// divides into.
        /// </summary>
        private const int ultCount = 4;
        private float ultLerpVal;

        private float holdRange = 1.5f;
        private float ultHoldRange = 2f;
        private float targettingSpeed = 5f;
        private TumbleFist[] ultFists = new TumbleFist[ultCount];

        public SummonTumbleFistState(FSM parentFSM, Player parentEntity) :
            base(staticID, parentFSM, parentEntity)
        {
            isMeleeSkill = true;
            hasEmpowered = true;
            hasSignatureVariant = true;
            SetAnimTimes(0.45f, 0.6f, 0.3f, 0.6f, 0.8f, 1f);

            atkMoveModStr = "MeleeAttackMoveSpeed";
            // The two move speed overrides share one key string, so OnExit removes them with a
            // single RemoveMod by that string.
            atkMoveMod = new NumVarStatMod(atkMoveModStr, 10f, 10, VarStatModType.OverrideWithMods, false, false);
            finalAtkMoveMod = new NumVarStatMod(atkMoveModStr, 16f, 10, VarStatModType.OverrideWithMods, false, false);
        }

        /// <summary>
        /// True while the main fist exists and its attack has not completed; it gates the hold
        /// phase, steering and stopping.
        /// </summary>
        private bool TumbleFistActive => currentTF != null && !currentTF.attackCompleted;

        public override string OnEnterAnimStr => parent.BackhandAnimStr;

        public override void OnEnter()
        {
            // Set animStartTime before base.OnEnter()
            animStartTime = isUltimate ? animHoldTime : 0.45f;

            base.OnEnter();
            parent.ToggleEnemyFloorCollisions(false);
            tumbleFistCreated = false;
            gustFistStarted = false;
            gustFistCreated = false;

            // The starting aim is copied so it can then be turned a little at a time by
            // UpdateTargetVector.
            targetVector = inputVector;

            // Starts a lunge along the aim at the overridden speed of 10.
            parent.movement.moveSpeedStat.AddMod(atkMoveMod);
            parent.movement.moveVector = targetVector;
            parent.movement.MoveToMoveVector(0f, false);

            hitCount = skillData.GetValue<int>("hitCount");
            hitInterval = skillData.GetValue<float>("damageInterval");

            // Empowered hits are added before the ultimate doubling, so a base of 6 becomes 10, or
            // 20 for an empowered ultimate.
            if (IsEmpowered)
            {
                hitCount += 4;
            }

            // Ult version hits twice as many times
            if (isUltimate)
            {
                hitCount *= 2;
            }
        }

        public override void FixedUpdate()
        {
            if (TumbleFistActive)
            {
                UpdateTargetVector();

                atkPosition = parent.attackOriginTrans.position;
                // The main fist stays holdRange (1.5) units along the current aim from the attack
                // origin every physics step.
                currentTF.transform.position = atkPosition + targetVector * holdRange;

                if (isUltimate)
                {
                    // Progress from 0 to 1 over the hold shrinks the ultimate radius from 2 to 1.5
                    // and blends each fist's fanned direction toward the aim, so all fists meet
                    // the main direction by the end.
                    ultLerpVal = ChaosStopwatch.GetTimePercentage(durationStopwatchID);
                    calcHoldRange = Mathf.Lerp(ultHoldRange, holdRange, ultLerpVal);

                    for (int i = 0; i < ultCount; i++)
                    {
                        if (ultFists[i] != null)
                        {
                            // Fan slots i+1 out of ultCount+1 are used, so slot 0 is left for the
                            // main fist's own direction.
                            ultFists[i].transform.position = atkPosition +
                                calcHoldRange * Vector2.Lerp(Globals.GetRotatedCircleVector(ultCount + 1, i + 1, targetVector), targetVector, ultLerpVal).normalized;
                        }
                    }
                }
            }
        }

        public override void ExecuteSkill()
        {
            // Nothing past the windup runs while the hold phase is still active or a dash cancel
            // happened.
            if (HandleWindup())
            {
                return;
            }

            if (!gustFistStarted)
            {
                // First call after the hold ends: stop any leftover fists, play the forehand and
                // lunge at the faster speed of 16.
                gustFistStarted = true;
                EndAllAttacks();

                parent.anim.PlayDirectional(parent.ForehandAnimStr, -1, 0.15f);
                parent.movement.moveSpeedStat.AddMod(finalAtkMoveMod);
                parent.movement.moveVector = targetVector;
                parent.movement.MoveToMoveVector(0f, false);
                return;
            }
            else if (!gustFistCreated)
            {
                // The gust fist waits until the forehand animation reaches animExecTime.
                if (!parent.anim.AnimPlayed(animExecTime))
                {
                    return;
                }

                gustFistCreated = true;
                parent.movement.EndMovement();
                CreateGustFist(parent.attackOriginTrans.position, targetVector);
            }

            // Reached only once the gust fist has been created, so the base execution follows the
            // finisher.
            base.ExecuteSkill();
        }

        public override void OnExit()
        {
            base.OnExit();

            // Undoes the setup from OnEnter and the windup: collisions, move speed mods, cast bar,
            // shake prompt and any fists still running.
            parent.ToggleEnemyFloorCollisions(true);
            parent.movement.moveSpeedStat.RemoveMod(atkMoveModStr);
            parent.hud.castBar.StopCasting();
            parent.overheadPrompt.HidePrompt("ShakeAnalog");
            EndAllAttacks();
        }

        private bool HandleWindup()
        {
            // The windup is set up only once per entry, because OnEnter clears tumbleFistCreated.
            if (!tumbleFistCreated)
            {
                tumbleFistCreated = true;
                atkPosition = parent.attackOriginTrans.position;

                if (isUltimate)
                {
                    for (int i = 0; i < ultCount; i++)
                    {
                        // The extra fists start at ultHoldRange on the fan and have their lights
                        // turned off.
                        ultFists[i] = CreateTumbleFist(atkPosition + ultHoldRange * Globals.GetRotatedCircleVector(ultCount + 1, i + 1, targetVector));
                        ultFists[i].light.enabled = false;
                    }
                }

                // Created last because CreateTumbleFist overwrites currentTF, so currentTF ends up
                // pointing at the main fist that TumbleFistActive tracks.
                CreateTumbleFist(atkPosition + targetVector * holdRange);
                // The cast bar shows the full hold, while the stopwatch uses one interval less,
                // for example 10 hits at 0.2 s give a 2 s bar and a 1.8 s stopwatch.
                parent.hud.castBar.StartCountDown(hitCount * hitInterval);
                CameraController.ShakeCamera(0.25f);
                parent.overheadPrompt.PlayShakeAnalog(2f);
                durationStopwatchID = ChaosStopwatch.Begin((hitCount - 1) * hitInterval);
            }

            // Called on every call during the hold, keeping the backhand pose at animHoldTime.
            parent.anim.PlayDirectional(parent.BackhandAnimStr, -1, animHoldTime);

            if (CancelToDash())
            {
                return true;
            }

            return TumbleFistActive;
        }

        private void UpdateTargetVector()
        {
            // With no input the aim is left unchanged.
            inputVector = GetInputVector(false, true, false);

            if (inputVector == Vector2.zero)
            {
                return;
            }

            // The input nudges the aim and the sum is normalized; for example an aim of (1,0) with
            // input (0,1), speed 5 and a step of 0.02 s becomes (1,0.1) normalized, about
            // (0.995,0.0995).
            targetVector = (targetVector + inputVector * targettingSpeed * Time.fixedDeltaTime).normalized;
            parent.FaceTarget((Vector2)parent.transform.position + targetVector, 4);
        }

        private TumbleFist CreateTumbleFist(Vector2 givenPosition)
        {
            // Also assigns currentTF, so the last fist created becomes the tracked main fist.
            currentTF = this.ChaosInst<TumbleFist>(TumbleFist.Prefab, givenPosition);
            currentTF.attack.SetAttackInfo(parent.skillCategory, skillID, 1, isUltimate);
            currentTF.hitCount = hitCount;
            currentTF.hitInterval = hitInterval;

            return currentTF;
        }

        private void CreateGustFist(Vector2 givenPosition, Vector2 givenVector)
        {
            // Create gust fist that applies knockback
            currentKF = this.ChaosInst<TumbleFist>(TumbleFist.Prefab, givenPosition + givenVector);
            // Attack level 4 for the ultimate, 3 when empowered, otherwise 2.
            currentKF.attack.SetAttackInfo(parent.skillCategory, skillID, isUltimate ? 4 : IsEmpowered ? 3 : 2, isUltimate);
            currentKF.attack.knockbackOverwriteVector = givenVector;
            // A single hit, at 1.25 times the prefab scale.
            currentKF.hitCount = 1;
            currentKF.hitInterval = 1f;
            currentKF.transform.localScale *= 1.25f;
        }

        private void EndAllAttacks()
        {
            if (TumbleFistActive)
            {
                currentTF.StopAttack();
            }

            // The extra fists are checked one by one, skipping empty slots and fists whose attack
            // has already completed.
            if (isUltimate)
            {
                for (int i = 0; i < ultCount; i++)
                {
                    if (ultFists[i] != null && !ultFists[i].attackCompleted)
                    {
                        ultFists[i].StopAttack();
                    }
                }
            }
        }
    }
}
