/*
 * Drives a fire blast through its animator. Blast and CircleBlast restart their clips from the
 * beginning and play a sound, while the attack trigger is set to attackInProgress on every physics
 * step. EndAllAttacks clears that flag, so Update falls back to the idle clip. It also schedules
 * destruction after 1.45 s and emits three smoke puffs.
 */
using UnityEngine;

public class FireBlast : MonoBehaviour
{
    #region Static Properties
    private static GameObject prefab;
    #endregion

    #region Static Properties
    public static GameObject Prefab
    {
        get { return prefab == null ? prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/FireBlast.prefab") : prefab; }
    }
    #endregion

    [HideInInspector]
    public Animator anim;
    [HideInInspector]
    public Attack attack;
    private BoxCollider2D attackTrigger;
    private bool attackInProgress = false;

    void Awake()
    {
        anim = GetComponent<Animator>();

        attack = transform.Find("FireBlastAttack").GetComponent<Attack>();
        attackTrigger = attack.gameObject.GetComponent<BoxCollider2D>();

        attackInProgress = true;
    }

    public void Blast()
    {
		// Layer -1 with normalized time 0 restarts the clip even if it is already playing.
		anim.Play("Blast", -1, 0f);
        SoundManager.PlayAudioWithDistance("FireBlast", overridePitch: SoundManager.StandardPitchRange, soundOrigin: transform.position, maxDistFromListener: 24);
    }

    public void CircleBlast()
    {
		// CircleBlast sets disableKnockbackOverwrite, and Breath clears it again.
		attack.disableKnockbackOverwrite = true;
        anim.Play("CircleBlast", -1, 0f);
        SoundManager.PlayAudioWithDistance("FireBlastODStart", soundOrigin: transform.position, maxDistFromListener: 24);
    }

	public void Breath(){
		attack.disableKnockbackOverwrite = false;
	}

    void Update()
    {
        if (!attackInProgress)
        {
            anim.Play("Idle");
        }
    }

    void FixedUpdate()
    {
        // This overwrites the trigger every step, so while an attack is in progress,
        // ToggleAttack's disable lasts only until the next FixedUpdate.
        attackTrigger.enabled = attackInProgress;
    }

    public void ToggleAttack()
    {
        attackTrigger.enabled = false;
    }

    public void EndAllAttacks()
    {
        attackInProgress = false;

        Destroy(gameObject, 1.45f);

        // Offsets go through TransformPoint, so the puffs at local (0,3), (1,5) and (-1,5) follow
        // the blast's rotation and scale.
        PoolManager.GetPoolItem<ParticleEffect>("SmokeEmitter").Emit(particleCount: 10, position: transform.TransformPoint(Vector3.up * 3), overrides: SmokeEmitter.SmokeMedOverride);
        PoolManager.GetPoolItem<ParticleEffect>("SmokeEmitter").Emit(particleCount: 7, position: transform.TransformPoint((Vector3.up * 5) + Vector3.right), overrides: SmokeEmitter.SmokeMedOverride);
        PoolManager.GetPoolItem<ParticleEffect>("SmokeEmitter").Emit(particleCount: 7, position: transform.TransformPoint((Vector3.up * 5) + Vector3.left), overrides: SmokeEmitter.SmokeMedOverride);
    }
}
