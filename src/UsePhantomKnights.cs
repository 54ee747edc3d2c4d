/*
 * Summons a ring of PhantomKnight objects around the player when the skill executes. ExecuteSkill
 * collects enemies within targetRange, shuffles skillLevelList, and spawns maxSpawnCount knights
 * at indexed circle positions. Each spawn point is run through a linecast against walls and
 * obstacles, and each knight is handed the target at its own index, or null when fewer targets
 * were found.
 */
using System;
using System.Collections.Generic;
using Chaos.ListExtensions;
using UnityEngine;

public partial class Player : Entity
{
	public class UsePhantomKnights : Player.SkillState
	{
		/// <summary>
		/// Empty, so empowerment has no effect and base handling is skipped.
		/// </summary>
		public override void SetEmpowered(bool givenStatus, BoolVarStatMod givenMod)
		{
		}

		public override string OnEnterAnimStr
		{
			get
			{
				return this.parent.GSlamAnimStr;
			}
		}

		public override void ExecuteSkill()
		{
			base.ExecuteSkill();
			this.currentPosition = this.parent.transform.position;
			this.targetsInArea = Entity.GetAllTargetsInRange(GameController.enemies, this.currentPosition, this.targetRange, false, this.parent.playerSummonsList, this.parent.gameObject, true, ChaosCollisions.layerUpperWall);
			this.skillLevelList.Shuffle<int>();
			// Ultimate casts append "Ult" to the skill ID passed to every knight.
			this.calcSkillID = (this.isUltimate ? (this.skillID + "Ult") : this.skillID);
			for (int i = 0; i < this.maxSpawnCount; i++)
			{
				this.targetEntity = null;
				if (this.targetsInArea.Count > i && this.targetsInArea[i] != null)
				{
					this.targetEntity = this.targetsInArea[i].GetComponent<Entity>();
				}
				this.spawnPosition = Globals.GetLinecastVector(this.currentPosition, this.currentPosition + Globals.GetCirclePositionVector(this.maxSpawnCount, i) * this.spawnRange, ChaosCollisions.layerAllWallAndObst);
				this.currentPK = Globals.ChaosInst<PhantomKnight>(PhantomKnight.Prefab, this.parent.playerObjTrans, new Vector3?(this.spawnPosition), default(Quaternion?));
				this.currentPK.parentObj = this.parent.gameObject;
				this.currentPK.skillCategory = this.parent.skillCategory;
				this.currentPK.skillID = this.calcSkillID;
				// Charge thresholds are staggered by 0.15 per knight, so knight 0 uses
				// odPauseValue and knight 2 uses odPauseValue + 0.3.
				this.currentPK.chargeAnimThreshold = Player.odPauseValue + i * 0.15f;
				this.currentPK.chargeAnimStartTime = UnityEngine.Random.Range(0.5f, Player.odPauseValue);
				// Ultimate casts read skillLevelList by index, so it needs at least maxSpawnCount
				// entries; normal casts pass -1.
				this.currentPK.skillLevel = (this.isUltimate ? this.skillLevelList[i] : -1);
				this.currentPK.playerSummonsList = this.parent.playerSummonsList;
				this.currentPK.targetRange = this.targetRange;
				this.currentPK.targetEntity = this.targetEntity;
				// The spawn effect and burst are drawn one unit above the knight's position.
				this.spawnPosition += Vector2.up;
				PoolManager.GetPoolItem<AnimEffect>().Play(this.spawnPosition, "Spawn", 0f, default(Vector2), 1f, 1f, null);
				ChaosBurst.Spawn(this.spawnPosition, 5);
			}
			SoundManager.PlayAudioWithDistance("ChaosBeamStart", this.currentPosition, null, 24f, -1f, SoundManager.StandardPitchRange, false);
			CameraController.ShakeCamera(0.5f, false);
		}

		public static string staticID = "UsePhantomKnights";

		public UsePhantomKnights(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
		{
		}

		private List<int> skillLevelList;

		private float spawnRange;

		private int maxSpawnCount;

		private Vector2 spawnPosition;

		private Vector2 currentPosition;

		private PhantomKnight currentPK;

		private List<GameObject> targetsInArea;

		private float targetRange;

		private Entity targetEntity;

		private string calcSkillID;
	}
}
