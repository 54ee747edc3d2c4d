/*
 * A summoned boulder with its own health circles parentTrans and bashes anything its attack box
 * touches. Start puts it on an orbit and registers it in GameController.allies. FixedUpdate
 * advances the orbit, slows it late in its life, and points both the knockback and the sprite
 * along the orbit direction. Update ends the shield through Reset when the orbit timer expires or
 * health reaches zero. Reset starts EndShield only once, guarded by destroyQueued, which waits
 * destroyDelay and then destroys the object. OnDisable then removes it from the allies list and
 * from the owning player's summons list.
 */
using System.Collections;
using UnityEngine;

public class BoulderShield : MonoBehaviour {
	//Generic variables
	private static GameObject prefab;

	public static GameObject Prefab => prefab ??= ChaosBundle.Get("Assets/Prefabs/Projectiles/BoulderShield.prefab");

	[HideInInspector] public Sprite calcSprite;
	[HideInInspector] public Vector3 hitVector;

	//Animator variables
	public Animator anim;

	//Health variables
	public Health health;

	//Sprite variables
	public SpriteRenderer spriteRenderer;
	public int curSpriteIndex;
	/// <summary>
	/// Index from 0 to 6 computed from the direction; compared with curSpriteIndex so the sprite is
	/// only reassigned when it changes.
	/// </summary>
	protected int calcSpriteIndex;

	public Sprite[] spriteVars;

	//Movement variables
	[HideInInspector] public Movement movement;

	//Attack variables
	[HideInInspector] public Attack attack;

	private Vector2 knockbackVector;
	[HideInInspector] public Collider2D hurtBoxCollider;
	private ChaosQuickStopwatch bashStopwatch = new ChaosQuickStopwatch(0.5f);

	//Entity variables
	public Entity parentEntity;
	public Transform parentTrans;

	//Float variables
	public float maxOrbitTime = 10f;
	public float initOrbitSpeed = 4f;
	private float minOrbitSpeed;
	private float orbitSpeedLerpValue;

	public float destroyDelay = 0.5f;

	//Bool variables
	public bool disableOrbit;
	[HideInInspector] public NegateProjectiles negateProjectiles;

	//Sprite sorter
	[HideInInspector] public SortSpriteLayer spriteSorter;

	//Int variables
	private int orbitStopwatchID;
	[HideInInspector] public float spawnAngle;

	private int audioStopwatchID;
	public bool audioPlayed;

	/// <summary>
	/// Set by Reset; it stops Update, stops any BashAnim loop, and makes further Reset calls do
	/// nothing.
	/// </summary>
	public bool destroyQueued;

	public bool playFXOnDestroy = true;

	private float initOrbitRadius;
	private float extOrbitRadius;

	private void Awake() {
		anim = GetComponent<Animator>();
		health = GetComponent<Health>();
		movement = GetComponent<Movement>();
		// These child lookups require objects named BoulderSprite, AttackBox, NegateProjectiles
		// and AllyHurtBox under the prefab root.
		spriteRenderer = transform.Find("BoulderSprite").GetComponent<SpriteRenderer>();
		attack = transform.Find("AttackBox").GetComponent<Attack>();
		negateProjectiles = transform.Find("NegateProjectiles").GetComponent<NegateProjectiles>();
		hurtBoxCollider = transform.Find("AllyHurtBox").GetComponent<Collider2D>();
		spriteSorter = spriteRenderer.GetComponent<SortSpriteLayer>();
	}

	private void Start() {
		anim.speed = Random.Range(0.9f, 1.1f);
		attack.attackCollisionEventHandlers += OnAttack;
		// The dust sound plays once, at a random moment within the first 80% of maxOrbitTime.
		audioStopwatchID = ChaosStopwatch.Begin(Random.Range(0f, maxOrbitTime * 0.8f));
		if(!disableOrbit) {
			orbitStopwatchID = ChaosStopwatch.Begin(maxOrbitTime);
			// The spawn angle, in radians, gives the starting point on the orbit.
			movement.InitOrbitAngle(new Vector2(Mathf.Cos(spawnAngle), Mathf.Sin(-spawnAngle)), true);
			movement.orbit = true;
			movement.orbitSpeed = initOrbitSpeed;
			initOrbitRadius = movement.orbitRadius;
			// The radius is pushed out by 0.5 units during a bash and eased back afterwards.
			extOrbitRadius = initOrbitRadius + 0.5f;
		}
		GameController.allies.Add(gameObject);
	}

	private void Update() {
		if(destroyQueued) {
			return;
		}
		// With disableOrbit set, no orbit timer is started, so only health can end the shield
		// here.
		if((!disableOrbit && ChaosStopwatch.Check(orbitStopwatchID)) || health.CurrentHealthValue <= 0f) {
			Reset();
			return;
		}
		if(!audioPlayed && ChaosStopwatch.Check(audioStopwatchID)) {
			audioPlayed = true;
            SoundManager.PlayAudioWithDistance("EarthDust", transform.position, maxDistFromListener: 24f, overridePitch: SoundManager.StandardPitchRange);
            PoolManager.GetPoolItem<RockDebrisEmitter>().Emit(5, transform.position);
		}
	}

	private void FixedUpdate() {
		if(parentTrans != null && !disableOrbit) {
			orbitSpeedLerpValue = ChaosStopwatch.GetTimePercentage(orbitStopwatchID);
			//Slow shield down over time
			if(orbitSpeedLerpValue > 0.8f) {
				movement.orbitSpeed = Mathf.Lerp(initOrbitSpeed, minOrbitSpeed, orbitSpeedLerpValue);
			}
			movement.OrbitTarget(parentTrans.position, false);
			knockbackVector = movement.orbitVector;
			attack.knockbackOverwriteVector = knockbackVector;
			UpdateShieldSprite(knockbackVector);
		}
	}

	public void UpdateShieldSprite(Vector2 givenVector, bool autoFlipX = true, bool forcePositiveX = false, bool useLargeSprite = false) {
		if(forcePositiveX && givenVector.x < 0f) {
			givenVector = new Vector2(givenVector.x * -1f, givenVector.y);
		}
		// The angle from straight up maps to an index: a direction straight down (180°) gives (195
		// - 180) × 0.033 = 0.49, so 0; sideways (90°) gives 3.47, so 3; straight up (0°) gives
		// 6.4, clamped to 6.
		calcSpriteIndex = Mathf.Clamp((int)((195f - Vector2.Angle(Vector2.up, givenVector)) * 0.033f), 0, 6);
		if(curSpriteIndex == calcSpriteIndex && !useLargeSprite) {
			return;
		}
		curSpriteIndex = calcSpriteIndex;
		if(useLargeSprite) {
			if(autoFlipX && givenVector.x < 0f && curSpriteIndex != 0 && curSpriteIndex != 6) {
				spriteRenderer.transform.localScale = new Vector3(
					-1f,
					spriteRenderer.transform.localScale.y,
					spriteRenderer.transform.localScale.z
				);
			}
			UpdateShieldSpriteLarge();
		}
		else {
			if(autoFlipX && givenVector.x < 0f && curSpriteIndex != 0 && curSpriteIndex != 6) {
				// Leftward directions other than straight up or down use the mirrored sprites 7 to
				// 11; for example, index 3 becomes 9.
				curSpriteIndex = 12 - curSpriteIndex;
			}
			spriteRenderer.sprite = spriteVars[curSpriteIndex];
			curSpriteIndex = curSpriteIndex;
		}
	}

	public void UpdateShieldSpriteLarge() {
		// Large sprites sit at indices 12 to 16 and cover pairs of small indices.
		if(curSpriteIndex == 0) {
			spriteRenderer.sprite = spriteVars[12];
		}
		else if(curSpriteIndex == 1 || curSpriteIndex == 2) {
			spriteRenderer.sprite = spriteVars[13];
		}
		else if(curSpriteIndex == 3) {
			spriteRenderer.sprite = spriteVars[14];
		}
		else if(curSpriteIndex == 4 || curSpriteIndex == 5) {
			spriteRenderer.sprite = spriteVars[15];
		}
		else if(curSpriteIndex == 6) {
			spriteRenderer.sprite = spriteVars[16];
		}
	}

	private void OnAttack(Collider2D col) {
		StartCoroutine(health.FlashRed());
		StartCoroutine(BashAnim());
	}

	public void Reset() {
		if(destroyQueued) {
			return;
		}
		destroyQueued = true;
		StartCoroutine(EndShield());
	}

	private void OnDisable() {
		if(parentEntity is Player) {
			(parentEntity as Player).playerSummonsList.Remove(gameObject);
		}
		GameController.allies.Remove(gameObject);
	}

    private IEnumerator BashAnim() {
        movement.orbitRadius = extOrbitRadius;
        bashStopwatch.IsRunning = true;
        // The radius eases back from extOrbitRadius to initOrbitRadius over bashStopwatch's 0.5 s,
        // and the loop stops early if the shield is ending.
        while(!destroyQueued && bashStopwatch.IsRunning) {
            movement.orbitRadius = Mathf.Lerp(extOrbitRadius, initOrbitRadius, bashStopwatch.TimePercentage);
            yield return null;
        }
        movement.orbitRadius = initOrbitRadius;
    }

    private IEnumerator EndShield() {
        attack.attackCollisionEventHandlers -= OnAttack;
        // The handler is removed and the orbit stopped first, so the shield neither bashes nor
        // moves while it waits to be destroyed.
        movement.orbit = false;
        if(destroyDelay > 0f) {
            yield return new WaitForSeconds(destroyDelay);
        }
        if(playFXOnDestroy) {
            SoundManager.PlayAudioWithDistance("EarthPebble", transform.position, maxDistFromListener: 24f);
            PoolManager.GetPoolItem<RockDebrisEmitter>().Emit(2, transform.position);
            PoolManager.GetPoolItem<RockDebrisEmitter>().Emit(1, transform.position, RockDebrisEmitter.SmallCircleSlowExplosionOverride);
        }
        if(gameObject != null) {
            Destroy(gameObject);
        }
    }
}
