/*
 * Laser beam charge skill. On entry a beam object is instantiated at the attack origin, and its
 * scale and bonus damage come from the stored charge count; then all charges are spent. For 0.25
 * the beam follows aim input and the cooldown timer is restarted each frame, after which the
 * beam's Shoot animation plays. On exit the beam is destroyed and the skill's damage restored.
 */
using UnityEngine;
using Chaos;
using Chaos.AnimatorExtensions;

public partial class Player : Entity
{
    public class ShootLaserBeamState : SkillState
    {
        public static string staticID = "ShootLaserBeam";

        public GameObject laserBeamPrefab;
        GameObject currentBeam;

        int originalDamage;
        bool laserFired;
        int shootStopwatchID;

        float chargingDuration = 0.25f;

        public ShootLaserBeamState(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            cancelThreshold = odPauseValue;
            exitThreshold = 1.2f;
            allowSelfTransition = true;
            disableStartCooldown = true;

            laserBeamPrefab = ChaosBundle.Get("Assets/Prefabs/PlayerSkills/LaserBeam.prefab");

            InitChargeSkillSettings(5, 0f, skillData, this);
        }

        public override void OnEnter()
        {
            base.OnEnter();

            inputVector = GetInputVector();

            currentBeam = Object.Instantiate(laserBeamPrefab, parent.attackOriginTrans.position, Globals.GetRotationQuaternion(inputVector));

            //Scale based on charge count;
            int ccValue = cooldownRef.chargeCount;
            int maxChargeValue = cooldownRef.MaxChargeCount;
            // Both counts are squared, so the effect grows faster with each stored charge.
            ccValue *= ccValue;
            maxChargeValue *= maxChargeValue;

            // Scale runs from 0.3 at no charges to 1.0 at full; with 3 of 5 stored, 9/25 gives
            // 0.7*0.36+0.3 = 0.552.
            currentBeam.transform.localScale *= (0.7f * ((float)ccValue / maxChargeValue)) + 0.3f;

            //Set damage using charge count:
            originalDamage = skillData.GetValue<int>("damage");
            // The bonus is the squared count plus 5: 3 charges give 9+5 = 14 extra damage.
            int damagePlusValue = Mathf.CeilToInt(ccValue + 5);
            skillData.SetValue("damage", originalDamage + damagePlusValue, -1);
            currentBeam.GetComponentInChildren<Attack>().SetAttackInfo(parent.skillCategory, skillID, currentLevel, isUltimate);

            SoundManager.PlayAudio("LaserBeam");

            // Charges are spent only after they have set scale and damage.
            cooldownRef.chargeCount = 0;

            laserFired = false;

            shootStopwatchID = ChaosStopwatch.Begin(chargingDuration);
        }

        public override void Update()
        {
            if (!laserFired)
            {
                // While charging, the beam keeps turning with input and the animation is held at
                // 0.2.
                inputVector = GetInputVector(true, true, true);

                parent.anim.PlayDirectional(forehandAnimStr + parent.facingDirection, -1, 0.2f);

                StartCooldownTimer(-1f, true);
                currentBeam.transform.localEulerAngles = Globals.GetRotationVector(inputVector);

                if (ChaosStopwatch.Check(shootStopwatchID))
                {
                    laserFired = true;

                    if(currentBeam != null)
                        currentBeam.GetComponent<Animator>().Play("Shoot");
                }
            }

            ExitToSkillOrRunOrIdle();
        }

        public override void OnExit()
        {
            base.OnExit();

            // Unity's null check also covers a beam already destroyed elsewhere.
            if(currentBeam != null)
                Object.Destroy(currentBeam);

            //Reset damage value
            skillData.SetValue("damage", originalDamage);
        }
    }
}
