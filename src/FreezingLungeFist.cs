using UnityEngine;

/// <summary>
/// Fist of ice carried ahead of the player through Freezing Lunge. It rides on followTrans (plus
/// followOffset), strikes while Execute has armed it, and shatters on Reset. An empowered fist
/// bursts into ice shards on the first entity it hits.
/// </summary>
public class FreezingLungeFist : MonoBehaviour
{
	private static GameObject prefab;
	public static GameObject Prefab
	{
		get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/PlayerSkills/FreezingLungeFist.prefab")); }
	}

	[HideInInspector]
	public Attack attack;
	[HideInInspector]
	public Player parentEntity;
	[HideInInspector]
	public GameObject parentObject;
	[HideInInspector]
	public Transform followTrans;
	[HideInInspector]
	public Vector2 followOffset;
	[HideInInspector]
	public Vector2 attackVec;
	[HideInInspector]
	public bool isEmpowered;
	[HideInInspector]
	public int iceShardAttackLevel = 2;

	public float shardBurstScale = 1.5f;

	private Animator anim;
	private Collider2D attackCollider;
	private string skillCategory = string.Empty;
	private string skillID = string.Empty;
	private bool shardsCreated;
	private bool resetCalled;

	private void Awake()
	{
		anim = GetComponent<Animator>();
		attack = GetComponentInChildren<Attack>();
		attackCollider = attack.GetComponent<Collider2D>();
		attackCollider.enabled = false;
		attack.entityCollisionEventHandlers += OnTargetHit;
	}

	private void LateUpdate()
	{
		if (followTrans != null)
		{
			transform.position = followTrans.position + (Vector3)followOffset;
		}
	}

	public void SetSkillInfo(string givenCategory, string givenID, int givenLevel, bool isUltimate)
	{
		skillCategory = givenCategory;
		skillID = givenID;
		attack.SetAttackInfo(givenCategory, givenID, givenLevel, isUltimate);
	}

	/// <summary>
	/// Arms the fist: from here it hits what it passes through.
	/// </summary>
	public void Execute()
	{
		if (resetCalled)
		{
			return;
		}
		attack.knockbackOverwriteVector = attackVec;
		attackCollider.enabled = true;
		if (anim != null)
		{
			anim.Play("Punch", -1, 0f);
		}
	}

	private void OnTargetHit(Entity givenEntity)
	{
		if (!isEmpowered || shardsCreated || givenEntity == null)
		{
			return;
		}
		shardsCreated = true;
		IceBurst.CreateBurst(givenEntity.hurtBoxTransform.position, skillCategory, skillID, iceShardAttackLevel, shardBurstScale);
		SoundManager.PlayAudioWithDistance("IceShake", givenEntity.transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
	}

	/// <summary>
	/// Ends the fist: it stops hitting, shatters and is removed.
	/// </summary>
	public void Reset()
	{
		if (resetCalled)
		{
			return;
		}
		resetCalled = true;
		followTrans = null;
		attackCollider.enabled = false;
		attack.entityCollisionEventHandlers -= OnTargetHit;

		PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(10, transform.position);
		SoundManager.PlayAudioWithDistance("IceBreak", transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
		Destroy(gameObject, 0.25f);
	}
}
