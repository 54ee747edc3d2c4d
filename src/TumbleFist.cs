/*
 * A short multi-hit wind attack. Start begins the hit stopwatch and a wind ball effect that
 * follows the object. FixedUpdate opens the collider only on Ready ticks, with a sound and
 * occasional dust. Done closes everything, plays burst effects and destroys the object after half
 * a second. StopAttack stops the stopwatch from outside.
 */
using UnityEngine;

public class TumbleFist : MonoBehaviour {
	#region Properties
	private static GameObject prefab = null;
	public static GameObject Prefab {
		get {
			return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/TumbleFist.prefab"));
		}
	}
	#endregion

	[HideInInspector] public Light light;
	[HideInInspector] public Attack attack;
	[HideInInspector] public bool attackCompleted;

	private Collider2D attackCollider;
	private ParticleEffect windBallEffect;
	private Vector2 currentPosition;

	[HideInInspector] public int hitCount = 5;
	[HideInInspector] public float hitInterval = 0.1f;

	/// <summary>
	/// Stays -1 until Start begins the stopwatch.
	/// </summary>
	private int hitStopwatchID = -1;

	private void Awake() {
		this.light = this.transform.Find("Light").GetComponent<Light>();
		this.attack = this.transform.Find("AttackBox").GetComponent<Attack>();
		this.attackCollider = this.attack.GetComponent<Collider2D>();
	}

	private void Start() {
		// No start delay, then one interval every hitInterval with hitCount - 1 as the count.
		this.hitStopwatchID = ChaosStopwatch.Begin(0f, true, this.hitInterval, this.hitCount - 1);
		this.attackCompleted = false;

		this.windBallEffect = PoolManager.GetPoolItem<ParticleEffect>("WindBallEffect");
		this.windBallEffect.Emit(3, this.transform.position);
		this.windBallEffect.Play(60f, this.transform.position, followTransform: this.transform);
	}

	private void FixedUpdate() {
		if (this.attackCompleted) {
			return;
		}

		// Captured on each step so the effects spawn where the fist is now.
		this.currentPosition = (Vector2)this.transform.position;

		switch (ChaosStopwatch.CheckInterval(this.hitStopwatchID)) {
			case StopwatchState.Running:
				this.attackCollider.enabled = false;
				break;
			case StopwatchState.Ready:
				this.attackCollider.enabled = true;
				SoundManager.PlayAudio("WindCircle");

				// Dust appears only when the remaining interval count is a multiple of 4, such as
				// 8 or 4.
				if (ChaosStopwatch.GetRemainingIntervals(this.hitStopwatchID) % 4 == 0) {
					PoolManager.GetPoolItem<DustEmitter>().EmitCircle(20, 0.25f, emitPosition: this.currentPosition + runOffsetVector);
				}
				break;
			case StopwatchState.Done:
				this.attackCompleted = true;
				this.attackCollider.enabled = false;
				this.light.enabled = false;

				CameraController.ShakeCamera(0.25f);
				if (this.windBallEffect != null) {
					this.windBallEffect.Stop();
				}
				PoolManager.GetPoolItem<ParticleEffect>("WindBurstEffect").Emit(5, this.currentPosition);
				// Two twirls mirrored at +33 and -33 degrees.
				PoolManager.GetPoolItem<ParticleEffect>("WindTwirlEffect").Emit(1, this.currentPosition, localEulerAngles: new Vector3(0f, 0f, 33f));
				PoolManager.GetPoolItem<ParticleEffect>("WindTwirlEffect").Emit(1, this.currentPosition, localEulerAngles: new Vector3(0f, 0f, -33f));

				// The final burst has 80 dust particles, four times the 20 per tick, with the same
				// offset below the centre.
				PoolManager.GetPoolItem<DustEmitter>().EmitCircle(80, 0.25f, emitPosition: this.currentPosition + runOffsetVector);

				Destroy(this.gameObject, 0.5f);
				break;
		}
	}

	public void StopAttack() {
		ChaosStopwatch.Stop(this.hitStopwatchID);
	}

	/// <summary>
	/// Shared by all instances. It places dust 0.5 units below the position.
	/// </summary>
	private static Vector2 runOffsetVector = new Vector2(0f, -0.5f);
}
