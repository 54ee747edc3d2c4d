/*
 * Runs a three-hit chargeable melee combo that spawns the MobiusIgnition attack and tags each
 * entity it hits with a marker. ExecuteAttack halts movement, aims the spawn offset along the
 * input, lets the base melee state create the attack, then subscribes OnHit to it. OnHit looks the
 * target up in a list shared by all instances, reuses that entity's marker or creates one, and
 * calls TargetHit on it with the latest attack direction.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class Player : Entity
{
	public class UseMobiusIgnition : Player.MeleeAttackState
	{
		public UseMobiusIgnition(FSM parentFSM, Player parentEntity) : base(UseMobiusIgnition.staticID, parentFSM, parentEntity)
		{
			this.isMeleeSkill = true;
			this.updateSkillLevel = false;
			this.attackPrefab = MobiusIgnition.Prefab;
			this.destroyAttackObjectOnExit = false;
			this.maxComboCount = 3;
			this.animStartTime = 0.1f;
			this.animExecTime = 0.3f;
			this.baseCancelThreshold = 0.5f;
			this.finalCancelThreshold = 0.5f;
			this.baseRunThreshold = 0.8f;
			this.finalRunThreshold = 0.8f;
			this.baseExitThreshold = 1f;
			this.finalExitThreshold = 1f;
			this.flipObjectForBackhand = false;
			this.attackMoveSpeedMod = new NumVarStatMod(this.attackMoveModString, 16f, 10, VarStatModType.OverrideWithMods, false, false);
			this.finalAttackMoveSpeedMod = new NumVarStatMod(this.attackMoveModString, 16f, 10, VarStatModType.OverrideWithMods, false, false);
			base.InitChargeSkillSettings(3, 0.125f, this.skillData, this);
		}

		public override void ExecuteAttack()
		{
			this.parent.movement.EndMovement();
			this.spawnOffset = this.inputVector;
			base.ExecuteAttack();
			// Subscribed only after base.ExecuteAttack, because that call is what this code relies
			// on to set currentAttackObject.
			this.currentAttackObject.attackScript.entityCollisionEventHandlers += new Attack.EntityCollisionEventHandler(this.OnHit);
		}

		private void OnHit(Entity hitEntity)
		{
			this.currentMarker = null;
			// Walks backwards so RemoveAt on destroyed markers does not skip entries; the search
			// stops at the first marker found for this entity.
			for (int i = UseMobiusIgnition.markerList.Count - 1; i >= 0; i--)
			{
				if (UseMobiusIgnition.markerList[i] == null)
				{
					UseMobiusIgnition.markerList.RemoveAt(i);
				}
				else if (hitEntity == UseMobiusIgnition.markerList[i].targetEntity)
				{
					this.currentMarker = UseMobiusIgnition.markerList[i];
					break;
				}
			}
			if (this.currentMarker == null)
			{
				// The marker is placed at the hurt box, parented to the player's parent transform,
				// and registered in the shared list so later hits on the same entity reuse it.
				this.currentMarker = UnityEngine.Object.Instantiate<GameObject>(MobiusIgnitionMarker.Prefab, hitEntity.hurtBoxTransform.position, Quaternion.identity, this.parent.transform.parent).GetComponent<MobiusIgnitionMarker>();
				this.currentMarker.attack.SetAttackInfo(this.parent.skillCategory, this.skillID, 1, false);
				this.currentMarker.targetEntity = hitEntity;
				UseMobiusIgnition.markerList.Add(this.currentMarker);
			}
			this.currentMarker.attackVector = this.inputVector;
			this.currentMarker.TargetHit();
		}

		public static string staticID = "UseMobiusIgnition";

		private static List<MobiusIgnitionMarker> markerList = new List<MobiusIgnitionMarker>();

		private MobiusIgnitionMarker currentMarker;
	}
}
