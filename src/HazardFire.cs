/*
 * Drives a fire hazard by switching which of three child particle emitters plays and by enabling
 * the blocking collider only while active. Windup plays the FireWallLoop clip, activation plays
 * FireBlastODLoop, and deactivation stops the loop. Every change goes through SetAudioStatus,
 * which stops the previous source first, so at most one loop is held.
 */
using UnityEngine;

public class HazardFire : Hazard
{
    private ParticleSystem deactivatedEmitter;
    private ParticleSystem windupEmitter;
    private ParticleSystem activatedEmitter;
    private AudioSource burnAudio;
    private Collider2D obstCol;

    public override void Awake()
    {
        base.Awake();
        deactivatedEmitter = transform.Find("DeactivatedEmitter").GetComponent<ParticleSystem>();
        windupEmitter = transform.Find("WindupEmitter").GetComponent<ParticleSystem>();
        activatedEmitter = transform.Find("ActivatedEmitter").GetComponent<ParticleSystem>();
        // obstCol comes from a child named Collider and is enabled only in OnActivated.
        obstCol = transform.Find("Collider").GetComponent<Collider2D>();
    }

    public override void OnWindup()
    {
        deactivatedEmitter.Stop();
        windupEmitter.Play();
        activatedEmitter.Stop();
        obstCol.enabled = false;
        SetAudioStatus(true, true);
    }

    public override void OnActivated()
    {
        deactivatedEmitter.Stop();
        windupEmitter.Stop();
        activatedEmitter.Play();
        obstCol.enabled = true;
        if (!LoadingScreen.loading)
        {
            SoundManager.PlayAudioWithDistance("FireWallStart", transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
        }
        SetAudioStatus(true, false);
    }

    public override void OnDeactivated()
    {
        deactivatedEmitter.Play();
        windupEmitter.Stop();
        activatedEmitter.Stop();
        obstCol.enabled = false;
        if (!LoadingScreen.loading)
        {
            SoundManager.PlayAudioWithDistance("FireBlastODEnd", transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
        }
        SetAudioStatus(false, false);
    }

    private void SetAudioStatus(bool givenStatus = false, bool isWarmup = false)
    {
        // burnAudio is stopped and cleared before the play call, so PlayIfNotPlaying is always
        // passed null and a new loop is requested on each state change.
        if (burnAudio != null)
        {
            burnAudio.Stop();
            burnAudio = null;
        }
        if (givenStatus)
        {
            // isWarmup picks the clip: true (windup) gives FireWallLoop, false (activated) gives
            // FireBlastODLoop. Unlike the one-shot sounds, this call is not skipped during
            // loading.
            burnAudio = SoundManager.PlayIfNotPlaying(isWarmup ? "FireWallLoop" : "FireBlastODLoop", burnAudio, transform, false);
        }
    }
}
