/*
 * Implements a movement skill where the player runs, steered by input, with a speed modifier and
 * endurance. An attack collider pulses on and off, and earth spikes drop along the way. OnEnter
 * rebuilds the charge object as a child of the player and starts ChargeOn. ChargeOn ends on a
 * second press of the skill button after the first second, when the charge object disappears, or
 * when the duration stopwatch finishes. Clearing skillIsActive makes Update leave the state, and
 * OnExit removes the modifier, endurance, cast bar and charge object. The cooldown is not started
 * on enter.
 */
using UnityEngine;
using System.Collections;
using Chaos.AnimatorExtensions;
using Chaos.VectorExtensions;

public partial class Player
{
    public class ChargeState : SkillState
    {
        public static new string staticID = "Charge";
        GameObject chargeObjectPrefab;
        GameObject spikePrefab;

        GameObject currentChargeObject;
        CircleCollider2D chargeAttackCollider;

        /// <summary>
        /// Multiplicative modifier with value 1. It is added to move speed in OnEnter and removed
        /// by its ID in OnExit.
        /// </summary>
        NumVarStatMod chargeSpeedMod;

        bool skillIsActive;

        /// <summary>
        /// Length of one collider pulse. The skill duration is rounded up to whole pulses.
        /// </summary>
        float timeBetweenHits = .25f;

        /// <summary>
        /// Zero base vector, randomized for each spike.
        /// </summary>
        Vector2 spikeSpawnVector = Vector2.zero;
        public ChargeState(FSM parentFSM, Player parentEntity)
                : base(staticID, parentFSM, parentEntity)
        {
            isMovementSkill = true;
            startCooldownOnEnter = false;
            chargeObjectPrefab = ChaosBundle.Get("Assets/Prefabs/PlayerSkills/ChargeObject.prefab");
            spikePrefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/EarthFloorSpike.prefab");
            chargeSpeedMod = new NumVarStatMod(skillID, 1, 10, VarStatModType.Multiplicative);
        }

        public override void OnEnter()
        {
            BaseOnEnter();

            // Destroys any leftover charge object first, so only one exists at a time.
            if (currentChargeObject != null)
            {
                GameObject.Destroy(currentChargeObject);
            }
            currentChargeObject = GameObject.Instantiate(chargeObjectPrefab, parent.attackOriginTrans.position, Quaternion.identity, parent.gameObject.transform);
            currentChargeObject.GetComponent<TrailRenderer>().sortingLayerName = "Effect";
            chargeAttackCollider = currentChargeObject.transform.Find("AttackBox").GetComponent<CircleCollider2D>();
            // Passes the current level and ultimate flag so the charge's hits use this skill's
            // stats.
            currentChargeObject.GetComponentInChildren<Attack>().SetAttackInfo(parent.skillCategory, skillID, currentLevel, isUltimate);

            SoundManager.PlayAudio("Haste");
            parent.movement.moveSpeedStat.AddMod(chargeSpeedMod);
            parent.Endure(true, true, false);
            parent.StartCoroutine(ChargeOn());
        }

        public override void Update()
        {
            // StartCoroutine runs ChargeOn up to its first yield inside OnEnter, so skillIsActive
            // is already true by the first Update. Once the loop clears it, the state exits.
            if (!skillIsActive) ExitToSkillOrRunOrIdle();
        }

        public override void OnExit()
        {
            base.OnExit();
            skillIsActive = false;
            parent.movement.moveSpeedStat.RemoveMod(chargeSpeedMod.ID);
            parent.Endure(false, false, true);
            parent.hud.castBar.StopCasting();

            GameObject.Destroy(currentChargeObject);
        }

        void SpawnSpike()
        {
            // Each spike lands at the player, plus a randomized offset, plus half the move vector
            // ahead.
            var spikeObj = GameObject.Instantiate(spikePrefab, parent.transform.position + (Vector3)spikeSpawnVector.Randomize(0.25f, -1, 1) + (Vector3)parent.movement.moveVector * 0.5f, Quaternion.identity);

            EarthFloorSpike newSpike = spikeObj.GetComponent<EarthFloorSpike>();
            newSpike.breakPrimaryParticleCount = 3;
            newSpike.breakSeconaryParticleCount = 2;
            newSpike.spawnParticleCount = 3;
            newSpike.useFloorCollider = false;
            newSpike.shakeOnSpawn = false;
            newSpike.Activate();
        }

        System.Collections.IEnumerator ChargeOn()
        {
            parent.anim.PlayDirectional("Run" + parent.facingDirection, -1, 0);

            // For example, a duration of 1.1 gives ceil(4.4) = 5 pulses, so the charge lasts 5 *
            // 0.25 = 1.25 seconds.
            int hitCount = Mathf.CeilToInt(skillData.GetValue<float>("duration") / timeBetweenHits);
            float chargeDuration = hitCount * timeBetweenHits;

            parent.hud.castBar.StartCountDown(chargeDuration);

            int durationStopwatchID = ChaosStopwatch.Begin(0, true, timeBetweenHits, hitCount);
            // The skill button only ends the charge after this one-second stopwatch has passed.
            int minimumStopwatchID = ChaosStopwatch.Begin(1);

            skillIsActive = true;
            // Starts at -1 before any spike timer exists. Each spawn starts a fresh 0.125-second
            // timer, which gives about eight spikes per second.
            int spikeSpawnTimerID=-1;
            float spikeSpawnTime = 0.125f;
            while (skillIsActive)
            {
                if (ChaosStopwatch.Check(minimumStopwatchID))
                {
                    if (parent.inputDevice.GetButtonDown("Skill" + skillSlot) || currentChargeObject == null)
                    {
                        skillIsActive = false;
                    }
                }
                // The collider is on while an interval runs and off when it reports Ready. Done,
                // after all pulses, ends the loop.
                switch (ChaosStopwatch.CheckInterval(durationStopwatchID))
                {
                    case StopwatchState.Running:
                        chargeAttackCollider.enabled = true;
                        break;

                    case StopwatchState.Ready:
                        chargeAttackCollider.enabled = false;
                        break;

                    case StopwatchState.Done:
                        skillIsActive = false;
                        break;
                }

                if (ChaosStopwatch.Check(spikeSpawnTimerID))
                {
                    SpawnSpike();
                    spikeSpawnTimerID = ChaosStopwatch.Begin(spikeSpawnTime);
                }

                // The move vector is re-read from input every frame, so the charge can be steered.
                parent.movement.moveVector = GetInputVector();
                parent.movement.MoveToMoveVector();
                parent.PlayAnimOnFaceDirChange("Run", parent.transform.position + (Vector3)parent.movement.moveVector, 4);
                yield return null;
            }
            yield break;
        }
    }
}
