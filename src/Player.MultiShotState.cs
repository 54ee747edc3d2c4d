/*
 * Fires a fan of arrows from the attack origin. A standard cast fires one wave, with 9 arrows if
 * empowered and 7 otherwise. An ultimate polls a stopwatch and fires a wave at each interval,
 * re-reading the aim each time, and only calls the base ExecuteSkill once the stopwatch reports
 * Done. Arrows from the current standard wave are tracked so that leaving for a Hurt or Dead state
 * can cancel them.
 */
using System.Collections.Generic;
using UnityEngine;
public partial class Player : Entity
{
    public class MultiShotState : ProjectileAttackState
    {
        public static string staticID = "MultiShot";
        /// <summary>
        /// The loop fires from -half to +half, so an odd count is fired exactly. 7 gives i from -3
        /// to 3. The ultimate's 18 gives half 9 and so 19 arrows per wave.
        /// </summary>
        private int baseShotCount = 7;
        private int empShotCount = 9;
        private int ultShotCount = 18;
        /// <summary>
        /// Arrows spawn this far out from the origin along their own direction.
        /// </summary>
        private float spawnRange = 0.25f;
        private Vector2 spawnPosition;
        private int calcShotSpread;
        private int calcShotCount;
        private int halfShotCount;
        /// <summary>
        /// The ultimate stopwatch is started with ultWaveDelay as its interval and ultWaveCount as
        /// its count.
        /// </summary>
        public int ultWaveCount = 3;
        public float ultWaveDelay = 0.125f;
        private bool ultStarted;
        private int ultStopwatchID;
        private MultiShotArrow currentMS;
        public MultiShotState(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            hasEmpowered = true;
            SetAnimTimes(0, 0.2f, 0, 0.6f, 0.8f, 1f);
        }
        
        private List<MultiShotArrow> arrowList;
        /// <summary>
        /// Created on first access, so callers never see a null list.
        /// </summary>
        private List<MultiShotArrow> ArrowList
        {
            get
            {
                if (arrowList == null)
                {
                    arrowList = new List<MultiShotArrow>();
                }
                return arrowList;
            }
        }
        public override string OnEnterAnimStr { get { return parent.PBAoEAnimStr; } }
        public override void OnEnter()
        {
            // Cleared before base.OnEnter so that no arrows from an earlier cast remain tracked.
            ArrowList.Clear();
            base.OnEnter();
            // Handle Ultimate //
            if (isUltimate)
            {
                ultStarted = false;
                // The ultimate passes its shot count as the spread value, while standard casts
                // pass four times the count, for example 28 for 7 shots.
                calcShotCount = ultShotCount;
                calcShotSpread = calcShotCount;
            }
            else
            {
                calcShotCount = IsEmpowered ? empShotCount : baseShotCount;
                calcShotSpread = calcShotCount * 4;
            }
        }
        public override void ExecuteSkill()
        {
            // Handle Ultimate //
            if (isUltimate)
            {
                // The stopwatch and the opening effects start only on the first call of each
                // ultimate cast; ultStarted is reset in OnEnter.
                if (!ultStarted)
                {
                    ultStarted = true;
                    ultStopwatchID = ChaosStopwatch.Begin(0, true, ultWaveDelay, ultWaveCount);
                    // The effect's z angle is a random value within ±30 degrees, turned by 180
                    // degrees on half of the casts.
                    PoolManager.GetPoolItem<ParticleEffect>("WindTwirlEffect").Emit(3, parent.attackOriginTrans.position,
                        ParticleEffectOverrides.FlipX,
                        new Vector3(0f, 0f, Random.Range(-30f, 30f) + (Globals.RandBool ? 0f : 180f)));
                    PoolManager.GetPoolItem<DustEmitter>().EmitCircle(100, 0.6f, -1f, -1f, parent.transform.position);
                }

                switch (ChaosStopwatch.CheckInterval(ultStopwatchID, true))
                {
                    case StopwatchState.Running:
                        
                        break;
                    case StopwatchState.Ready:
                        // recalculate input vector before each wave
                        inputVector = GetInputVector(true, true, true);
                        CreateMultiShotWave();
                        // Each ultimate wave is dropped from the list right after firing, so the
                        // exit cancel only reaches arrows from a standard wave.
                        ArrowList.Clear();
                        break;
                    // The base skill completes only after the final wave.
                    case StopwatchState.Done:
                        base.ExecuteSkill();
                        break;
                    default:
                        break;
                }
                return;
            }
            // Standard execution //
            else
            {
                CreateMultiShotWave();
                base.ExecuteSkill();
            }
        }
        public override void OnExit()
        {
            base.OnExit();
            // Arrows are cancelled only when the next state's name contains Hurt or Dead. Any
            // other exit lets them fly on.
            if (parent.fsm.nextState.name.Contains("Hurt")
                || parent.fsm.nextState.name.Contains("Dead"))
            {
                for (int i = ArrowList.Count - 1; i >= 0; i--)
                {
                    if (ArrowList[i] != null)
                        ArrowList[i].CancelProjectile();
                }
            }
            ArrowList.Clear();
        }
        private void CreateMultiShotWave()
        {
            spawnPosition = parent.attackOriginTrans.position;
            // With 9 shots, half is 4 and i runs from -4 to 4.
            halfShotCount = Mathf.FloorToInt(calcShotCount * 0.5f);
            for (int i = -(halfShotCount); i <= halfShotCount; i++)
            {
                CreateMultiShotArrow(spawnPosition, Globals.GetRotatedCircleVector(calcShotSpread, i, inputVector));
            }
            CameraController.ShakeCamera(0.3f);
            SoundManager.PlayAudioWithDistance("WindArrowEnd", spawnPosition, null, 24f, -1f, 1f, false);
        }
        private void CreateMultiShotArrow(Vector2 givenPosition, Vector2 givenVector)
        {
            // An arrow fired along (1,0) spawns 0.25 units ahead of the origin and is rotated to
            // face that direction.
            currentMS = (MultiShotArrow)CreateProjectile(MultiShotArrow.Prefab, givenPosition + givenVector * spawnRange,
                                                        Globals.GetRotationQuaternion(givenVector));
            // Ultimate arrows spawn without trails.
            currentMS.spawnTrail = !isUltimate;
            ArrowList.Add(currentMS);
            FireProjectile(currentMS, givenVector);
        }
    }
}
