/*
 * Fire orb projectile that can ramp its speed up from zero and keeps a looping burn sound alive
 * while it exists. On reset its fire particles are detached so they linger before being destroyed.
 */
using UnityEngine;

public class IgnitionOrb : Projectile
{
	private static GameObject prefab;
	[HideInInspector] public bool lerpMoveSpeed;
	[HideInInspector] public float lerpTime = 2f;
	private int lerpStopwatchID;
	private float baseMoveSpeed;
	private float lerpValue;
	private ParticleSystem firePartSys;
	/// <summary>
	/// Static, so all orbs share one loop; a new one starts only when none is playing, and any
	/// orb's reset stops it.
	/// </summary>
	private static AudioSource burnAudio;

	new public static GameObject Prefab
	{
		get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/IgnitionOrb.prefab")); }
	}
	public override void Awake()
	{
		base.Awake();
		firePartSys = transform.Find("FireEmitter").GetComponent<ParticleSystem>();
	}
	public override void Start()
	{
		base.Start();
		// The ramp stores the configured speed and starts from 0; e.g. with lerpTime 2, halfway
		// through the stopwatch the speed is half the stored value.
		if (lerpMoveSpeed) {
			baseMoveSpeed = moveSpeed;
			moveSpeed = 0f;
			lerpStopwatchID = ChaosStopwatch.Begin(lerpTime);
		}
	}
	public override void Update()
	{
		base.Update();
		HandleAudio();
	}
	public override void FixedUpdate()
	{
		base.FixedUpdate();
		if (lerpMoveSpeed) {
			lerpValue = ChaosStopwatch.GetTimePercentage(lerpStopwatchID);
			// The ramp turns itself off once the stopwatch reaches 100 percent, and Mathf.Lerp
			// clamps that last value to the full base speed.
			lerpMoveSpeed = lerpValue < 1;
			moveSpeed = Mathf.Lerp(0f, baseMoveSpeed, lerpValue);
		}
	}
	public override void ResetProjectile()
	{
		if (firePartSys != null) {
			firePartSys.Stop();
			// Moving the emitter to the parent and destroying it after one second lets emitted
			// flames fade instead of vanishing with the orb.
			firePartSys.transform.SetParent(transform.parent);
			Destroy(firePartSys.gameObject, 1f);
		}
		base.ResetProjectile();
		HandleAudio(false);
	}
	private void HandleAudio(bool status = true)
	{
		if (status) {
			if(burnAudio == null || !burnAudio.isPlaying)
				burnAudio = SoundManager.PlayAudioWithDistance("IgnitionOrbLoop", transform.position, null, 24f, -1f, 1f);
		} else {
			if (burnAudio != null){
				burnAudio.Stop();
				burnAudio = null;
			}
		}
	}
}
