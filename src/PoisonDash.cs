/*
 * Turns a dash into a poison drop. When the cooldown is ready on entry, a green poison bomb is
 * thrown at the player's own position, and an empowered dash adds a second bomb aimed 6 units
 * along the input direction. Each bomb uses fixed settings: no delay or random offset, a radius of
 * 2.5 and one second of poison.
 */
using UnityEngine;

public partial class Player : Entity
{
    public class PoisonDash : BaseDashState
    {
        public static string staticID = "PoisonDash";
        private PoisonBomb currentPB;

        public PoisonDash(FSM fsm, Player parentPlayer)
            : base(staticID, fsm, parentPlayer)
        {
            hasEmpowered = true;
            // A single charge with zero cooldown.
            int maxCharges = 1;
            float defaultCooldown = 0.0f;
            InitChargeSkillSettings(maxCharges, defaultCooldown, skillData, this);
        }
        public override void OnEnter()
        {
            base.OnEnter();
            // Bombs are thrown only when the cooldown is ready; otherwise the dash runs without
            // them.
            if (cooldownReady)
            {
                CreatePoisonBomb(parent.transform.position);
                SoundManager.PlayAudioWithDistance("StandardThrow", parent.transform.position);
                if (IsEmpowered)
                {
                    CreatePoisonBomb((Vector2)(parent.transform.position + (Vector3)inputVector * 6f));
                }
            }
        }
        private void CreatePoisonBomb(Vector2 givenPosition)
        {
            // Every bomb spawns one input vector ahead of the player. givenPosition only sets
            // where it lands.
            currentPB = this.ChaosInst<PoisonBomb>(PoisonBomb.Prefab, (Vector2)parent.transform.position + inputVector);
            currentPB.attackBox.SetAttackInfo(parent.skillCategory, skillID, 1, false);
            currentPB.targetPosition = givenPosition;
            currentPB.randomOffset = 0.0f;
            currentPB.explosionDelay = 0.0f;
            currentPB.poisonDuration = 1f;
            currentPB.attackRadius = 2.5f;
            currentPB.useCastingCircle = false;
            currentPB.poisonType = PoisonType.Green;
        }
    }
}
