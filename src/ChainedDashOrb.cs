using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A node of the chained dash. Nodes stay while the chain's shared stopwatch runs; when it stops,
/// every node made with createAttack strikes the link from the previous node to itself once per
/// hit of its player's current hit count (SetHitCount), then all nodes vanish.
/// </summary>
public class ChainedDashOrb : MonoBehaviour
{
	private static GameObject prefab;
	public static GameObject Prefab
	{
		get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/PlayerSkills/ChainedDashOrb.prefab")); }
	}

	/// <summary>
	/// Hits each link of a player's chain strikes, by player ID; the latest value counts for every
	/// link of that chain.
	/// </summary>
	private static Dictionary<int, int> hitCounts = new Dictionary<int, int>();
	private const int defaultHitCount = 4;

	public static void SetHitCount(int playerID, int hitCount)
	{
		hitCounts[playerID] = hitCount;
	}

	private static int GetHitCount(int playerID)
	{
		int hitCount;
		return hitCounts.TryGetValue(playerID, out hitCount) ? hitCount : defaultHitCount;
	}

	[HideInInspector]
	public ChaosQuickStopwatch chainStopwatch;
	[HideInInspector]
	public bool createAttack = true;
	[HideInInspector]
	public List<Transform> parentChainList;
	[HideInInspector]
	public int parentID;

	public float linkWidth = 1f;
	public float hitInterval = 0.0625f;
	public float destroyDelay = 0.25f;

	private Attack attack;
	private BoxCollider2D attackCollider;
	private Vector2 linkStartPosition;
	private int hitStopwatchID = -1;
	private bool striking;
	private bool finished;

	private void Awake()
	{
		attack = GetComponentInChildren<Attack>();
		attackCollider = attack.GetComponent<BoxCollider2D>();
		attackCollider.enabled = false;
	}

	private void Start()
	{
		PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(2, transform.position);
		if (createAttack)
		{
			EmitLink();
		}
	}

	/// <summary>
	/// The link runs from givenStartPosition (the previous node) to this node.
	/// </summary>
	public void SetAttackVars(Vector2 givenStartPosition, string skillCategory, string skillID)
	{
		linkStartPosition = givenStartPosition;
		attack.SetAttackInfo(skillCategory, skillID);
		PlaceLink();
	}

	private void PlaceLink()
	{
		Vector2 endPosition = transform.position;
		Vector2 linkVector = endPosition - linkStartPosition;
		attack.transform.position = (linkStartPosition + endPosition) * 0.5f;
		if (linkVector != Vector2.zero)
		{
			attack.transform.rotation = Globals.GetRotationQuaternion(linkVector.normalized);
		}
		attackCollider.offset = Vector2.zero;
		attackCollider.size = new Vector2(linkWidth, Mathf.Max(linkVector.magnitude, linkWidth));
		attack.knockbackOverwriteVector = linkVector.normalized;
	}

	private void Update()
	{
		if (finished)
		{
			return;
		}

		if (!striking)
		{
			if (chainStopwatch != null && chainStopwatch.IsRunning)
			{
				return;
			}
			if (!createAttack)
			{
				Finish();
				return;
			}
			striking = true;
			hitStopwatchID = ChaosStopwatch.Begin(0, true, hitInterval, GetHitCount(parentID));
			SoundManager.PlayAudioWithDistance("LightningBurst", transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
		}
	}

	private void FixedUpdate()
	{
		if (!striking || finished)
		{
			return;
		}
		switch (ChaosStopwatch.CheckInterval(hitStopwatchID))
		{
			case StopwatchState.Running:
				attackCollider.enabled = false;
				break;
			case StopwatchState.Ready:
				attackCollider.enabled = true;
				EmitLink();
				break;
			case StopwatchState.Done:
				Finish();
				break;
		}
	}

	private void EmitLink()
	{
		PoolManager.GetPoolItem<SectionedTrailEmitter>("LightningLine").Emit(linkStartPosition, transform.position);
	}

	private void Finish()
	{
		finished = true;
		attackCollider.enabled = false;
		if (parentChainList != null)
		{
			parentChainList.Remove(transform);
		}
		Destroy(gameObject, destroyDelay);
	}
}
