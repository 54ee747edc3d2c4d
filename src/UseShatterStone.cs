/*
 * Summons a stone ahead of the player, then drives the player into it and shatters it once the
 * kick animation reaches its execution time. Update walks a fixed sequence: hold the summon pose
 * until summonStopwatch stops, then wait for kickStopwatch (a dash may cancel here), then start
 * the move toward the stone, then shatter. StartSkillPrep creates each stone and resets the
 * per-stone flags. In the ultimate it runs again after each shatter until ultShatterCount stones
 * have broken. OnExit removes the speed mod, restores floor collisions and breaks a stone that has
 * not yet shattered.
 */
using UnityEngine;
using Chaos;
using Chaos.AnimatorExtensions;

public partial class Player : Entity {
    public class UseShatterStone : SkillState {
        #region Custom Variables
        public static string staticID = "UseShatterStone";
        #endregion
        #region Private Variables
        private ShatterStone currentSS;
        private Vector2 summonPosition;
        private bool summonComplete = false;
        private bool kickDelayComplete = false;
        private bool shatterComplete = false;
        private string animString;

        private ChaosQuickStopwatch summonStopwatch = new ChaosQuickStopwatch(0.125f);
        private ChaosQuickStopwatch kickStopwatch = new ChaosQuickStopwatch(0.0625f);

        public NumVarStatMod attackMoveSpeedMod;

        private float kickDelay = 0.0625f;
        private float ultKickDelay = 0.0625f * 1.5f;
        private float summonRange = 2f;

        private int ultCounter;
        private int ultShatterCount = 3;
        #endregion

        #region Class Methods
        public UseShatterStone(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity) {
            hasEmpowered = true;
            hasSignatureVariant = true;
            startCooldownOnEnter = false;
            SetAnimTimes(0.0f, 0.2f, 0.3f, 0.8f, 0.9f, 1.0f);

            attackMoveSpeedMod = new NumVarStatMod(staticID, 16.0f, 10, VarStatModType.OverrideWithMods);
        }

        public override void OnEnter() {
            BaseOnEnter();
            inputVector = GetInputVector(true, true, true);
            // Counting starts at 1, so with ultShatterCount 3 the ultimate shatters three stones
            // in total.
            ultCounter = 1;
            StartSkillPrep();
            summonStopwatch.IsRunning = true;
            shatterComplete = false;
            parent.ToggleEnemyFloorCollisions(false);
        }

        public override void Update() {
            // Once no stone exists or the final shatter is done, control falls through to the exit
            // below.
            if (currentSS != null && !shatterComplete) {
                if (!summonComplete) {
                    parent.anim.PlayDirectional(animString, givenStartTime:animStartTime);
                    if (!summonStopwatch.IsRunning) {
                        summonComplete = true;
                        kickStopwatch.IsRunning = true;
                    }
                    return;
                }

                // Dash cancel is checked only after the summon phase has finished.
                if (CancelToDash()) {
                    return;
                }

                if (!kickDelayComplete) {
                    if (!kickStopwatch.IsRunning) {
                        kickDelayComplete = true;
                        parent.anim.PlayDirectional(animString, givenStartTime:animHoldTime);
                        // The speed mod is added when each kick delay ends; it is removed only in
                        // OnExit.
                        parent.movement.moveSpeedStat.AddMod(attackMoveSpeedMod);
                        parent.movement.moveVector = inputVector;
                        parent.movement.MoveToMoveVector(affectsAxis:false);
                    }
                    else {
                        parent.anim.PlayDirectional(animString, givenStartTime:animStartTime);
                    }
                    return;
                }

                // The shatter waits until the animation has reached animExecTime.
                if (parent.anim.AnimPlayed(animExecTime)) {
                    currentSS.Shatter();
                    parent.movement.EndMovement();
                    if (isUltimate && ultCounter < ultShatterCount) {
                        ultCounter++;
                        StartSkillPrep();
                        // The next stone's riseDelay is set to the kick stopwatch delay.
                        currentSS.riseDelay = kickStopwatch.Delay;
                    }
                    else {
                        shatterComplete = true;
                    }
                }
                return;
            }

            ExitToSkillOrRunOrIdle();
        }

        public override void OnExit() {
            base.OnExit();
            parent.movement.moveSpeedStat.RemoveMod(attackMoveSpeedMod);
            parent.ToggleEnemyFloorCollisions(true);
            if(!shatterComplete && currentSS != null) {
                currentSS.BreakStone();
            }
        }

        private void StartSkillPrep() {
            summonPosition = Globals.GetLinecastVector(parent.transform.position,
                                       parent.transform.position + ((Vector3)inputVector * summonRange),
                                       ChaosCollisions.layerAll);
            kickDelayComplete = false;
            // Ultimate stones before the last use the next hand animation; the last ultimate stone
            // and every non-ultimate cast use the kick.
            animString = (isUltimate && ultShatterCount != ultCounter) 
                         ? parent.NextHandAnimStr : animString = parent.KickAnimStr;
            // The move speed scales with the distance to the summon point: a stone at the full
            // range of 2 gives 16, and one stopped by a collider at 1 unit gives 8.
            attackMoveSpeedMod.modValue = Mathf.Lerp(0.0f,16.0f,
                        ((Vector2)parent.transform.position - summonPosition).magnitude / summonRange);
            // ultCounter is at least 1 after OnEnter, so the ultimate always gets the 1.5x delay
            // of 0.09375 seconds.
            kickStopwatch.SetDelay(isUltimate && ultCounter > 0 ? ultKickDelay : kickDelay);
            summonComplete = false;

            currentSS = this.ChaosInst<ShatterStone>(ShatterStone.Prefab, summonPosition);
            currentSS.attack.SetAttackInfo(parent.skillCategory, skillID, 1, isUltimate);
            currentSS.attack.knockbackOverwriteVector = inputVector;
            currentSS.parentEntity = parent;
            currentSS.parentObject = parent.gameObject;
            
            if (IsEmpowered) {
                // Empowered adds three pellets; on the last ultimate stone the count is then
                // overridden with 20.
                currentSS.pelletCount += 3;
            }
            if (ultCounter == ultShatterCount) {
                currentSS.pelletCount = 20;
                currentSS.pelletFlyTime = 0.15f;
            }
            else if (isUltimate) {
                // Ultimate stones before the last raise the pellet attack level to 3.
                currentSS.pelletAttackLevel = 3;
            }
            SoundManager.PlayAudioWithDistance("SummonRock", summonPosition, overridePitch: SoundManager.StandardPitchRange);
            PoolManager.GetPoolItem<FloorCrackEffect>().Crack((Vector3)summonPosition, 0f, odPauseValue, 0.5f, FloorCrackEffectType.Default);
        }
        #endregion
    }
}
