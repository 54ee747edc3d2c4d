/*
 * Adds charging to a held projectile. Charging runs in maxCharge minus minCharge steps of
 * chargeTime, so the defaults give 5 steps over 1 second, shown on the cast bar. Each step plays
 * the charge sound and calls AddProjectileCharge. Once charging is done, a repeating timer keeps
 * replaying the effects until release. Release and exit both stop the cast bar and the charge
 * audio.
 */
using UnityEngine;

public partial class Player : Entity
{
    public class ProjectileChargeAttackState : ProjectileHoldAttackState
    {
        public int maxCharge = 10;
        public int minCharge = 5;
        public float chargeTime = 0.2f;
        public int chargeStopwatchID;
        public bool fullyCharged;
        public int postStopwatchID;
        public string chargeAudioID = string.Empty;
        public AudioSource chargeAudioSource;
        public bool useCastBar = true;
        public bool ignoreAudioIsPlaying = false;
        public ProjectileChargeAttackState(string newName, FSM newFSM, Player newPlayer)
            : base(newName, newFSM, newPlayer)
        {
        }
        public override void OnEnter()
        {
            base.OnEnter();
            // When maxCharge is not above minCharge the skill starts fully charged and shows no
            // cast bar.
            fullyCharged = maxCharge - minCharge <= 0;
            if (useCastBar && !fullyCharged)
            {
                // For example, 0.2 × (10 − 5) gives a 1-second fill.
                parent.hud.castBar.StartCountUp(chargeTime * (maxCharge - minCharge));
            }

            PlayChargeEffects();
        }
        public override void HandleHoldButton()
        {
            base.HandleHoldButton();
            if (!fullyCharged)
            {
                // The charge stopwatch is started in CreateHoldProjectile, which the base OnEnter
                // calls, so it already exists when this runs.
                switch (ChaosStopwatch.CheckInterval(chargeStopwatchID, true))
                {
                    case StopwatchState.Running:

                        break;
                    case StopwatchState.Ready:
                        PlayChargeEffects();
                        AddProjectileCharge();
                        break;
                    // After the last step, a one-off timer of chargeTime starts the post-charge
                    // cycle.
                    case StopwatchState.Done:
                        fullyCharged = true;
                        postStopwatchID = ChaosStopwatch.Begin(chargeTime);
                        break;
                    default:
                        break;
                }
            }
            else
            {
                HandlePostStopwatch();
            }
        }
        public override void ExecuteSkill()
        {
            base.ExecuteSkill();
            if (useCastBar)
            {
                parent.hud.castBar.StopCasting();
            }
            StopChargeAudio();
        }
        public override void OnExit()
        {
            base.OnExit();
            if (useCastBar)
            {
                parent.hud.castBar.StopCasting();
            }
            StopChargeAudio();
        }
        public override Projectile CreateHoldProjectile()
        {
            // Started here so that charging begins together with the held projectile.
            chargeStopwatchID = ChaosStopwatch.Begin(chargeTime, true, chargeTime, maxCharge - minCharge);
            return base.CreateHoldProjectile();
        }
        /// <summary>
        /// Each time the timer elapses it restarts, replaying the charge effects every chargeTime.
        /// </summary>
        public virtual void HandlePostStopwatch()
        {
            if (ChaosStopwatch.Check(postStopwatchID))
            {
                postStopwatchID = ChaosStopwatch.Begin(chargeTime);
                PlayChargeEffects();
            }
        }
        /// <summary>
        /// Does nothing without an audio ID or a current projectile. The source returned by the
        /// sound call is kept so StopChargeAudio can stop it.
        /// </summary>
        public virtual void PlayChargeEffects()
        {
            // play a sound if given a defined audio string
            if (chargeAudioID == string.Empty)
                return;
            // stop the current audio before playing the next one if the flag is set
            if (ignoreAudioIsPlaying)
                StopChargeAudio();
            // play charge sfx
            if (currentProjectile != null)
            {
                chargeAudioSource = SoundManager.PlayIfNotPlaying(chargeAudioID, chargeAudioSource, currentProjectile.transform);
            }
        }
        /// <summary>
        /// Stops the source stored from the last charge sound, if there is one.
        /// </summary>
        public void StopChargeAudio()
        {
            if (chargeAudioSource != null)
            {
                chargeAudioSource.Stop();
            }
        }
        public virtual void AddProjectileCharge()
        {

        }
    }
}
