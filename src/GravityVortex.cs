/*
 * A projectile that turns into a gravity vortex. Awake switches off its attack box, both colliders
 * and the gravity effector. Detonate switches them all on, zeroes moveVector and starts both
 * particle streams. It also passes vortexDuration to the flight stopwatch and starts a sound that
 * Update restarts while detonated. The detonated flag makes Detonate run its body once.
 */
using UnityEngine;

public class GravityVortex : Projectile
{
    private static GameObject prefab;
	public static GameObject Prefab
	{
		get
		{
			if (prefab == null)
			{
				prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/GravityVortex.prefab");
			}
			return prefab;
		}
	}
    
    [HideInInspector]
    public float vortexDuration;
    [HideInInspector]
    public bool detonated;
    public GravityEffector gravityEffector;
    Collider2D attackCollider;
    Collider2D gravityCollider;
    ParticleSystem lightDebrisEmitter;
    ParticleSystem lightStreakEmitter;
    AudioSource audioSource;
    
    public override void Awake()
    {
        base.Awake();
        
        detonated = false;
        attackBox.enabled = false;
        attackCollider = transform.Find("AttackBox").GetComponent<Collider2D>();
        attackCollider.enabled = false;
        
        Transform gravityEffectorTrans = transform.Find("GravityEffector");
        gravityEffector = gravityEffectorTrans.GetComponent<GravityEffector>();
        gravityEffector.enabled = false;
        gravityCollider = gravityEffectorTrans.GetComponent<Collider2D>();
        gravityCollider.enabled = false;

        // The local variable is reused here for the visual child that holds both emitters.
        gravityEffectorTrans = transform.Find("GravityVortexEffect");
        lightDebrisEmitter = gravityEffectorTrans.Find("DebrisSuctionEmitter").GetComponent<ParticleSystem>();
        lightStreakEmitter = gravityEffectorTrans.Find("LightStreakEmitter").GetComponent<ParticleSystem>();
    }

    public void Detonate()
    {
        if (detonated)
        {
            return;
        }
        
        anim.Play("Activated");
        attackCollider.enabled = true;
        gravityCollider.enabled = true;
        
        attackBox.enabled = true;
        gravityEffector.enabled = true;
        moveVector = Vector2.zero;

        lightStreakEmitter.enableEmission = true;
        lightDebrisEmitter.enableEmission = true;
        
        // flyStopwatchID is the projectile's own flight timer; at detonation it is refreshed with
        // vortexDuration.
        ChaosStopwatch.Refresh(flyStopwatchID, vortexDuration);

        audioSource = SoundManager.PlayAudioWithDistance("GravityVortex", transform.position, null, 24f, -1f, 1f);
        detonated = true;
    }

    public override void Update()
    {
        base.Update();
        
        //keep audio playing, if its from the vortex
        if (detonated && audioSource != null && !audioSource.isPlaying)
        {
            // Replaying whenever it stops makes the sound repeat for as long as the object lives;
            // a null source is skipped.
            audioSource.Play();
        }
    }
}
