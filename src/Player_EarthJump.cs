/*
 * Earth leap that ends in a ground slam. OnEnter plays the jump animation and launch effects and
 * clears the attack flags. While airborne, Update switches once to the fall animation when the
 * throw starts falling. OnLanding queues the attack: the next landed Update plays the slam
 * animation, and the one after spawns the explosion plus, if empowered, unstable ground.
 * SetEmpowered recomputes the jump parameters.
 */
using UnityEngine;
using Chaos.AnimatorExtensions;

public partial class Player
{
    public class UseEarthJump : BaseJumpState
    {
        // CLASS VARIABLES
        public static string staticID = "UseEarthJump";

        private string jumpAnimName = "Jump";
        private string fallAnimName = "Fall";
        private float explosionRadius = 2.5f;
        private bool attackQueued, attackFirstFrame;
        private EarthExplosion currentEX;
        private UnstableGround currentUG;
        /// <summary>
        /// Static, so a single override is created lazily and shared by every instance of this
        /// state.
        /// </summary>
        private static ParticleSystemOverride rockEmitterOverride;
        private bool fallAnimPlayed;
        private Vector2 currentPosition;

        // CONSTRUCTOR
        public UseEarthJump(FSM fsm, Player parentPlayer) : base(staticID, fsm, parentPlayer)
        {
            isMeleeSkill = true;
            hasEmpowered = true;
            animExecTime = 0.3f;
            // Also called from SetEmpowered, because jumpHeight depends on IsEmpowered.
            SetJumpVars();
        }

        // METHODS
        private void SetJumpVars()
        {
            // Empowered jumps peak at 3.5 instead of 3.0; time, range and landing delay stay the
            // same.
            jumpHeight = IsEmpowered ? 3.5f : 3.0f;
            jumpTime = 0.35f;
            jumpRange = 4.5f;
            jumpBalance = odPauseValue;
            landingDelay = 0.25f;
        }

        public override void SetEmpowered(bool givenStatus, BoolVarStatMod givenMod)
        {
            base.SetEmpowered(givenStatus, givenMod);
            SetJumpVars();
        }

        public override void OnEnter()
        {
            base.OnEnter();
            // The clip name is the base name with the facing direction appended.
            parent.anim.PlayDirectional(jumpAnimName + parent.facingDirection, -1, animStartTime);

            if (rockEmitterOverride == null)
                rockEmitterOverride = new ParticleSystemOverride() { radius = 1.25f };

            currentPosition = parent.transform.position;
            SoundManager.PlayAudioWithDistance("StandardJump", currentPosition, null, 24f, -1f, SoundManager.StandardPitchRange);
            SoundManager.PlayAudioWithDistance("SummonRock", currentPosition, null, 24f, -1f, SoundManager.StandardPitchRange);
            CameraController.ShakeCamera(0.25f, false);

            PoolManager.GetPoolItem<ParticleEffect>("EarthJumpPlatformEmitter").Emit(1, currentPosition + Vector2.up * 0.5f);
            PoolManager.GetPoolItem<RockMedDebrisEmitter>().EmitSingle(3, currentPosition + Vector2.up * 0.7f, delayTime: odPauseValue);
            PoolManager.GetPoolItem<RockMedDebrisEmitter>().EmitSingle(2, currentPosition, RockDebrisEmitter.FloorExplosionOverride);
            PoolManager.GetPoolItem<RockDebrisEmitter>().EmitSingle(2, currentPosition, delayTime: odPauseValue);
            PoolManager.GetPoolItem<RockDebrisEmitter>().EmitSingle(2, currentPosition, rockEmitterOverride);
            PoolManager.GetPoolItem<FloorCrackEffect>().Crack(currentPosition, 0.15f, odPauseValue, 0.5f);

            // Cleared on each entry because one state object serves every jump.
            attackQueued = false;
            attackFirstFrame = true;
            fallAnimPlayed = false;
        }

        public override void Update()
        {
            if (!hasLanded)
            {
                // fallAnimPlayed keeps the fall animation from restarting on later frames.
                if (!fallAnimPlayed && parentThrow.isFalling)
                {
                    fallAnimPlayed = true;
                    parent.anim.PlayDirectional(fallAnimName + parent.facingDirection, -1, animStartTime);
                }
            }
            else
            {
                // While attackQueued is set, base.Update is held off, so the landing follow-up
                // waits for the slam.
                if (attackQueued)
                {
                    // Splits the attack across two landed frames: the slam animation plays first,
                    // then the explosion spawns.
                    if (attackFirstFrame)
                    {
                        attackFirstFrame = false;
                        parent.anim.PlayDirectional(parent.GSlamAnimStr, -1, animExecTime);
                    }
                    else
                    {
                        attackQueued = false;
                        CreateEarthExplosion(parent.transform.position);

                        if (IsEmpowered)
                            CreateUnstableGround(parent.transform.position);
                    }
                }
                else
                    base.Update();
            }
        }

        public override void OnLanding()
        {
            base.OnLanding();
            attackQueued = true;
            // Landing drops the airborne modifier and restores fall prevention before the slam.
            parent.airborneStat.RemoveMod(airborneStatMod);
            parent.TogglePreventFallCollider(true);
        }

        private void CreateEarthExplosion(Vector3 targetPos)
        {
            currentEX = this.ChaosInst<EarthExplosion>(EarthExplosion.Prefab, (Vector2)targetPos);
            currentEX.attackBox.SetAttackInfo(parent.skillCategory, skillID, 1);
            currentEX.attackBox.collider.enabled = true;
            // With no warm-up, waves or spikes, the explosion is a single blast of radius 2.5 with
            // 4 emits over 1.75.
            currentEX.warmUpTime = 0f;
            currentEX.waveCount = 0;
            currentEX.spikeCount = 0;
            currentEX.spawnRange = 1.75f;
            currentEX.attackRadius = explosionRadius;
            currentEX.emitCountOverride = 4;
            currentEX.emitRadiusOverride = 1.75f;

            PoolManager.GetPoolItem<ParticleEffect>("FloorCrater").Emit(1, targetPos);
            // The clip name comes from gslamAnimStr.
            SoundManager.PlayAudioWithDistance(gslamAnimStr, targetPos, null, 24f, -1f, SoundManager.StandardPitchRange);
        }

        private void CreateUnstableGround(Vector2 givenPosition)
        {
            currentUG = this.ChaosInst<UnstableGround>(UnstableGround.Prefab, givenPosition);
            // The empowered follow-up runs at level 2 with 3 hits, and the first hit is not
            // immediate.
            currentUG.attack.SetAttackInfo(parent.skillCategory, skillID, 2);
            currentUG.hitCount = 3;
            currentUG.hitImmediate = false;
        }
    }
}
