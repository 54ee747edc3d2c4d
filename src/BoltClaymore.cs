/*
 * Fires a ball of lightning whose strike radius grows while it flies and which detonates on its
 * first non-Destructible hit or when its flight ends. FixedUpdate grows both the circle sprite and
 * atkRadius with expandStopwatch. Detonate runs only once: it freezes the ball and starts the
 * Detonation coroutine. That coroutine sizes the collider to the current atkRadius, turns it on
 * for 0.1 s, draws a 12-segment lightning ring and, when triggered, adds a second strike and a
 * stronger burst. ResetProjectile first detonates and only performs the base reset once detonated
 * is true, which happens when the coroutine calls it again.
 */
using System.Collections;
using UnityEngine;

public class BoltClaymore : Projectile {
	//Generic variables
	private static GameObject prefab;

	public static GameObject Prefab => prefab ??= ChaosBundle.Get("Assets/Prefabs/Projectiles/BoltClaymore.prefab");

	private CircleCollider2D atkCollider;
	private Light strikeLight;
	/// <summary>
	/// Holds the most recently spawned strike, which the random horizontal flip is applied to.
	/// </summary>
	private LightningStrike lightningStrike;

	//Vector2 variables
	private Vector2 strikePosition;
	private Vector2 lastPosition;
	private Vector2 nextPosition;

	//Bool variables
	public bool detonated;
	/// <summary>
	/// Stays true until the expansion reaches 100%, after which the radius and scale are frozen.
	/// </summary>
	private bool isExpanding = true;

	public bool isEmpowered;

	//Float variables
	private float atkRadius;
	private float lerpValue;

	//Quick stopwatch variables
	private ChaosQuickStopwatch expandStopwatch = new ChaosQuickStopwatch(0.5f);

	//Vector3 variables
	private Vector3 startScale = new Vector3(0.25f, 0.25f, 1f);
	private Vector3 endScale = new Vector3(0.75f, 0.75f, 1f);

	private float maxRadius = 4f;

	//Sprite variables
	public SpriteRenderer circleSprite;

	//Int variables
	private int idleAudioStopwatchID = -1;

	//Effect variables
	protected ParticleEffect lightningAuraEffect;

	//Wait for seconds variables
	private WaitForSeconds waitForStrikeDelay = new WaitForSeconds(0.1f);

	//Color32 variables
	private static Color32 circleEffectColor = new Color32(255, 255, 255, 80);

	public override void Start() {
		// The empowered values are set before base.Start: the radius reaches 4.5 instead of 4, the
		// sprite ends at 1.125 scale, and expansion takes 0.75 s instead of 0.5 s.
		if(isEmpowered) {
			maxRadius = 4.5f;
			endScale = Vector3.one * maxRadius * 0.25f;
			expandStopwatch.SetDelay(0.75f, false, false);
		}
		base.Start();
		attackBox.attackCollisionEventHandlers += OnTargetHit;
		attackBox.entityCollisionEventHandlers += OnInitialImpact;
		atkCollider = attackBox.GetComponent<CircleCollider2D>();
		if(projectileLight != null) {
			strikeLight = projectileLight.GetComponent<Light>();
		}
		expandStopwatch.IsRunning = true;
		lightningAuraEffect = PoolManager.GetPoolItem<ParticleEffect>("LightningAuraEffect");
		lightningAuraEffect.reqFollowTrans = true;
		lightningAuraEffect.Play(8f, projectileSprite.transform.position, LightningAuraEffect.SmallAuraOverride, followTransform: projectileSprite.transform, loop: true);
	}

	public override void Update() {
		// Once detonated, the base update is skipped as well, so the ball stops moving while the
		// coroutine plays out.
		if(detonated) {
			return;
		}
		base.Update();
		// The looping crackle is replayed at a random interval of 0.25 to 0.5 s.
		if(ChaosStopwatch.Check(idleAudioStopwatchID)) {
			idleAudioStopwatchID = ChaosStopwatch.Begin(Random.Range(0.25f, 0.5f));
			SoundManager.PlayAudioWithDistance("BallLightningLoop", transform.position, maxDistFromListener: 24f, overridePitch: SoundManager.StandardPitchRange);
		}
	}

	public override void FixedUpdate() {
		base.FixedUpdate();
		if(detonated) {
			return;
		}
		if(isExpanding) {
			lerpValue = expandStopwatch.TimePercentage;
			circleSprite.transform.localScale = Vector3.Lerp(startScale, endScale, lerpValue);
			// The radius goes from 1 to maxRadius; for example, halfway through a non-empowered
			// expansion it is 1 + 0.5 × 3 = 2.5.
			atkRadius = Mathf.Lerp(1f, maxRadius, lerpValue);
			isExpanding = lerpValue < 1f;
		}
	}

	public override void ResetProjectile() {
		// The first reset detonates instead of resetting; Detonation calls ResetProjectile again
		// at its end, and that second call reaches the base reset.
		if(!detonated) {
			Detonate();
			return;
		}
		base.ResetProjectile();
	}

	public void OnInitialImpact(Entity givenEntity) {
		if(givenEntity == null || (givenEntity is Destructible)) {
			return;
		}
		Detonate();
	}

	public void OnTargetHit(Collider2D col) {
		if(col == null) {
			return;
		}
		// Two lightning lines are drawn to each struck collider, the second delayed by 0.1 s, to
		// give a flicker.
		PoolManager.GetPoolItem<SectionedTrailEmitter>("LightningLine").Emit(transform.position, col.transform.position, -1, false, -1f, true);
		PoolManager.GetPoolItem<SectionedTrailEmitter>("LightningLine").Emit(transform.position, col.transform.position, -1, false, -1f, true, delayTime: 0.1f);
	}

	public void Detonate(bool triggered = false) {
		if(!detonated) {
			detonated = true;
			StartCoroutine(Detonation(triggered));
			PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(5, projectileSprite.transform.position);
			lightningAuraEffect.Stop();
		}
	}

	private IEnumerator Detonation(bool triggered) {
		// The collider takes the radius reached so far, so an early detonation strikes a smaller
		// area.
		atkCollider.radius = atkRadius;
		RefreshFlightTime(false);
		moveVector = Vector2.zero;
		strikePosition = transform.position;
		SpawnLightningStrike(strikePosition);
		LightningBurst.CreateBurst(transform.position, string.Empty, string.Empty, 1, atkRadius);
		circleSprite.gameObject.SetActive(false);
        int circleSpriteCt = 12;
        // The ring is drawn as 12 chords of radius atkRadius around the strike point, each drawn
        // twice with a 0.1 s offset.
        lastPosition = strikePosition + (Globals.GetCirclePositionVector(circleSpriteCt) * atkRadius);
		for(int i = 0; i < circleSpriteCt; i++) {
			nextPosition = strikePosition + (Globals.GetCirclePositionVector(circleSpriteCt, i) * atkRadius);
			PoolManager.GetPoolItem<SectionedTrailEmitter>("LightningLine").Emit(lastPosition, nextPosition, -1, false, -1f, true, startColor: circleEffectColor);
			PoolManager.GetPoolItem<SectionedTrailEmitter>("LightningLine").Emit(lastPosition, nextPosition, -1, false, -1f, true, delayTime: 0.1f, startColor: circleEffectColor);
			lastPosition = nextPosition;
		}
		SoundManager.PlayAudioWithDistance("ThunderClap", transform.position, maxDistFromListener: 24f);
		SoundManager.PlayAudioWithDistance("BoltClaymore", transform.position, maxDistFromListener: 24f);
		if(Random.value < 0.5f) {
			lightningStrike.transform.localScale = new Vector3(-1f, 1f, 1f);
		}
		if(strikeLight != null) {
			strikeLight.intensity = 8f;
		}
		CameraController.ShakeCamera(0.25f);
		// The damage collider is active only for the 0.1 s between the two waits.
		atkCollider.enabled = true;
		yield return waitForStrikeDelay;
		atkCollider.enabled = false;
		if(triggered) {
			//Spawn another strike
			SpawnLightningStrike(strikePosition);
			SoundManager.PlayAudioWithDistance("ThunderClap", transform.position, maxDistFromListener: 24f);
			if(Random.value < 0.5f) {
				lightningStrike.transform.localScale = new Vector3(-1f, 1f, 1f);
			}
			CameraController.ShakeCamera(0.25f);
			LightningBurst lb = LightningBurst.CreateBurst(transform.position, attackBox.atkInfo.skillCategory, attackBox.atkInfo.skillID, 2, atkRadius);
			// The shock level scales with the expansion reached: floor(lerp(1, 5, 0.6)) = 3 when
			// empowered at 60%, and floor(lerp(1, 3, 1)) = 3 for a fully expanded normal ball.
			lb.attack.atkInfo.shockLevel = Mathf.FloorToInt(Mathf.Lerp(1, isEmpowered ? 5 : 3, lerpValue));
		}
		yield return waitForStrikeDelay;
		if(strikeLight != null) {
			strikeLight.intensity = 0f;
		}
		PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(25, projectileSprite.transform.position);
		projectileSpriteRenderer.enabled = false;
		ResetProjectile();
		yield break;
	}

	private void SpawnLightningStrike(Vector2 givenPosition) {
		lightningStrike = Globals.ChaosInst<LightningStrike>(LightningStrike.Prefab, position: givenPosition);
		lightningStrike.playAudio = false;
		lightningStrike.spawnBurnMark = false;
	}
}
