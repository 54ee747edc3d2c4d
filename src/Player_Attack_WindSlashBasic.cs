/*
 * Defines a three-hit wind slash combo state for the player. The constructor fixes the prefab, the
 * animation timing thresholds, the attack scales and one sound name per combo step. ExecuteAttack
 * picks a slash animation by combo position. HandleComboCount, when the skill is empowered, also
 * launches a wind projectile on the combo's first hit.
 */
using UnityEngine;
using Chaos;
using UnityEngine.Assertions;

public partial class Player {
	public class WindSlashBasic : MeleeAttackState {
		
		public Projectile currentWSP;
		public string projectileSkillID = "WindSlashProjectile";

        public static new string staticID = "WindSlashBasic";
		public WindSlashBasic(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity) {
            isBasic = true;
            isMeleeSkill = true;

			hasEmpowered = true;

			attackPrefab = ChaosBundle.Get("Assets/Prefabs/PlayerSkills/WindSlashBasic.prefab");
			destroyAttackObjectOnExit = false;

            // Amount of attacks in combo
            maxComboCount = 3;

            // When the meleeAttack happens during the animation
            animStartTime     = 0.150f;
            animExecTime      = 0.30f;
            baseCancelThreshold = 0.50f;
            finalCancelThreshold = 0.50f;
            baseRunThreshold = 0.80f;
            finalRunThreshold = 0.90f;
            baseExitThreshold   = 1.00f;
            finalExitThreshold = 1.00f;

            // Sizes of the attack collision
            baseAttackScale = 1f;
            penultimateAttackScale = 1f;
            finalAttackScale = 1f;

			// The array is sized from maxComboCount so each combo step has an entry, and every
			// step uses the same sound.
			sfxNames = new string[maxComboCount];
			for (int i = 0; i < maxComboCount; i++) {
				sfxNames[i] = "WindSlashBasic";
			}
		}

        public override void ExecuteAttack () {
            base.ExecuteAttack ();

            // calcComboCounter 0 and 1 play the large and medium slashes; any other value,
            // including the third hit, falls to the small one.
            switch (calcComboCounter) {
                case 0:
                    currentAttackObject.anim.Play ("LargeSlashAlt", -1, 0f);
                    break;
                case 1:
                    currentAttackObject.anim.Play ("MedSlashAlt", -1, 0f);
                    break;
                default:
                    currentAttackObject.anim.Play ("SmallSlashAlt", -1, 0f);
                    break;
            }
        }

        public override void HandleComboCount (int attackCount) {
            base.HandleComboCount (attackCount);

            // Only the opening hit of an empowered combo spawns a projectile. It is rotated to
            // face inputVector, moves along it, and its attack box gets projectileSkillID with the
            // values 1 and false. currentWSP is overwritten each time, so it holds the latest one.
            if (IsEmpowered && calcComboCounter == 0) {
                currentWSP = ChaosInst<Projectile>(WindSlashProjectile.Prefab, null, Globals.GetRotationQuaternion (inputVector));
                currentWSP.parentObject = parent.gameObject;
                currentWSP.parentEntity = parent;
                currentWSP.moveVector = inputVector;
                currentWSP.attackBox.SetAttackInfo (parent.skillCategory, projectileSkillID, 1, false);
            }
        }
	}
}
