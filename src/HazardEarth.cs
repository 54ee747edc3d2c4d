/*
 * Runs an earth hazard through its windup, activated and deactivated states. Each state restarts
 * its animation, and activation adds a pooled purple poison circle sized by radius plus a gas
 * sound. The poison circle and gas source are held only from activation until the next windup or
 * deactivation, which stop and clear them, so each activation gets a fresh circle. SetRadius, run
 * in Start, keeps the attack collider and the effect's scale in step with radius.
 */
using UnityEngine;

public class HazardEarth : Hazard
{
    private Animator anim;
    private ParticleSystem deactivatedEmitter;
    private PoisonCircle poisonCircle;
    public CircleCollider2D attackCollider;
    public Transform effectTrans;
    private AudioSource gasAudioSource;
    public float radius = 1f;

    public override void Awake()
    {
        base.Awake();
        anim = this.GetComponent<Animator>();
        // Needs a child named DeactivatedEmitter; if it is missing, the GetComponent call on the
        // null result throws.
        deactivatedEmitter = transform.Find("DeactivatedEmitter").GetComponent<ParticleSystem>();
    }

    public override void Start()
    {
        base.Start();
        SetRadius();
    }

    public override void OnDeactivated()
    {
        // Layer -1 with normalized time 0 restarts the state from its first frame, even if it is
        // already playing.
        anim.Play("Deactivated", -1, 0f);
        deactivatedEmitter.Play();
        if (poisonCircle != null)
        {
            poisonCircle.Stop();
            poisonCircle = null;
        }
        if (gasAudioSource != null)
        {
            gasAudioSource.Stop();
            gasAudioSource = null;
        }
    }

    public override void OnWindup()
    {
        anim.Play("Windup", -1, 0f);
        deactivatedEmitter.Stop();
        if (poisonCircle != null)
        {
            poisonCircle.Stop();
            poisonCircle = null;
        }
        if (!LoadingScreen.loading)
        {
            SoundManager.PlayAudioWithDistance("Thud", transform.position, null, 24f);
            SoundManager.PlayAudioWithDistance("AirWindup", transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
        }
        if (gasAudioSource != null)
        {
            gasAudioSource.Stop();
            gasAudioSource = null;
        }
    }

    public override void OnActivated()
    {
        anim.Play("Activated", -1, 0f);
        deactivatedEmitter.Stop();
        poisonCircle = PoolManager.GetPoolItem<PoisonCircle>();
        poisonCircle.transform.position = transform.position;
        poisonCircle.Play(transform.position, radius, PoisonType.Purple);
        // While loading, no sounds play and gasAudioSource stays null, which the null checks in
        // the other hooks allow for.
        if (!LoadingScreen.loading)
        {
            SoundManager.PlayAudioWithDistance("ExplosionPop", transform.position, null, 24f);
            gasAudioSource = SoundManager.PlayAudioWithDistance("GasEscape", transform.position, null, 24f);
        }
    }

    public void OnDestroy()
    {
        if (effectTrans != null)
        {
            effectTrans.gameObject.SetActive(false);
        }
        if (deactivatedEmitter != null)
        {
            deactivatedEmitter.Stop();
        }
        // The pooled circle is stopped here, so it does not outlive the hazard that placed it.
        if (poisonCircle != null)
        {
            poisonCircle.Stop();
        }
    }

    public void SetRadius()
    {
        attackCollider.radius = radius;
        // For example, radius 1.5 gives a collider radius of 1.5 and an effect scale of (1.5, 1.5,
        // 1); z stays 1.
        effectTrans.localScale = new Vector3(radius, radius, 1);
    }

    public override void Initialize()
    {
        base.Initialize();
        // This re-shows the effect that Disable hides.
        effectTrans.gameObject.SetActive(true);
    }

    public override void Disable()
    {
        base.Disable();
        effectTrans.gameObject.SetActive(false);
        deactivatedEmitter.Stop();
    }
}
