/*
 * Spawns chaos beam orbs that fire after a delay, pushing the player backward on entry. A normal
 * cast makes one orb firing for 1 second with 6 hits. The ultimate variant also starts a 5 second
 * cooldown timer. It then fans three pairs of extra orbs behind and to each side of the player,
 * and those orbs get random width, duration and a slightly randomized aim. Every orb is checked
 * against the upper-wall layer before it spawns.
 */
using UnityEngine;

public partial class Player
{
    // UseChaosBeam
    public class UseChaosBeam : SkillState
    {
        public static string staticID = "UseChaosBeam";

        private ChaosBeamOrb currentCB;

        // no variables save from JSON
        private Vector2 spawnPosition;

        private Vector2 perpendVec;
        private Vector2 leftVector;
        private Vector2 rightVector;

        private float AccuracyValue
        {
            get
            {
                // A fresh random value in [0.0625, 0.125] on every read.
                return Random.Range(0.0625f, 0.125f);
            }
        }

        private float calcDelay;

        private float moveSpeed = 10f;

        private float beamDelay = 0.3125f;
        private float beamInterval = 0.125f;
        private int beamHitCount = 5;

        private int ultBeamCount = 3;
        private int ultHitCount = 20;
        private float ultInterval = 0.0625f;
        private float ultSpacing = 1.5f;

        public UseChaosBeam(FSM fsm, Player parentPlayer) : base(staticID, fsm, parentPlayer)
        {
            hasEmpowered = true;
            empoweredStat.CurrentValue = true;

            hasSignatureVariant = true;

            SetAnimTimes(0.15f, 0.2f, 0.3f, 0.7f, 0.8f, 1f);

            InitChargeSkillSettings(2, 0f, statData: skillData, skillState: this);
        }

        /// <summary>
        /// Left empty, so the empowered state set in the constructor cannot be changed through this
        /// method.
        /// </summary>
        public override void SetEmpowered(bool givenStatus, BoolVarStatMod givenMod)
        {
        }

        public override void OnEnter()
        {
            base.OnEnter();

            // The player moves opposite the aim at moveSpeed while the beam is cast.
            parent.movement.moveVector = -inputVector;
            parent.movement.MoveToMoveVector(moveSpeed);

            spawnPosition = parent.attackOriginTrans.position;

            CreateChaosBeamOrb(spawnPosition, inputVector);
            if (isUltimate)
            {
                StartCooldownTimer(5f);

                perpendVec = inputVector.GetPerpendicular();
                // Each side vector points backward and outward: minus (0.375 times the aim plus or
                // minus the perpendicular), normalized and scaled to 1.5. Extra orbs therefore sit
                // 1.5, 3 and 4.5 units out along each side.
                leftVector = -(inputVector * 0.375f + perpendVec).normalized * ultSpacing;
                rightVector = -(inputVector * 0.375f - perpendVec).normalized * ultSpacing;

                for (int i = 1; i <= ultBeamCount; i++)
                {
                    CreateChaosBeamOrb(spawnPosition + (leftVector * i), inputVector, false);
                    CreateChaosBeamOrb(spawnPosition + (rightVector * i), inputVector, false);
                }
            }

        }

        /// <summary>
        /// The orb spawns only when CheckCircle at radius 0.125 on the upper-wall layer returns
        /// true. Otherwise the call does nothing and currentCB keeps the previous orb.
        /// </summary>
        private void CreateChaosBeamOrb(Vector2 givenPosition, Vector2 givenVector, bool ignoreAcc = true)
        {
            if (!((Vector3)givenPosition).CheckCircle(0.125f, ChaosCollisions.layerUpperWall))
            {
                return;
            }

            currentCB = this.ChaosInst<ChaosBeamOrb>(ChaosBeamOrb.Prefab, givenPosition);
            currentCB.hideTargetLine = true;
            currentCB.targetTime = beamDelay;

            if (isUltimate)
            {
                currentCB.SetSkillInfo(parent.skillCategory, skillID, 1, true);

                if (ignoreAcc)
                {
                    currentCB.attackDuration = 2f;
                    currentCB.targetVector = givenVector;
                    currentCB.beamWidth = 2.5f;
                    currentCB.hitInterval = ultInterval;
                    // The main ultimate orb lasts 2 s with up to 21 hits, one every 0.0625 s, and
                    // a 2.5 wide beam.
                    currentCB.maxHitCount = ultHitCount + 1;
                }
                else
                {
                    currentCB.attackDuration = Random.Range(1.5f, 2.5f);
                    currentCB.hitInterval = ultInterval;
                    // Side orbs allow 2 * 5 + 1 = 11 hits, with random duration in [1.5, 2.5] s
                    // and width in [1, 1.5].
                    currentCB.maxHitCount = (beamHitCount * 2) + 1;
                    currentCB.beamWidth = Random.Range(1f, 1.5f);
                    // A random unit offset scaled by AccuracyValue, with a random sign, is added
                    // to the aim and renormalized, so each side beam points slightly off.
                    currentCB.targetVector = (givenVector + (Random.insideUnitCircle.normalized * (Globals.RandBool ? -AccuracyValue : AccuracyValue))).normalized;
                }
            }
            else
            {
                currentCB.SetSkillInfo(parent.skillCategory, skillID);
                currentCB.attackDuration = 1f;
                currentCB.hitInterval = beamInterval;
                // Normal casts allow 5 + 1 = 6 hits, one every 0.125 s.
                currentCB.maxHitCount = beamHitCount + 1;
                currentCB.targetVector = givenVector;
            }
        }
    }
}
