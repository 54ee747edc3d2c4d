using UnityEngine;
using Chaos;

/// <summary>
/// A ring of frost that bursts out from a point and hits everything inside its radius once. A free
/// nova destroys itself after the burst; one parented to something (FrostNovaWithOverdrive keeps
/// one on the player) stays for the next Activate.
/// </summary>
public class FrostNova : MonoBehaviour
{
	private static GameObject prefab;
	public static GameObject Prefab
	{
		get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/FrostNova.prefab")); }
	}

	[HideInInspector]
	public Attack attack;
	private Collider2D attackCollider;

	/// <summary>
	/// A nova with its attack disabled is only the visual; something else deals the damage.
	/// </summary>
	[HideInInspector]
	public bool disableAttack;
	public float defaultRadius = 3f;
	public float attackTime = 0.125f;
	public float destroyDelay = 1f;

	private ChaosQuickStopwatch attackStopwatch;
	private bool attackActive;

	private void Awake()
	{
		attack = GetComponentInChildren<Attack>(true);
		attackCollider = attack.GetComponent<Collider2D>();
		attackStopwatch = new ChaosQuickStopwatch(attackTime);
		SetAttackCollider(false);
	}

	private void FixedUpdate()
	{
		if (attackActive && !attackStopwatch.IsRunning)
		{
			EndBurst();
		}
	}

	public void SetAttackInfo(string skillCategory, string skillID, int skillLevel)
	{
		attack.SetAttackInfo(skillCategory, skillID, skillLevel);
	}

	public void Activate(Vector3 position)
	{
		Activate(position, defaultRadius);
	}

	public void Activate(Vector3 position, float radius)
	{
		gameObject.SetActive(true);
		transform.position = position;
		transform.localScale = new Vector3(radius / defaultRadius, radius / defaultRadius, 1f);

		// The collider keeps its prefab radius (defaultRadius), so the scale sets the reach. It is
		// switched off first so targets already inside are hit again by a new burst.
		SetAttackCollider(false);
		SetAttackCollider(!disableAttack);
		attackActive = true;
		attackStopwatch.IsRunning = true;

		PoolManager.GetPoolItem<ParticleEffect>("IcicleFloorBreakEffect").Emit(Mathf.CeilToInt(radius * 10f), position);
		SoundManager.PlayAudioWithDistance("IceSolidify", position, null, 24f, -1f, SoundManager.StandardPitchRange, false);
	}

	private void EndBurst()
	{
		attackActive = false;
		SetAttackCollider(false);
		if (transform.parent == null)
		{
			Destroy(gameObject, destroyDelay);
		}
	}

	/// <summary>
	/// Stops any burst and hides the nova; a later Activate shows it again.
	/// </summary>
	public void Disable()
	{
		attackActive = false;
		attackStopwatch.IsRunning = false;
		SetAttackCollider(false);
		gameObject.SetActive(false);
	}

	private void SetAttackCollider(bool status)
	{
		if (attackCollider != null)
		{
			attackCollider.enabled = status;
		}
	}

	public static FrostNova CreateFrostNova(Vector3 position, float radius, string skillCategory, string skillID, int skillLevel)
	{
		FrostNova nova = Globals.ChaosInst<FrostNova>(Prefab, null, position);
		nova.SetAttackInfo(skillCategory, skillID, skillLevel);
		nova.Activate(position, radius);
		return nova;
	}
}
