/*
 * Runs a charged shock nova. Holding the button builds charge on a nova under the player and
 * execution detonates it, while the ultimate instead spawns four pre-charged novas around the
 * player. OnEnter spawns the nova or novas; for a normal cast it also starts an interval stopwatch
 * and the HUD cast bar. HandleHoldButton adds one charge per ready interval until the stopwatch is
 * done, then adds one more each time afterChargeStopwatch is not running. ExecuteSkill detonates
 * and clears the novas, and OnExit destroys any that are still referenced.
 */
using Chaos;
using UnityEngine;
using Chaos.AnimatorExtensions;

public partial class Player : Entity {
    public class UseShockNova : SkillState {

        #region Custom Variables
        public static string staticID = "UseShockNova";
        #endregion

        #region Private Variables
        private int chargeStopwatchID;
        private int maxCharge = 5;
        private int minCharge = 3;

        private float chargeTime = 0.25f;
        private float calcCastTime;

        private bool fullyCharged = false;

        private string startAnimName;

        private ChaosQuickStopwatch afterChargeStopwatch = new ChaosQuickStopwatch(0.25f);

        private ShockNova currentSN;
        private Vector2 spawnPosition;

        private const int ultCount = 4;

        private ShockNova[] ultNovaArray = new ShockNova[ultCount];
        private Vector2 ultSpawnOffset;
        private float ultSpawnRange = 3.5f;
        #endregion
        public UseShockNova(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity) {
            isHoldSkill = true;
            hasEmpowered = true;
            hasSignatureVariant = true;

            SetAnimTimes(0.0f, 0.0f, 0.3f, 0.8f, 0.9f, 1.0f);
        }

        public override string OnEnterAnimStr {
            get { return parent.GSlamAnimStr; }
        }
        
        public override void SetEmpowered(bool givenStatus, BoolVarStatMod givenMod) {
            base.SetEmpowered(givenStatus, givenMod);

            // Empowered shortens each charge interval from 0.25 to 0.2 seconds.
            chargeTime = IsEmpowered ? 0.2f : 0.25f;
        }

        public override void OnEnter() {
            base.OnEnter();
            startAnimName = OnEnterAnimStr;

            parent.ToggleEnemyFloorCollisions(false);
      
            spawnPosition = parent.transform.position;

            if (isUltimate) {
                // The ultimate starts fully charged, so holding never reads the interval
                // stopwatch.
                fullyCharged = true;
                for (int i = 0 ; i < ultCount ; i++) {
                    // Offset i of ultCount from GetCirclePositionVector, used at 3.5 times for the
                    // spawn point and 2 times for the center strike point.
                    ultSpawnOffset = Globals.GetCirclePositionVector(ultCount,i);
                    ultNovaArray[i] = CreateShockNova(spawnPosition + ultSpawnOffset * ultSpawnRange, false);
                    ultNovaArray[i].trailSeedVec = ultSpawnOffset;
                    ultNovaArray[i].centerStrikePosition = spawnPosition + ultSpawnOffset * 2;
                }
            }
            else {
                // Going from 3 to 5 charges takes 2 intervals: 2 x 0.25 = 0.5 seconds (0.4 when
                // empowered), and the cast bar gets an extra 0.05.
                calcCastTime = (maxCharge - minCharge) * chargeTime;
                parent.hud.castBar.StartCountUp(calcCastTime + 0.05f);
                fullyCharged = false;
                // Begin receives the interval and maxCharge - minCharge, the two charge steps from
                // 3 to 5.
                chargeStopwatchID = ChaosStopwatch.Begin(chargeTime, true, chargeTime, maxCharge - minCharge);
                CreateShockNova(spawnPosition);
            }
        }

        public override void HandleHoldButton() {
            // holdReleased is refreshed on each call from the button of this skill's slot.
            holdReleased = !parent.inputDevice.GetButton("Skill" + skillSlot);
            parent.anim.PlayDirectional(startAnimName, givenStartTime:animHoldTime);

            if (!fullyCharged) {
                switch (ChaosStopwatch.CheckInterval(chargeStopwatchID, true)) {
                    case StopwatchState.Running:
                        break;
                    case StopwatchState.Ready:
                        AddCharge();
                        break;
                    case StopwatchState.Done:
                        fullyCharged = true;
                        afterChargeStopwatch.IsRunning = true;
                        break;
                }
                return;
            }
            else if (!afterChargeStopwatch.IsRunning) {
                afterChargeStopwatch.IsRunning = true;
                AddCharge();
            }
        }

        public override void ExecuteSkill() {
            base.ExecuteSkill();
            parent.anim.Play(startAnimName, -1, animExecTime);
            parent.hud.castBar.StopCasting();

            // Nulling after detonation stops OnExit from destroying the detonated nova.
            if (currentSN != null) {
                currentSN.Detonate();
                currentSN = null;
            }

            if (isUltimate) {
                for (int i = 0 ; i < ultCount ; i++) {
                    if (ultNovaArray[i] != null) {
                        ultNovaArray[i].Detonate();
                        ultNovaArray[i] = null;
                    }
                }
            }
        }

        public override void OnExit() {
            base.OnExit();
            parent.ToggleEnemyFloorCollisions(true);
            parent.hud.castBar.StopCasting();
            for (int i = 0 ; i < ultCount ; i++) {
                // In the ultimate, currentSN is the last nova created, so it is skipped here and
                // destroyed once below.
                if (ultNovaArray[i] != null && ultNovaArray[i] != currentSN) {
                    Object.Destroy(ultNovaArray[i].gameObject);
                }
                ultNovaArray[i] = null;
            }
            if (currentSN != null) {
                Object.Destroy(currentSN.gameObject);
            }
        }

        private ShockNova CreateShockNova(Vector2 givenPosition, bool useCastCircle = true) {
            currentSN = this.ChaosInst<ShockNova>(ShockNova.Prefab, givenPosition);
            currentSN.attack.SetAttackInfo(parent.skillCategory, skillID, 1, isUltimate);
            currentSN.isEmpowered = IsEmpowered;

            // Ultimate novas start full at twice maxCharge with no cast time; a normal nova starts
            // at 3 of 5 with the computed cast time.
            if (isUltimate) {
                currentSN.maxCharge = maxCharge * 2;
                currentSN.currentCharge = maxCharge * 2;
                currentSN.castTime = 0.0f;

                currentSN.useCastingCircle = useCastCircle;
                currentSN.useSparseTrail = true;
            }
            else {
                currentSN.maxCharge = maxCharge;
                currentSN.currentCharge = minCharge;
                currentSN.castTime = calcCastTime;
            }

            return currentSN;
        }

        public void AddCharge() {
            if (currentSN != null) {
                currentSN.AddCharge();
            }
        }
    }
}
