using UnityEngine;

/// <summary>
/// A breakable prop (pot, candle, crate...): an Entity with Idle, Hurt and Dead states. Entering
/// Dead breaks it: the break sound plays, the loot table drops and the destroyed-props stat counts
/// it. Something knocked into it hard enough breaks it too.
/// </summary>
public class Destructible : Entity
{
	// speed above which a body running into the prop breaks it
	private const float breakOnImpactSpeed = 6f;

	public string lootTableName = "Destructible";
	public bool dropLoot = true;
	public Vector3 lootDropOffset;
	public string destroyedAudioID = string.Empty;

	[HideInInspector]
	public bool destroyed;
	[HideInInspector]
	public Collider2D[] colliders;

	public class DestructibleIdleState : State<Entity>
	{
		public DestructibleIdleState(string stateName, FSM parentFSM, Destructible parentEntity) : base(stateName, parentFSM, parentEntity)
		{
		}
	}

	public class DestructibleHurtState : HurtState
	{
		public DestructibleHurtState(string stateName, FSM parentFSM, Destructible parentEntity) : base(stateName, parentFSM, parentEntity)
		{
			// props without an animator take the hit without a hurt animation
			playHurtAnim = parentEntity.anim != null;
		}
	}

	public class DestructibleDeadState : DeadState
	{
		private Destructible destructible;

		public DestructibleDeadState(string stateName, FSM parentFSM, Destructible parentEntity) : base(stateName, parentFSM, parentEntity)
		{
			destructible = parentEntity;
		}

		public override void OnEnter()
		{
			if (parent.anim != null)
				base.OnEnter();
			if (!destructible.destroyed)
				destructible.Break();
		}

		public override void Update()
		{
			if (parent.anim != null)
				base.Update();
		}
	}

	public override void Awake()
	{
		base.Awake();
		colliders = GetComponentsInChildren<Collider2D>();
		InitFSM();
	}

	public virtual void InitFSM()
	{
		fsm = new FSM();
		fsm.defaultStateName = "Idle";
		fsm.AddState(new DestructibleIdleState("Idle", fsm, this));
		fsm.AddState(new DestructibleHurtState("Hurt", fsm, this));
		fsm.AddState(new DestructibleDeadState("Dead", fsm, this));
		fsm.ChangeState(fsm.defaultStateName);
	}

	public virtual void Break()
	{
		if (destroyed)
			return;
		destroyed = true;

		if (!string.IsNullOrEmpty(destroyedAudioID))
			SoundManager.PlayAudioWithDistance(destroyedAudioID, transform.position);

		if (dropLoot && !string.IsNullOrEmpty(lootTableName))
			LootManager.DropLoot(lootTableName, transform.position + lootDropOffset);

		if (GameDataManager.gameData != null)
			GameDataManager.gameData.UpdateIntStat(GameData.Stat.Destructible);
	}

	/// <summary>
	/// A body of another entity that runs into the prop faster than breakOnImpactSpeed breaks it.
	/// </summary>
	public virtual void OnTriggerEnter2D(Collider2D col)
	{
		if (destroyed || col == null)
			return;

		Entity other = col.GetComponentInParent<Entity>();
		if (other == null || other == this || other is Destructible || other.rigidbody2D == null)
			return;

		if (other.rigidbody2D.velocity.magnitude >= breakOnImpactSpeed && fsm != null && fsm.HasState("Dead"))
		{
			if (health != null)
				health.CurrentHealthValue = 0;
			fsm.ChangeState("Dead");
		}
	}
}
