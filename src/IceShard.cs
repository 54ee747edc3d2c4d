/*
 * Ice shard projectile that forms and is held in place until ReleaseIceShard launches it. Until
 * then Update keeps refreshing the flight timer and skips the base update. PointIceShard runs a
 * coroutine that plays an optional flash, then fixes the shard's facing and can arm its attack
 * box. DestroyIceShard plays the break animation and makes a pending flash coroutine end early.
 * Sounds are suppressed while LoadingScreen.loading is set.
 */
using UnityEngine;
using Chaos.AnimatorExtensions;
using System.Collections;

public class IceShard : Projectile
{
	private static GameObject prefab;
	[HideInInspector] public bool playFormSound = true;
	[HideInInspector] public bool forming = true;
	[HideInInspector] public bool playFormEffect = true;
	private bool released;
	[HideInInspector] public bool attackWhileSpinning;
	[HideInInspector] public bool releaseWhileSpinning;
	[HideInInspector] public bool flashDone;
	[HideInInspector] public float flashDuration = 0.2f;
	[HideInInspector] private IcicleFormEffect icicleFormEffect;
	private bool destroyCalled;

	new public static GameObject Prefab {
		get {
			return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/IceShard.prefab"));
		}
	}
	public override void Awake()
	{
		base.Awake();
		// Kept true until release and cleared in ReleaseIceShard.
		ignoreNegate = true;
		flashDone = false;
		destroyCalled = false;
	}
	public override void Start()
	{
		base.Start();
		// Before release the attack box is live only when attackWhileSpinning is set.
		if (!released)
			attackBox.gameObject.SetActive(attackWhileSpinning);
		if (playFormSound && !LoadingScreen.loading) {
			SoundManager.PlayAudioWithDistance("IceFormQuick", transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
		}
		if (playFormEffect) {
			icicleFormEffect = PoolManager.GetPoolItem<IcicleFormEffect>();
			icicleFormEffect.FollowTransform(transform);
			icicleFormEffect.Play(10, -12f, -1f, 3f, 0.3f);
		}
		forming = true;
	}

	public override void Update()
	{
		// The form effect is stopped once the forming animation is 75 percent played.
		if (playFormEffect && forming && anim.AnimPlayed(0.75f) && icicleFormEffect.playing)
			icicleFormEffect.Stop();
		if (!released && !flagForReset && !forcedReturn) {
			RefreshFlightTime();
			return;
		}
		base.Update();
	}

	public void PointIceShard(Vector3 rotationVector, bool playAnim = true)
	{
		StartCoroutine(FlashIceShard(rotationVector, playAnim));
	}
	public IEnumerator FlashIceShard(Vector3 rotationVector, bool playAnim)
	{
		// The flash plays at most once per shard and is skipped when flashDuration is zero or
		// less.
		if (!flashDone && flashDuration > 0) {
			anim.Play("Flash");
			yield return new WaitForSeconds(flashDuration);
		}
		// Checked after the wait so a shard broken during its flash is not re-armed or re-pointed.
		if (destroyCalled) {
			yield break;
		}
		flashDone = true;
		forming = false;
		// Spinning stops here unless releaseWhileSpinning keeps it on, and the sprite's local tilt
		// is cleared so the shard faces exactly along rotationVector.
		if (!releaseWhileSpinning)
			rotation = false;
		projectileSprite.transform.localEulerAngles = Vector3.zero;
		if (playAnim) {
			anim.Play("Idle");
			attackBox.gameObject.SetActive(true);
		}
		transform.localEulerAngles = Globals.GetRotationVector(rotationVector);
	}

	public void ReleaseIceShard(Vector2 moveVec)
	{
		anim.Play("Idle");
		released = true;
		attackBox.gameObject.SetActive(true);
		// The wall collider is enabled here, on release.
		wallCollider.gameObject.SetActive(true);
		moveVector = moveVec;
		ignoreNegate = false;
		if (!LoadingScreen.loading) {
			SoundManager.PlayAudioWithDistance("IceDaggerBasic", transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
		}
	}

	public void DestroyIceShard()
	{
		destroyCalled = true;
		rotation = true;
		anim.Play("Break");
	}

	public void OnDestroy()
	{
		if (icicleFormEffect != null)
			icicleFormEffect.Stop();
	}

	public override void ResetProjectile()
	{
		if (!LoadingScreen.loading) {
			SoundManager.PlayAudioWithDistance("IceExplode", transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
		}
		PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(10, transform.position, null, null, 0, null, null);
		base.ResetProjectile();
	}
}
