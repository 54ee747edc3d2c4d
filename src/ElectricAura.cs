/*
 * Runs a timed lightning aura around its object. Start begins the duration timer, spawns a first
 * lightning burst and attaches a particle effect that follows the aura. FixedUpdate pulses the
 * attack collider on a 0.5 s cycle, and Update tears everything down when the duration runs out.
 * Empowered auras add a burst and a camera shake on each cycle, while plain auras play a repeating
 * sound instead. The parent entity and duration must be set before Start, since the aura reads
 * them from then on.
 */
using UnityEngine;

public class ElectricAura : MonoBehaviour {
	#region Static Properties
	private static GameObject prefab;
	#endregion

	#region Static Properties
	public static GameObject Prefab {
		// Loads the prefab from the bundle on first access and reuses the cached reference
		// afterwards.
		get { return prefab == null ? prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/ElectricAura.prefab") : prefab; }
	}
	#endregion

	[HideInInspector]
	public Attack attack;
	private CircleCollider2D atkCollider;
    private ChaosQuickStopwatch attackStopwatch = new ChaosQuickStopwatch(0.5f);

    [HideInInspector]
    public Entity parentEntity;

    private int durationStopwatchID;
    [HideInInspector]
    public float duration = 1;
    private ParticleEffect lightningEmitter;
    private int audioStopwatchID = -1;

    private string audioID = "BallLightningLoop";

	private bool atkEnabled;
	private bool atkCompleted;

	private string skillCategory;
	private string skillID;

    public bool isEmpowered;
    private float burstScale = 2;

	void Awake () {
		attack = transform.Find("AttackBox").GetComponent<Attack>();
		atkCollider = attack.GetComponent<CircleCollider2D>();
	}

	void Start () {
        // duration is read only here, so changing it after the first frame has no effect on the
        // aura's lifetime.
        durationStopwatchID = ChaosStopwatch.Begin(duration);
        attackStopwatch.IsRunning = true;
		skillCategory = attack.atkInfo.skillCategory;
		skillID = attack.atkInfo.skillID;

        if (isEmpowered)
        {
            burstScale = 2.5f;
        }

		CreateBurst();

        lightningEmitter = PoolManager.GetPoolItem<ParticleEffect>("LightningAuraEffect");
        lightningEmitter.Play(playTime: 10f, position: transform.position, followTransform: transform);
	}
	void Update(){
		// Ends the aura once the duration stopwatch reports done, stopping the particle effect
		// before the object is destroyed.
		if((!atkCompleted || parentEntity == null) && ChaosStopwatch.Check(durationStopwatchID)){
			atkCompleted = true;
            lightningEmitter.Stop();
			Destroy(gameObject);
		}
	}

    void FixedUpdate()
    {
        if (atkCompleted)
        {
            return;
        }

        // Losing the parent shuts the collider off for good, but the object lives on until the
        // duration check in Update removes it.
        if (parentEntity == null)
        {
            atkCollider.enabled = false;
            atkCompleted = true;
            return;
        }

        if (attackStopwatch.IsRunning)
        {
            if (!atkEnabled)
            {
                atkEnabled = true;
                atkCollider.enabled = true;
            }
        }
        else
        {
            // When the 0.5 s stopwatch has stopped, it is restarted and the collider is switched
            // off for this step. The next step turns the collider back on, so it is off for one
            // physics step between cycles.
            attackStopwatch.IsRunning = true;
            atkCollider.enabled = false;
            atkEnabled = false;

            if (isEmpowered)
            {
                CreateBurst();
                CameraController.ShakeCamera(0.2f);
            }
        }

		// Plain auras replay the loop sound every 0.2 s, with a pitch between 1.1 and 1.25.
		if(!isEmpowered && ChaosStopwatch.Check(audioStopwatchID)){
			audioStopwatchID = ChaosStopwatch.Begin(0.2f);
            SoundManager.PlayAudioWithDistance(audioID, overridePitch: Random.Range(1.1f, 1.25f), soundOrigin: transform.position, maxDistFromListener: 24f);
        }
    }

    private void CreateBurst()
    {
        // Each burst uses burstScale, which is 2, or 2.5 when empowered, and gets a
        // NegateProjectiles component carrying the aura's skill category.
        LightningBurst.CreateBurst(transform.position, skillCategory, skillID, givenScale: burstScale).gameObject.AddComponent<NegateProjectiles>().skillCategory = skillCategory;
    }
}
