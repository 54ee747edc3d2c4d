using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Cold field around its holder (FrostAura). Every freezeDelay seconds each enemy within radius,
/// other than those in doNotTargetList, has a freezeChance of being struck by the field's frost,
/// which freezes it. The field rests while its holder is down.
/// </summary>
public class FrostField : MonoBehaviour
{
	private static GameObject prefab;
	public static GameObject Prefab
	{
		get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/FrostField.prefab")); }
	}

	[HideInInspector]
	public Player parentEntity;
	[HideInInspector]
	public Health parentHealth;
	[HideInInspector]
	public List<GameObject> doNotTargetList;
	[HideInInspector]
	public string skillCategory = string.Empty;
	[HideInInspector]
	public string skillID = string.Empty;
	[HideInInspector]
	public int skillLevel = 1;
	[HideInInspector]
	public float freezeChance = 0.2f;
	/// <summary>
	/// Seconds between freeze rolls.
	/// </summary>
	[HideInInspector]
	public float freezeDelay = 0.4f;

	public float radius = 3f;

	private Attack attack;
	private AttackInfo freezeAtkInfo;
	private int freezeStopwatchID = -1;

	private void Awake()
	{
		// The field's Attack only builds the attack info; targets are struck directly.
		attack = GetComponentInChildren<Attack>();
		Collider2D attackCollider = attack.GetComponent<Collider2D>();
		if (attackCollider != null)
		{
			attackCollider.enabled = false;
		}
	}

	private void Start()
	{
		freezeAtkInfo = attack.SetAttackInfo(skillCategory, skillID, skillLevel);
		if (freezeAtkInfo != null)
		{
			// A struck target always freezes; the chance is rolled here, per target.
			freezeAtkInfo.freezeChance = 1f;
		}
		freezeStopwatchID = ChaosStopwatch.Begin(freezeDelay);
	}

	private void Update()
	{
		if (!ChaosStopwatch.Check(freezeStopwatchID))
		{
			return;
		}
		freezeStopwatchID = ChaosStopwatch.Begin(freezeDelay);

		if (freezeAtkInfo == null || (parentHealth != null && parentHealth.CurrentHealthValue <= 0) || GameController.enemies == null)
		{
			return;
		}

		List<GameObject> targets = Entity.GetAllTargetsInRange(GameController.enemies, transform.position, radius, false, doNotTargetList);
		foreach (GameObject target in targets)
		{
			if (Random.value < freezeChance)
			{
				Freeze(target);
			}
		}
	}

	private void Freeze(GameObject target)
	{
		Health targetHealth = target.GetComponent<Health>();
		if (targetHealth == null || targetHealth.ignoreFrozenState)
		{
			return;
		}
		freezeAtkInfo.attackVec = transform.position;
		targetHealth.TakeDamage(freezeAtkInfo, parentEntity);
		PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(6, target.transform.position);
		SoundManager.PlayAudioWithDistance("IceFormQuick", target.transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
	}
}
