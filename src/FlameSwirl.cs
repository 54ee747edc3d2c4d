using UnityEngine;

/// <summary>
/// Whirl of flame that rides on followTrans and hits swirlCount times, one hit every swirlTime
/// seconds, then burns out. Without a followTrans it stays where it is. An empowered swirl ends in
/// a burst of flame.
/// </summary>
public class FlameSwirl : MonoBehaviour
{
	private static GameObject prefab;
	public static GameObject Prefab
	{
		get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/PlayerSkills/FlameSwirl.prefab")); }
	}

	[HideInInspector]
	public Attack attack;
	[HideInInspector]
	public Transform followTrans;
	[HideInInspector]
	public bool isEmpowered;
	[HideInInspector]
	public int swirlCount = 1;
	[HideInInspector]
	public float swirlTime = 0.3f;

	public float destroyDelay = 0.5f;

	private Animator anim;
	private Collider2D attackCollider;
	private int swirlStopwatchID = -1;
	private bool ended;

	private void Awake()
	{
		anim = GetComponent<Animator>();
		attack = GetComponentInChildren<Attack>();
		attackCollider = attack.GetComponent<Collider2D>();
		attackCollider.enabled = false;
	}

	private void Start()
	{
		swirlStopwatchID = ChaosStopwatch.Begin(0, true, swirlTime, swirlCount);
		SoundManager.PlayAudioWithDistance("FireArcStart", transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
	}

	private void FixedUpdate()
	{
		if (ended)
		{
			return;
		}
		switch (ChaosStopwatch.CheckInterval(swirlStopwatchID))
		{
			case StopwatchState.Running:
				attackCollider.enabled = false;
				break;
			case StopwatchState.Ready:
				// Each swirl is one hit.
				attackCollider.enabled = true;
				if (anim != null)
				{
					anim.Play("Swirl", -1, 0f);
				}
				break;
			case StopwatchState.Done:
				EndFlameSwirl();
				break;
		}
	}

	private void LateUpdate()
	{
		if (!ended && followTrans != null)
		{
			transform.position = followTrans.position;
		}
	}

	public void EndFlameSwirl()
	{
		if (ended)
		{
			return;
		}
		ended = true;
		followTrans = null;
		ChaosStopwatch.Stop(swirlStopwatchID);
		attackCollider.enabled = false;

		if (isEmpowered)
		{
			FlameBurst.CreateBurst(transform.position, attack.atkInfo);
		}
		PoolManager.GetPoolItem<ParticleEffect>("SmokeEmitter").Emit(4, transform.position + Vector3.up, SmokeEmitter.SmokeSmallOverride);
		Destroy(gameObject, destroyDelay);
	}
}
