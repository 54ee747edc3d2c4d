using UnityEngine;
using System.Collections.Generic;
using Chaos.AnimatorExtensions;

public partial class Player
{
    /// <summary>
    /// Main controller for GraspingEarth, ride a GraspingEarthWave towards each target and punches them into the air
    /// </summary>
    public partial class UseGraspingEarth : Player.SkillState
    {
        public static string staticID = "UseGraspingEarth";

        /// <summary>
        /// Overrider for setting up the skillstate
        /// </summary>
        public override void ExecuteSkill()
        {
            base.ExecuteSkill();

            // The cooldown starts here when the skill executes; OnExit starts it only if the skill
            // never executed, so it starts exactly once on either path.
            StartCooldownTimer();
            parent.anim.PlayDirectional(parent.GSlamAnimStr, animExecTime);
            // The cast bar and circle are cleared here and again in OnExit; nulling the circle
            // makes the second cleanup a no-op.
            parent.hud.castBar.StopCasting();
            if (castCircle != null)
            {
                castCircle.Reset();
                castCircle = null;
            }

            currentPosition = parent.transform.position;

            // effects 
            PoolManager.GetPoolItem<RockMedDebrisEmitter>().EmitSingle(10, overrides: RockMedDebrisEmitter.FloorExplosionOverride, position: currentPosition);
            PoolManager.GetPoolItem<FloorCrackEffect>().Crack(currentPosition);
            PoolManager.GetPoolItem<DustEmitter>().EmitCircle(50, 1f, 6f, emitPosition: currentPosition);
            SoundManager.PlayAudioWithDistance(gslamAnimStr, currentPosition, overridePitch: SoundManager.StandardPitchRange);
            CameraController.ShakeCamera(1f);

            // create wave on targets
            foreach(var target in GetTargets())
            {
                // Targets that no longer exist are skipped, and CreateGraspingWave also rejects
                // targets with no Entity component.
                if(target != null)
                {
                    CreateGraspingWave(target.GetComponent<Entity>());
                }
            }
            // Clearing the reference stops OnExit from stopping the hold sound a second time.
            if(holdAudioSource != null)
            {
                holdAudioSource.Stop();
                holdAudioSource = null;
            }
        }

        /// <summary>
        /// Overridable on Exit function for cancelling the skillstate
        /// </summary>
        public override void OnExit()
        {
            base.OnExit();

            // reset hold skill
            parent.hud.castBar.StopCasting();
            if (castCircle != null)
            {
                castCircle.Reset();
                castCircle = null;
            }
            // A cancelled hold still costs a cooldown.
            if (SkillExecuted == false)
            {
                StartCooldownTimer();
            }
            if(holdAudioSource != null)
            {
                holdAudioSource.Stop();
                holdAudioSource = null;
            }
        }

        /// <summary>
        /// Gets a list of targets to use skill on including, enemies, summons, and destructibles
        /// </summary>
        private List<GameObject> GetTargets()
        {
            // Collects targets within calcRadius of the player's current position.
            return GetAllTargetsInRange(GameController.enemies, parent.transform.position,
                calcRadius, false, parent.playerSummonsList, parent.gameObject, true, ChaosCollisions.layerAll);
        }

        /// <summary>
        /// Creates the wave for given entity and sets up it's position
        /// </summary>
        /// <param name="givenEntity">Entity the wave targets</param>
        private void CreateGraspingWave(Entity givenEntity)
        {
            if (givenEntity == null) return;

            // Every wave spawns at the player and is given its own target; currentWave is
            // overwritten, so only the last wave created stays referenced.
            currentWave = this.ChaosInst<GraspingEarthWave>(GraspingEarthWave.Prefab, parent.transform.position);
            currentWave.SetSkillData(parent.skillCategory, skillID);
            currentWave.targetEntity = givenEntity;
            currentWave.isEmpowered = IsEmpowered;
        }
    }
}
