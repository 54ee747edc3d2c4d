/*
 * A player skill state that spawns a row of earth wheels across the aim direction, centred on the
 * player, with dust, sound and camera shake. ExecuteSkill lays out spots along the perpendicular
 * of inputVector. CreateEarthWheel nudges each spot along inputVector until a circle check passes,
 * and it skips any spot where no check does. Empowered use lengthens the row, and ultimate use
 * widens the spacing and builds larger wheels with higher hit limits.
 */
using UnityEngine;
using Chaos;
using Chaos.AnimatorExtensions;
public partial class Player {
    public class UseEarthWheel : SkillState {
        public static new string staticID = "UseEarthWheel";
        private float spawnOffset = 2f;

        public UseEarthWheel (FSM fsm, Player parentPlayer) : base(staticID, fsm, parentPlayer) {
            hasEmpowered = hasSignatureVariant = true;
            SetAnimTimes (0.1f, 0.2f, 0.3f, 0.5f, 0.7f, 1f);
        }

        public override string OnEnterAnimStr {
            get {
                return parent.GSlamAnimStr;
            }
        }

        public override void SetEmpowered (bool givenStatus, BoolVarStatMod givenMod) {
            base.SetEmpowered (givenStatus, givenMod);
            spawnOffset = IsEmpowered ? 2f : 1f;
        }

        private int spawnCalcCount;
        private Vector2 currentPosition;
        private Vector2 perpendVec;
        private Vector2 calcPosition;
        private bool positionCheck;
        private EarthWheel currentEW;

        public override void ExecuteSkill () {
            base.ExecuteSkill ();
            currentPosition = parent.transform.position;
            // Ultimate use spaces spots 1.25 perpendiculars apart. Empowered use sets
            // spawnCalcCount to 2, so i runs from -2 to 2 for five spots; otherwise it runs from
            // -1 to 1 for three.
            perpendVec      = Globals.GetPerpendicular (inputVector) * (isUltimate ? 1.25f : 1f);
            spawnCalcCount  = IsEmpowered ? 2 : 1;

            for (int i = -spawnCalcCount; i <= spawnCalcCount; i++) {
                CreateEarthWheel (
                    currentPosition + (perpendVec * i)
                );
            }

            PoolManager.GetPoolItem<DustEmitter>().EmitCircle (20, 0.25f, -1f, -1f, currentPosition);

            SoundManager.PlayAudioWithDistance (gslamAnimStr, currentPosition);

            CameraController.ShakeCamera (0.65f);
        }

        private void CreateEarthWheel (Vector2 givenPosition) {
            positionCheck = false;

            // Candidates are tried for i from -2 to 2: one inputVector ahead, half ahead, the spot
            // itself, half behind, one behind. The first position where CheckCircle returns true
            // is used.
            for (int i = -2; i <= 2; i++) {
                calcPosition = givenPosition - (inputVector * i) * 0.5f;

                if (Globals.CheckCircle (calcPosition, 0.25f, ChaosCollisions.layerAll)) {
                    positionCheck = true;
                    givenPosition = calcPosition;
                    break;
                }
            }

            // When no candidate passes, no wheel is created for this spot, so the row can have
            // gaps.
            if (!positionCheck) {
                return;
            }

            currentEW = ChaosInst<EarthWheel>(EarthWheel.Prefab, givenPosition);
            currentEW.attack.knockbackOverwriteVector = inputVector;
            currentEW.targetVector = inputVector;
            // Ultimate wheels pass 2 and true to SetAttackInfo, get maxHitCount 15 and set
            // largeVersion. Others pass 1 and false and get maxHitCount 10.
            if (isUltimate) {
                currentEW.attack.SetAttackInfo (parent.skillCategory, skillID, 2, true);
                currentEW.maxHitCount = 15;
                currentEW.largeVersion = true;
            } else {
                currentEW.attack.SetAttackInfo (parent.skillCategory, skillID, 1, false);
                currentEW.maxHitCount = 10;
            }
        }
    }
}
