/*
 * Player skill state that summons tornadoes at the player's hurt box and turns off the player's
 * floor collisions with enemies until exit. A normal cast spawns one tornado. The ultimate runs a
 * coroutine on the player that spawns five tornadoes in a chain, each farther along the steered
 * input vector and with shorter delays between them; base Update is suppressed while it runs, and
 * a dash cancel stops the steering but not the spawning.
 */
using Chaos;
using Chaos.AnimatorExtensions;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class Player : Entity
{
    public class SummonTornadoState : SkillState
    {
        public static string staticID = "SummonTornado";
        private Vector2 spawnLocation;
        private Tornado currentST;

        // Signature variant fields
        private ChaosQuickStopwatch ultStopwatch;
        /// <summary>
        /// Count of tornadoes spawned so far by the current ultimate chain.
        /// </summary>
        private int ultCounter;
        /// <summary>
        /// True while the ultimate chain is being steered; it blocks base Update and is cleared by
        /// a dash cancel, by OnExit or when the chain ends.
        /// </summary>
        private bool ultInProgress;

        /// <summary>
        /// Starting delay between ultimate tornadoes, in seconds, before it is scaled down.
        /// </summary>
        private float ultDelay = 0.125f;
        private int ultMaxCount = 5;

        public SummonTornadoState(FSM parentFSM, Player parentEntity) :
            base(staticID, parentFSM, parentEntity)
        {
            SetAnimTimes(0.15f, 0.2f, 0.3f, 0.8f, 0.9f, 1f);

            // Field initializers run before the constructor body, so this skill data value
            // replaces the default of 5.
            tornadoHitCount = skillData.GetValue<int>("hitCount");
            hasSignatureVariant = true;
            hasEmpowered = true;
        }

        public override string OnEnterAnimStr => parent.PBAoEAnimStr;

        public override void OnEnter()
        {
            base.OnEnter();
            spawnLocation = parent.hurtBoxTransform.position;

            if (isUltimate)
            {
                // The coroutine runs on the player object, so it can keep spawning after this
                // state exits.
                parent.StartCoroutine(SummonControlnado());
            }
            else
            {
                SpawnTornado(spawnLocation);
            }

            // Restored in OnExit.
            parent.ToggleEnemyFloorCollisions(false);
            SkillExecuted = true;
        }

        public override void Update()
        {
            // Skipping base Update keeps the state from leaving during the steered part of the
            // ultimate.
            if (ultInProgress)
            {
                return;
            }

            base.Update();
        }

        public override void OnExit()
        {
            base.OnExit();
            ultInProgress = false;
            parent.ToggleEnemyFloorCollisions(true);
        }

        private int tornadoHitCount = 5;

        private void SpawnTornado(Vector2 givenLocation)
        {
            currentST = this.ChaosInst<Tornado>(Tornado.Prefab, givenLocation);
            currentST.attackBox.SetAttackInfo(parent.skillCategory, skillID, 1, isUltimate);
            // Empowered tornadoes get 25% more hits, rounded up, so 5 becomes ceil(6.25) = 7.
            currentST.maxHitCount = Mathf.CeilToInt(tornadoHitCount * (IsEmpowered ? 1.25f : 1f));
        }

        private IEnumerator SummonControlnado()
        {
            ultStopwatch = new ChaosQuickStopwatch(ultDelay);
            ultCounter = 0;
            ultInProgress = true;

            while (ultCounter < ultMaxCount)
            {
                // Once cancelled, input is no longer read, but the loop keeps spawning along the
                // last inputVector.
                if (ultInProgress && CancelToDash())
                {
                    ultInProgress = false;
                }

                if (!ultStopwatch.IsRunning)
                {
                    if (ultInProgress)
                    {
                        // Alter input vector every time, add to spawn vector spawnLocation
                        inputVector = GetInputVector(false, true, true);
                    }

                    // The step grows with each spawn, so the offsets are 2, 2.5, 3, 3.5 and 4
                    // units, adding up to 15 from the start.
                    spawnLocation += inputVector * (2f + ultCounter * 0.5f);

                    SpawnTornado(spawnLocation);
                    
                    ultCounter++;
                    // The delay shrinks linearly: after spawns 1 to 5 it is 0.1, 0.075, 0.05,
                    // 0.025 and 0 seconds.
                    ultStopwatch.SetDelay((float)(ultMaxCount - ultCounter) / ultMaxCount * ultDelay);
                }

                // Yields one frame at a time, so the stopwatch is polled every frame.
                yield return null;
            }

            ultInProgress = false;

            yield break;
        }
    }
}
