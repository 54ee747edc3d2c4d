/*
 * Defines a summoned golem ally whose state machine follows its owner, walks to enemies and
 * punches them. The attack state records the target's hurt box position when the swing begins. On
 * the hit it aims knockback from the golem toward that point and, if the golem is empowered, adds
 * an earth burst there scaled by empoweredBurstScale. The spawn and destroy hooks add dust, debris
 * and sound.
 */
using UnityEngine;

/// <summary>
/// Stone golem summoned by UseEarthMinion. It punches targets in reach; an empowered golem's
/// punch also bursts the ground under the target.
/// </summary>
public class EarthMinion : BasicMinion
{
	private static GameObject prefab;
	public static GameObject Prefab
	{
		// The prefab is loaded from the bundle on first use and cached in the static field
		// afterwards.
		get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Allies/EarthMinion.prefab")); }
	}

	public float empoweredBurstScale = 1.5f;

	public override void InitFSM()
	{
		fsm = new FSM();
		fsm.defaultStateName = "Idle";
		fsm.AddState(new MinionIdleState("Idle", fsm, this) { animName = "Idle" });
		fsm.AddState(new FollowParentState("FollowParent", fsm, this) { animName = "Run" });
		fsm.AddState(new MoveToEnemyState("MoveToEnemy", fsm, this) { animName = "Run" });
		fsm.AddState(new EarthMinionAttackState("Attack", fsm, this) { attackAudioID = "RockPunchImpact" });
		fsm.AddState(new FrozenState("Frozen", fsm, this));
		fsm.AddState(new MinionHurtState("Hurt", fsm, this));
		fsm.AddState(new MinionDeadState("Dead", fsm, this));
		fsm.ChangeState(fsm.defaultStateName);
	}

	public override void PlaySpawnEffect(Vector2 givenPosition)
	{
		PoolManager.GetPoolItem<DustEmitter>().EmitCircle(40, 0.5f, -1f, -1f, givenPosition);
		PoolManager.GetPoolItem<RockMedDebrisEmitter>().EmitSingle(4, givenPosition, RockMedDebrisEmitter.SmallCircleExplosionOverride);
		SoundManager.PlayAudioWithDistance("RockForm", givenPosition);
	}

	public override void DestroyMinion()
	{
		// Debris is emitted at the golem's position before base.DestroyMinion is called.
		PoolManager.GetPoolItem<RockMedDebrisEmitter>().EmitSingle(6, transform.position, RockMedDebrisEmitter.CircleExplosionOverride);
		SoundManager.PlayAudioWithDistance("EarthCrumble", transform.position);
		base.DestroyMinion();
	}

	public class EarthMinionAttackState : MinionAttackState
	{
		private Vector2 targetPosition;

		public EarthMinionAttackState(string newName, FSM newFSM, EarthMinion newEnt) : base(newName, newFSM, newEnt) { }

		public override void OnEnter()
		{
			base.OnEnter();
			// The punch lands where the target stood when the swing began.
			targetPosition = parent.closestTargetInfo.hurtBoxTransform.position;
		}

		public override void ExecuteAttack()
		{
			// With no attack component the hit does nothing, and the empowered burst is skipped as
			// well.
			if (parent.attack == null)
			{
				return;
			}
			// Unity returns a zero vector when normalizing a zero-length vector, so a target at
			// the golem's own position gives no knockback direction.
			parent.attack.knockbackOverwriteVector = (targetPosition - (Vector2)parent.transform.position).normalized;
			parent.attack.EnableForOneFrame();
			CameraController.ShakeCamera(0.25f);

			if (parent.isEmpowered)
			{
				// This cast holds because the state's constructor only accepts an EarthMinion.
				EarthBurst.CreateBurst(targetPosition, parent.skillCategory, parent.skillID, parent.skillLevel, ((EarthMinion)parent).empoweredBurstScale);
			}
		}
	}
}
