/*
 * Fires a rapid chain of arrows while held, with shots 0.075 seconds apart. It shakes the camera
 * on entry and alternates hands through the parent's NextHandAnimStr for each replayed hold
 * animation.
 */
using Chaos.AnimatorExtensions;

public partial class Player : Entity
{
    public partial class ShootArrowState : ProjectileChainAttackState
    {
        private Projectile currentAS;
        public ShootArrowState(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            hasEmpowered = true;
            SetAnimTimes(0.25f, 0.2f, 0.35f, 0.6f, 0.8f, 1f);
            shotDelay = 0.075f;
        }
        public override void OnEnter()
        {
            base.OnEnter();
            CameraController.ShakeCamera(0.25f);
        }
        public override string OnHoldAnimStr { get { return parent.NextHandAnimStr; } }

    }
}
