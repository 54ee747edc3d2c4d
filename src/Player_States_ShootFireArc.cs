/*
 * Fire arc chain attack. Each chain shot spawns a FireArc one input vector ahead of the attack
 * origin that curves toward the input direction. The curve side is chosen from facing and which
 * hand animation plays. When empowered and charges remain, a mirrored second arc fires and one
 * charge is spent. The shot stopwatch stops once charges reach zero. Changing empowerment rescales
 * the maximum charges and empties the current ones.
 */
using UnityEngine;

//Custom
using Chaos;

public partial class Player : Entity
{
    public class ShootFireArc : ProjectileChainAttackState
    {
        public static string staticID = "ShootFireArc";

        FireArc currentFA;
        bool currentArcStatus;
        NumVarStatMod empoweredMod;

        float minArcRange = 3f;
        float maxArcRange = 8f;

        public ShootFireArc(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            SetAnimTimes(0.15f, 0.2f, 0.35f, 0.6f, 0.8f, 1f);

            shotDelay = 0.1f;

            hasEmpowered = true;

            empoweredMod = new NumVarStatMod("empower", 0.25f, 10, VarStatModType.Multiplicative, false);
        }

        public override void SetEmpowered(bool givenStatus, BoolVarStatMod givenMod)
        {
            base.SetEmpowered(givenStatus, givenMod);

            //Clear current charges
            cooldownRef.maxChargeStat.Modify(empoweredMod, IsEmpowered);
            // Zeroing after the maximum changes keeps chargeCount from sitting above a reduced
            // maximum.
            cooldownRef.chargeCount = 0;
            StartCooldownTimer(-1f);
        }

        public override string OnHoldAnimStr { get => parent.NextHandAnimStr; }
        public override void OnEnter()
        {
            base.OnEnter();

            CameraController.ShakeCamera(0.3f);
        }

        public override void FireChainProjectile()
        {
            // Facing right inverts the forehand flag: right with forehand gives false, left with
            // forehand gives true, so the arc side mirrors with facing.
            currentArcStatus = parent.isFacingRight ? !parent.playForehandAnim : parent.playForehandAnim;
            FireFireArc(currentArcStatus);

            if(IsEmpowered && cooldownRef.chargeCount > 0)
            {
                FireFireArc(!currentArcStatus);
                cooldownRef.chargeCount--;
            }

            // Checked after the empowered spend, so the charge used by the second arc can end the
            // chain on the same shot.
            if(cooldownRef.chargeCount == 0)
                ChaosStopwatch.Stop(shotStopwatchID);
        }

        void FireFireArc(bool positiveArc)
        {
            currentFA = (FireArc)CreateProjectile(FireArc.Prefab, parent.attackOriginTrans.position + (Vector3)inputVector, Globals.GetRotationQuaternion(inputVector));
            currentFA.positiveApproach = positiveArc;

            currentFA.targetVector = inputVector;
            // Each arc rolls its own range between 3 and 8.
            currentFA.arcRange = Random.Range(minArcRange, maxArcRange);

            currentFA.flyTime = odPauseValue;
            currentFA.attackBox.knockbackOverwriteVector = inputVector;

            PoolManager.GetPoolItem<FireBurst>().EmitSingle(3, parent.attackOriginTrans.position, localEulerAngles: Globals.GetRotationVector(inputVector));
        }
    }
}
