/*
 * Builds the FlameMage's state machine and its three fire spells. Awake sets the element to Fire
 * before base.Awake runs. InitFSM registers the movement, reposition, hurt and death states, an
 * Attack check that hands off to the fireball state by name, and the blast and orb skills, then
 * enters Idle. The blast and the orb both stop the mage and hold a casting animation on its first
 * frame through the windup. Each then spawns its object one targetVector ahead of the hurt box and
 * jumps the animation to its end. After a blast the mage always switches to Reposition.
 */
using UnityEngine;

/// <summary>
/// FlameMages cast fire spells: a spread of fireballs, a burst of flame around them, and a slow
/// ignition orb that speeds up as it travels.
/// </summary>
public class FlameMage : Mage
{
    public override void Awake()
    {
        element = ElementType.Fire;
        base.Awake();
    }

    public override void InitFSM()
    {
        fsm = new FSM();
        fsm.defaultStateName = "Idle";
        fsm.AddState(new IdleState("Idle", fsm, this));
        fsm.AddState(new GoBackState("GoBack", fsm, this));
        fsm.AddState(new ChaseState("Chase", fsm, this));
        fsm.AddState(new RepositionState("Reposition", fsm, this));
        fsm.AddState(new EnemyDeadState("Dead", fsm, this));
        fsm.AddState(new EnemyHurtState("Hurt", fsm, this));
        fsm.AddState(new EnemyFallState("Fall", fsm, this));
        fsm.AddState(new EnemyFrozenState("Frozen", fsm, this));
        // attackStateName must match the name given to the spread-shot state on the next line
        // exactly, or the hand-off has no state to go to.
        fsm.AddState(new BaseAttackCheckState("Attack", fsm, this) { attackCD = 3.25f, attackStateName = "FlameMageFireball" });
        fsm.AddState(new FlameMageSpreadShotState("FlameMageFireball", fsm, this));
        // The arguments are newReq 1, newPriority 5, newMin 0, newMax attackRadius and newCD 6;
        // the orb below reaches four units further.
        fsm.AddState(new FlameMageFireBlastState("FlameMageFireBlast", fsm, this, 1, 5, 0f, attackRadius, 6f, true));
        fsm.AddState(new FlameMageIgnitionOrbState("FlameMageIgnitionOrb", fsm, this, 2, 6, 0f, attackRadius + 4f, 9f, true));
        // ChangeState is called with the state name only, while FlameArcher and FlameKnight also
        // pass false.
        fsm.ChangeState(fsm.defaultStateName);
    }

    /// <summary>
    /// Five fireballs form in a fan around the aim and fly off together.
    /// </summary>
    public class FlameMageSpreadShotState : BaseSpreadShotState
    {
        public FlameMageSpreadShotState(string newName, FSM newFSM, Enemy newEnt) : base(newName, newFSM, newEnt, 0, 0, 0f, 0f, 0f)
        {
            projectilePrefab = EnemyFireball.Prefab;
            castingAnimName = "Backhand";
            projectileCount = 5;
            totalPositionCount = 15;
        }

        /// <summary>
        /// This hook is given a newly created Projectile: it starts that projectile's own Spawn
        /// animation and plays the forming sound at the mage's position.
        /// </summary>
        public override void ExtraCreateSettings(Projectile givenProj)
        {
            givenProj.anim.Play("Spawn");
            SoundManager.PlayAudioWithDistance("MageFireballForm", parent.transform.position, null, 24f, -1f, 1f);
        }

        /// <summary>
        /// This counterpart is given a Projectile as it is fired and only plays the release sound.
        /// </summary>
        public override void ExtraFireSettings(Projectile givenProj)
        {
            SoundManager.PlayAudioWithDistance("MageFireballRelease", parent.transform.position, null, 24f, -1f, 1f);
        }
    }

    /// <summary>
    /// A point-blank burst of flame, the fire twin of the frost mage's frost blast.
    /// </summary>
    public class FlameMageFireBlastState : SkillState
    {
        /// <summary>
        /// Held from ExecuteSkill until OnExit ends its attacks; it stays null if the state is left
        /// during the windup.
        /// </summary>
        private FireBlast currentFB;

        public FlameMageFireBlastState(string newName, FSM newFSM, Enemy newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD, bool newAuto = true) : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto) { }

        public override void OnEnter()
        {
            base.OnEnter();
            parent.movement.EndMovement();
            parent.anim.Play("PBAoE", -1, 0f);
            // Twice StdWindupTime, longer than the orb's 1.5 times.
            windupStopwatchID = ChaosStopwatch.Begin(StdWindupTime * 2f);
        }

        public override void OnExit()
        {
            base.OnExit();
            // The null check covers exits that happen before ExecuteSkill ran, and nulling
            // afterwards keeps a later exit from ending the same blast twice.
            if (currentFB != null)
            {
                currentFB.EndAllAttacks();
                currentFB = null;
            }
        }

        public override void WindupUpdate()
        {
            parent.anim.Play("PBAoE", -1, 0f);
        }

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();
            DeactivatePowerUpEffect();
            // The blast is placed one targetVector ahead of the hurt box, turned along that
            // vector, and fired with Blast rather than the knight's CircleBlast.
            currentFB = ChaosInst<FireBlast>(FireBlast.Prefab, parent.hurtBoxTransform.position + (Vector3)targetVector, Globals.GetRotationQuaternion(targetVector), null);
            currentFB.attack.SetAttackInfo(parent.skillCategory, skillID, 1);
            currentFB.Blast();
            // Normalized time 1 jumps the PBAoE animation to its end once the blast is out.
            parent.anim.Play("PBAoE", -1, 1f);
            CameraController.ShakeCamera(1);
        }

        public override void ExitTransition()
        {
            // Every exit from the blast goes to Reposition, so InitFSM must keep a state
            // registered under exactly that name.
            fsm.ChangeState("Reposition");
        }
    }

    /// <summary>
    /// Conjures an ignition orb that starts still and gathers speed toward the target.
    /// </summary>
    public class FlameMageIgnitionOrbState : SkillState
    {
        public FlameMageIgnitionOrbState(string newName, FSM newFSM, Enemy newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD, bool newAuto = true) : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto) { }

        public override void OnEnter()
        {
            base.OnEnter();
            parent.movement.EndMovement();
            parent.anim.Play("Summon", -1, 0f);
            windupStopwatchID = ChaosStopwatch.Begin(StdWindupTime * 1.5f);
            // The forming sound plays at the start of the windup, not at release.
            SoundManager.PlayAudioWithDistance("IgnitionOrbForm", parent.transform.position);
        }

        public override void WindupUpdate()
        {
            parent.anim.Play("Summon", -1, 0f);
            // Re-aiming on every tick keeps the orb's starting direction current until it is cast.
            UpdateTargetVector(true);
        }

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();
            DeactivatePowerUpEffect();
            parent.anim.Play("Summon", -1, 1f);
            var orb = ChaosInst<IgnitionOrb>(IgnitionOrb.Prefab, (Vector2)parent.hurtBoxTransform.position + targetVector, Globals.GetRotationQuaternion(targetVector), null);
            // The owner fields, attack info and movement settings are all set before Show, which
            // is called last.
            orb.parentObject = parent.gameObject;
            orb.parentEntity = parent;
            orb.attackBox.SetAttackInfo(parent.skillCategory, skillID, 1);
            // The orb travels along targetVector, the same vector that offset its spawn point.
            orb.moveVector = targetVector;
            orb.lerpMoveSpeed = true;
            // Reaches full speed sooner on higher difficulty.
            orb.lerpTime = Mathf.Lerp(2f, 1.25f, currentDiffValue);
            orb.Show();
        }
    }
}
