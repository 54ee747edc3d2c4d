/*
 * Runs a timed buff skill. ExecuteSkill spawns a fire aura that follows the player and starts the
 * BerserkOn coroutine. That coroutine adds an animation speed modifier, shows a countdown and a
 * prompt in the basic skill's slot, and waits on a stopwatch for the duration read from the skill
 * data; then it removes the buff and fades the aura. IsReady refuses while berserkActive is set,
 * so the skill cannot be recast during its own buff. When empowered, a projectile-negating flame
 * burst goes off at the start of the buff and again at its end.
 */
using UnityEngine;

public partial class Player
{
    public class BerserkState : SkillState
    {
        /// <summary>
        /// Passed to the base state and also used as the ID of the animation speed modifier.
        /// </summary>
        public static string staticID = "Berserk";

        private NumVarStatMod animSpeedMod;
        /// <summary>
        /// Added to animation speed while the buff is on, because the modifier built in the
        /// constructor is Additive.
        /// </summary>
        private float animSpeedIncrease = 0.4f;
        private bool berserkActive;
        private AudioSource berserkActiveAudio;
        private float duration;
        /// <summary>
        /// BerserkOn resets this with the skill's duration and polls IsRunning each frame to know
        /// when the buff ends.
        /// </summary>
        private ChaosQuickStopwatch durationStopwatch = new ChaosQuickStopwatch(1f);
        private ParticleEffect currentEffect;
        static GameObject _effectPrefab;
        /// <summary>
        /// Loads the prefab from the bundle on first access and keeps it in the static field, so
        /// every BerserkState shares one loaded prefab.
        /// </summary>
        public static GameObject EffectPrefab
        {
            get
            {
                if (_effectPrefab == null)
                {
                    _effectPrefab = ChaosBundle.Get("Assets/Prefabs/Effects/Fire/BerserkEffect.prefab");
                }
                return _effectPrefab;
            }
        }

        public override string OnEnterAnimStr
        {
            get
            {
                return parent.PBAoEAnimStr;
            }
        }
        public BerserkState(FSM parentFSM, Player parentEntity)
        : base(staticID, parentFSM, parentEntity)
        {
            isBuffSkill = true;
            SetAnimTimes(.2f, .2f, .3f, 0.5f, 0.7f, 1f);
            // One modifier object is built here, applied with Modify(..., true) and removed with
            // Modify(..., false), so both calls act on the same instance.
            animSpeedMod = new NumVarStatMod(staticID, animSpeedIncrease, 10, VarStatModType.Additive);
            hasEmpowered = true;
        }

        public override bool IsReady()
        {
            // Blocks a recast while the buff coroutine is still running, on top of the base
            // readiness checks.
            return !berserkActive && base.IsReady();
        }

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();
            parent.StartCoroutine(BerserkOn());

            CameraController.ShakeCamera(0.4f, false);
            // The aura spawns half a unit above the player and follows the player's transform;
            // BerserkOn stops it and destroys it when the buff ends.
            currentEffect = Globals.ChaosInst<ParticleEffect>(EffectPrefab, null, parent.transform.position + new Vector3(0, .5f, 0));

            currentEffect.Emit(30);
            currentEffect.followTransform = parent.transform;
            currentEffect.Play();
        }

        /// <summary>
        /// Does nothing unless the skill is empowered. BerserkOn calls it once at buff start and
        /// once at buff end.
        /// </summary>
        void EmpoweredExplosion()
        {
            if (IsEmpowered)
            {
                var fBurst = FlameBurst.CreateBurst(parent.attackOriginTrans.position, parent.skillCategory, "FlameBurstBurn");
                // The added component takes the player's skill category, the same one the burst
                // was created with.
                fBurst.gameObject.AddComponent<NegateProjectiles>().skillCategory = parent.skillCategory;

                SoundManager.PlayAudioWithDistance("ImpactFire", parent.transform.position);
            }
        }
        System.Collections.IEnumerator BerserkOn()
        {
            //buffs

            //borrow the basic skill's slot to display the prompt
            var basicSkill = parent.GetBasicSkill();
            // With no basic skill there is no slot for the prompt, so the coroutine ends before
            // any sound, speed change or explosion. The aura spawned by ExecuteSkill still plays.
            if (basicSkill == null) yield break;

            EmpoweredExplosion();

            parent.overheadPrompt.DisplayPrompt("Slot" + basicSkill.SetSkillSlot(), true, false);

            SoundManager.PlayAudioWithDistance("FireWallStart", parent.transform.position);
            berserkActiveAudio = SoundManager.PlayIfNotPlaying("FireWallLoop", berserkActiveAudio, parent.transform);
            // Set before the wait loop, so IsReady reports false for the whole duration.
            berserkActive = true;

            parent.animSpeedHandler.Modify(animSpeedMod, true);

            duration = skillData.GetValue<float>("duration");
            parent.hud.castBar.StartCountDown(duration);
            // Restarted with the duration read above. The loop below yields one frame at a time
            // until the stopwatch stops running.
            durationStopwatch.SetDelay(duration, true);

            while (durationStopwatch.IsRunning)
            {
                yield return null;
            }

            //debuffs
            if (berserkActiveAudio != null) berserkActiveAudio.Stop();
            // The teardown mirrors the setup. The same modifier object is removed, the cast bar
            // and prompt are cleared, and berserkActive is released so the skill can be cast
            // again.
            parent.animSpeedHandler.Modify(animSpeedMod, false);
            parent.hud.castBar.StopCasting();
            parent.overheadPrompt.HidePrompt(string.Empty);
            berserkActive = false;

            //Stop fire aura
            if (currentEffect != null)
            {
                currentEffect.Stop();
            }

            //End effect
            PoolManager.GetPoolItem<ParticleEffect>("SmokeEmitter").Emit(4, parent.transform.position + Vector3.up * 2, SmokeEmitter.SmokeSmallOverride);
            PoolManager.GetPoolItem<ParticleEffect>("SmokeEmitter").Emit(6, parent.transform.position + Vector3.up, SmokeEmitter.SmokeSmallOverride);

            if (currentEffect != null && currentEffect.gameObject != null)
            {
                // Destruction is delayed 1.5 seconds after Stop so the aura's remaining particles
                // can fade out.
                GameObject.Destroy(currentEffect.gameObject, 1.5f);
            }
            EmpoweredExplosion();
            yield break;
        }
    }
}
