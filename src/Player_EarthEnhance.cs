/*
 * Buff skill that makes basic skills throw earth shots. ExecuteSkill starts a coroutine; if a
 * basic skill exists, it marks the buff active and shows the slot prompt and countdown. It then
 * subscribes OnSkillUse to the player's skill enter and exit events until the duration stopwatch
 * stops, and undoes all of it afterwards. Each basic-skill event fires a shot from a randomized
 * point near the player toward the current input. IsReady is false while enhanceActive is set, and
 * an empowered entry also fires a ring of shots at once.
 */
using System.Collections;
using UnityEngine;

public partial class Player
{
    public class UseEarthEnhance : ProjectileAttackState
    {
        // CLASS VARIABLES
        public static string staticID = "UseEarthEnhance";

        private float targetRange = 5f, duration;
        private Vector3 effectVector;
        private EarthShot currentES;
        private bool enhanceActive;
        private ChaosQuickStopwatch durationStopwatch = new ChaosQuickStopwatch(1f), effectStopwatch = new ChaosQuickStopwatch(0.75f);
        /// <summary>
        /// Passed to every shot as its spawnOffset, 1.25 units up.
        /// </summary>
        private Vector2 spawnOffset = Vector2.up * 1.25f, spawnPosition;
        private ParticleSystemOverride reflectEffectOverride = new ParticleSystemOverride()
        {
            sortingLayer = "Shadow",
            startColor = new Color(0.772f, 0.702f, 0.631f, 0.6f),
            simulationSpace = ParticleSystemSimulationSpace.Local
        };
        private ParticleSystemOverride shootEffectOverride = new ParticleSystemOverride()
        {
            sortingLayer = "Shadow",
            startColor = new Color(0.772f, 0.702f, 0.631f, 0.5f),
            simulationSpace = ParticleSystemSimulationSpace.Local,
            startLifetime = 0.4f
        };
        /// <summary>
        /// The empowered ring is 16 shots spaced on a circle of radius 2.
        /// </summary>
        private int empSpawnCount = 16;
        private float empSpawnRange = 2f;
        private Vector2 empVector, empPosition;

        public UseEarthEnhance(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            isBuffSkill = true;
            hasEmpowered = true;
            SetAnimTimes(0.2f, 0.2f, 0.3f, 0.5f, 0.7f, 1f);
        }

        // PROPERTIES
        public override string OnEnterAnimStr
        {
            get
            {
                return parent.PBAoEAnimStr;
            }
        }

        // METHODS
        public override bool IsReady()
        {
            // Blocks recasting while a buff is running.
            return (!enhanceActive) ? base.IsReady() : false;
        }

        public override void OnEnter()
        {
            base.OnEnter();

            if (IsEmpowered)
            {
                // Ring shots are created while the skill level is 2; it then returns to 1, so
                // later shots are created at level 1.
                SetSkillLevel(2);
                empPosition = (Vector2)parent.transform.position;

                for (int i = 0; i < empSpawnCount; i++)
                {
                    empVector = Globals.GetCirclePositionVector(empSpawnCount, i);
                    // Each shot aims along the perpendicular of its radial vector. Initial shots
                    // spawn exactly at givenPosition, so targetVector equals that direction and
                    // the ring fires tangentially.
                    CreateEarthShot(empPosition + empVector * empSpawnRange, Globals.GetPerpendicular(empVector, true), true);
                }

                SetSkillLevel(1);
            }
        }

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();
            parent.StartCoroutine(EarthEnhanceOn());
            PoolManager.GetPoolItem<RockDebrisEmitter>().Emit(9, parent.transform.position, RockMedDebrisEmitter.FloorExplosionOverrideR2);
            PoolManager.GetPoolItem<RockDebrisEmitter>().Emit(5, parent.hurtBoxTransform.position, RockMedDebrisEmitter.CircleExplosionOverride);
            PoolManager.GetPoolItem<DustEmitter>().EmitCircle(100, 0.5f, emitPosition: parent.transform.position);
            SoundManager.PlayAudioWithDistance("ImpactEarthAlt", parent.hurtBoxTransform.position);
            CameraController.ShakeCamera(0.5f, false);
        }

        private IEnumerator EarthEnhanceOn()
        {
            SkillState basicSkill = parent.GetBasicSkill();

            // Without a basic skill, the buff never activates and no handlers are attached.
            if (basicSkill == null)
                yield break;

            enhanceActive = true;
            parent.overheadPrompt.DisplayPrompt("Slot" + basicSkill.SetSkillSlot());
            duration = skillData.GetValue<float>("duration");
            parent.hud.castBar.StartCountDown(duration);
            durationStopwatch.SetDelay(duration, true, true);
            // The handler is attached to both enter and exit events, so a basic skill reported by
            // both fires two shots per use.
            parent.skillEnterEventHandlers += OnSkillUse;
            parent.skillExitEventHandlers += OnSkillUse;
            ParticleEffect reflectEffect = PoolManager.GetPoolItem<ParticleEffect>("ReflectEffect");
            reflectEffect.followTransform = parent.transform;
            reflectEffect.reqFollowTrans = true;
            reflectEffect.Play(2, null, reflectEffectOverride);

            // Polled once per frame until the duration ends; the cleanup below runs only after
            // this loop exits.
            while (durationStopwatch.IsRunning)
                yield return null;

            parent.skillEnterEventHandlers -= OnSkillUse;
            parent.skillExitEventHandlers -= OnSkillUse;
            enhanceActive = false;
            parent.hud.castBar.StopCasting();
            parent.overheadPrompt.HidePrompt();
            reflectEffect.Stop();
        }

        private void OnSkillUse(SkillState givenSkill)
        {
            if (givenSkill != null && givenSkill.isBasic)
                CreateEarthShot(parent.transform.position, parent.GetInputVector(true, true, true));
        }

        private void CreateEarthShot(Vector2 givenPosition, Vector2 givenVector, bool isInitial = false)
        {
            // Non-initial shots start at the result of a linecast from the player toward a random
            // point within 1.5 units, tested against layerAll.
            spawnPosition = isInitial ? givenPosition : Globals.GetLinecastVector(givenPosition, givenPosition + Random.insideUnitCircle * 1.5f, ChaosCollisions.layerAll);
            currentES = (EarthShot)CreateProjectile(EarthShot.Prefab, spawnPosition, default);

            // The aim point is 5 units along givenVector from givenPosition, so scattered shots
            // converge on it. For example, player (0,0), input (1,0) and spawn (0,1) give (5,-1)
            // normalized, about (0.98, -0.20).
            currentES.targetVector = ((givenPosition + givenVector * targetRange) - spawnPosition).normalized;
            currentES.spawnOffset = spawnOffset;
            currentES.moveSpeed = 32f;

            if (isInitial)
            {
                // Ring shots rise and wait for half as long as triggered shots.
                currentES.riseTime *= 0.5f;
                currentES.delayTime *= 0.5f;
            }
            else
                PoolManager.GetPoolItem<ParticleEffect>("ReflectEffect").Emit(1, currentES.transform.position, shootEffectOverride);

            SoundManager.PlayAudioWithDistance("EarthPebble", spawnPosition, null, 24f, -1f, SoundManager.StandardPitchRange);
            PoolManager.GetPoolItem<RockBurstDirectionalEffect>().Emit(2, spawnPosition - Vector2.up);
            PoolManager.GetPoolItem<FloorCrackEffect>().Crack(spawnPosition, 0f, 0.5f, 0.5f, FloorCrackEffectType.Small);
        }
    }
}
