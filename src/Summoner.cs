using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Summoners keep orb familiars circling them and fire bolts in a fan; every time they fire, their
/// orbs charge the target too. They teleport away when pressed.
/// </summary>
public class Summoner : Enemy
{
    /// <summary>
    /// The orbs this summoner has called that are still alive.
    /// </summary>
    public List<Entity> summonedMinions = new List<Entity>();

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
        fsm.AddState(new Mage.BaseAttackCheckState("Attack", fsm, this) { attackCD = 4f, attackStateName = "SummonerAttack" });
        fsm.AddState(new SummonerSpreadShotState("SummonerAttack", fsm, this));
        fsm.AddState(new SummonState("SummonerOrbMinion", fsm, this, 0, 7, 0f, alertRadius, 10f)
        {
            enemyPrefabKey = EName.OrbChargeFamiliar.ToString(),
            maxMinionCount = 3,
            castingAnimName = "Cast",
            spawnRange = 2.5f,
            parentSummonsList = summonedMinions
        });
        fsm.AddState(new RandomTeleportState("RandomTeleport", fsm, this, 1, 5, 0f, attackRadius * 0.5f, 7.5f) { castingAnimName = "Cast", exitTime = 1f });
        fsm.ChangeState(fsm.defaultStateName, false);
    }

    public override void InitAudio()
    {
        base.InitAudio();
        minPitch = 0.95f;
        maxPitch = 1.05f;
    }

    public override void Start()
    {
        base.Start();
        lineOfSightLayerMask = ChaosCollisions.layerAllWallAndObst;
    }

    /// <summary>
    /// The summoner's bolt fan: three bolts across twelve positions, formed one after another, held
    /// a moment, then released together. The super summoner's attack builds on it.
    /// </summary>
    public class SummonerSpreadShotState : Mage.BaseSpreadShotState
    {
        public SummonerSpreadShotState(string newName, FSM newFSM, Enemy newEnt) : base(newName, newFSM, newEnt, 0, 0, 0f, 0f, 0f)
        {
            castingAnimName = "Cast";
            projectileCount = 3;
            totalPositionCount = 12;
            waveCount = 1;
        }

        public override void OnEnter()
        {
            base.OnEnter();
            // A plain summoner sends its orbs in with every volley.
            Summoner summoner = parent as Summoner;
            if (summoner == null)
            {
                return;
            }
            for (int i = 0; i < summoner.summonedMinions.Count; i++)
            {
                OrbChargeFamiliar orb = summoner.summonedMinions[i] as OrbChargeFamiliar;
                if (orb != null)
                {
                    orb.QueueAttackState(null, false);
                }
            }
        }

        public override void ExtraCreateSettings(Projectile givenProj)
        {
            givenProj.anim.Play("Spawn");
            SoundManager.PlayAudioWithDistance("MageFireballForm", parent.transform.position, null, 24f, -1f, 0.9f);
        }

        public override void ExtraFireSettings(Projectile givenProj)
        {
            SoundManager.PlayAudioWithDistance("MageFireballRelease", parent.transform.position, null, 24f, -1f, 0.9f);
        }
    }
}
