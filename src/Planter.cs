/*
 * Breaks a planter with dark rock bursts and green leaf bursts at fixed offsets chosen by its
 * planter type. It also sends a small leaf burst on each hit through its own Hurt state. The
 * offset tables are static, shared by every planter, and built by the first Awake that finds them
 * missing.
 */
using UnityEngine;
using System.Collections.Generic;
using Chaos;

public class Planter : Destructible
{
    /// <summary>
    /// LargeRound is the only type, and it is the only key the offset tables hold.
    /// </summary>
    public enum PlanterType
    {
        LargeRound
    }
    public PlanterType planterType;

    private static GameObject _prefab;
    public static GameObject Prefab
    {
        get
        {
            if (_prefab == null)
            {
                _prefab = ChaosBundle.Get("Assets/Prefabs/Environment/CastleBase/Planter.prefab");
            }
            return _prefab;
        }
    }

    /// <summary>
    /// Offsets are added to the planter's position; they are keyed by type and shared by all
    /// instances.
    /// </summary>
    private static Dictionary<PlanterType, Vector3[]> leafEmitPos;
    private static Dictionary<PlanterType, Vector3[]> stoneEmitPos;

    private SpriteRenderer plantSprite;

    public override void Awake()
    {
        base.Awake();

        if (leafEmitPos == null || stoneEmitPos == null)
            InitEmitDicts();

        plantSprite = transform.Find("PlantSprite").GetComponent<SpriteRenderer>();
    }

    public override void InitFSM()
    {
        base.InitFSM();
        fsm.ReplaceState(new PlanterHurtState("Hurt", fsm, this));
    }
    public override void Break()
    {
        // For LargeRound, there are three rock points, each with an 8-particle fast burst plus 2
        // more, and one leaf point with 14 particles.
        EmitRocks(8);
        EmitLeaves(14);
        base.Break();
    }

    private void EmitRocks(int particleCount = 8)
    {
        if(stoneEmitPos.ContainsKey(planterType) && stoneEmitPos[planterType] != null)
        {
            for(int i = 0; i < stoneEmitPos[planterType].Length; i++)
            {
                PoolManager.GetPoolItem<RockDebrisEmitter>().EmitSingle(RockDebrisType.Dark, particleCount, transform.position + stoneEmitPos[planterType][i], RockDebrisEmitter.SmallCircleFastExplosionOverride);
                PoolManager.GetPoolItem<RockDebrisEmitter>().EmitSingle(RockDebrisType.Dark, 2, transform.position + stoneEmitPos[planterType][i]);
            }
        }
    }

    private void EmitLeaves(int particleCount = 14)
    {
        // A planter with no plant sprite emits no leaves. The ContainsKey check skips types that
        // have no table.
        if(plantSprite.sprite != null && leafEmitPos.ContainsKey(planterType) && leafEmitPos[planterType] != null)
        {
            for(int i = 0; i < leafEmitPos[planterType].Length; i++)
            {
                PoolManager.GetPoolItem<LeafEmitter>("FallingLeafBurstEmitter").EmitSingle(particleCount, transform.position + leafEmitPos[planterType][i], leafColor: LeafEmitter.LeafColor.Green);
            }
        }
    }

    private void InitEmitDicts()
    {
        leafEmitPos = new Dictionary<PlanterType, Vector3[]>();
        leafEmitPos[PlanterType.LargeRound] = new Vector3[]
        {
            new Vector3(0f, 1.25f, 0f)
        };

        stoneEmitPos = new Dictionary<PlanterType, Vector3[]>();
        stoneEmitPos[PlanterType.LargeRound] = new Vector3[]
        {
            new Vector3(-0.33f, 0.5f, 0f),
            new Vector3(0.33f, 0.5f, 0f),
            new Vector3(0f, 1f, 0f)
        };
    }

    public class PlanterHurtState : DestructibleHurtState
    {
        public Planter parent;
        public PlanterHurtState(string stateName, FSM parentFSM, Planter parentEntity) : base(stateName, parentFSM, parentEntity)
        {
            parent = parentEntity;
        }

        /// <summary>
        /// The nested class can call the private EmitLeaves, adding a 4-particle leaf puff after
        /// the normal hurt handling.
        /// </summary>
        public override void OnEnter()
        {
            base.OnEnter();
            parent.EmitLeaves(4);
        }
    }
}
