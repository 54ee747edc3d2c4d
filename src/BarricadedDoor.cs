/*
 * A wooden door with two barricade sprites that fall away as the door loses health. Awake randomly
 * shifts each sprite vertically and offsets its sort value by the opposite amount. InitFSM swaps
 * the base hurt and dead states for the nested ones. The hurt state removes barricade1 at 75%
 * health and barricade0 at 50% health, each with debris and a sound. The dead state adds a large
 * debris burst.
 */
using UnityEngine;

public class BarricadedDoor : WoodDestructible
{
    /// <summary>
    /// Child sprite objects found by name in Awake. The hurt state destroys them, so they are null
    /// afterward.
    /// </summary>
    GameObject barricade0;
    GameObject barricade1;
    public BarricadedDoor() { }

    public override void Awake()
    {
        base.Awake();
        barricade0 = transform.Find("Barricade0Sprite").gameObject;
        barricade1 = transform.Find("Barricade1Sprite").gameObject;
        // The sprite moves by a random amount between -0.5 and 0.5, and yValueOffset takes the
        // negated amount. For example, a shift of +0.3 is paired with -0.3, so the draw order it
        // gets from SortSpriteLayer is unchanged.
        float randomOffset = UnityEngine.Random.Range(-0.5f, 0.5f);
        barricade0.transform.position += new Vector3(0, randomOffset, 0);
        barricade0.GetComponent<SortSpriteLayer>().yValueOffset += -randomOffset;
        randomOffset = UnityEngine.Random.Range(-0.5f, 0.5f);
        barricade1.transform.position += new Vector3(0, randomOffset, 0);
        barricade1.GetComponent<SortSpriteLayer>().yValueOffset += -randomOffset;
    }

    public override void InitFSM()
    {
        // base.InitFSM must build fsm first, because ReplaceState swaps into the existing "Hurt"
        // and "Dead" slots.
        base.InitFSM();
        fsm.ReplaceState(new BarricadedDoorHurtState("Hurt", fsm, this));
        fsm.ReplaceState(new BarricadedDoorDeadState("Dead", fsm, this));
    }

    public class BarricadedDoorHurtState : DestructibleHurtState
    {
        public BarricadedDoor parent;

        /// <summary>
        /// Per-state flags, so each barricade is destroyed and its effects played only once across
        /// all hurt exits.
        /// </summary>
        bool barricade0Broken;
        bool barricade1Broken;

        public BarricadedDoorHurtState(string stateName, FSM parentFSM, BarricadedDoor parentEntity) :
                base(stateName, parentFSM, parentEntity)
        {
            parent = parentEntity;
            barricade0Broken = false;
            barricade1Broken = false;
        }
        
        public override void OnExit()
        {
            base.OnExit();
            // Both checks run on the same exit. A hit that drops health from 100% to 40% therefore
            // removes barricade1 and then barricade0 together.
            if (!barricade1Broken 
                && parent.health.HealthPercentage <= 0.75f)
            {
                PoolManager.GetPoolItem<WoodBreakEffect>("WoodBreakEffect").EmitSingle(10, parent.transform.position);
                SoundManager.PlayAudioWithDistance(parent.destroyedAudioID, parent.transform.position,
                                                overridePitch: UnityEngine.Random.Range(0.8f, 1.2f));
                barricade1Broken = true;
                Destroy(parent.barricade1);
            }
            if (!barricade0Broken
                && parent.health.HealthPercentage <= 0.5f)
            {
                PoolManager.GetPoolItem<WoodBreakEffect>("WoodBreakEffect").EmitSingle(10, parent.transform.position);
                SoundManager.PlayAudioWithDistance(parent.destroyedAudioID, parent.transform.position,
                                                overridePitch: UnityEngine.Random.Range(0.8f, 1.2f));
                barricade0Broken = true;
                Destroy(parent.barricade0);
            }
        }
    }

    public class BarricadedDoorDeadState : DestructibleDeadState
    {
        public BarricadedDoor parent;

        public BarricadedDoorDeadState(string stateName, FSM parentFSM, BarricadedDoor parentEntity) :
                base(stateName, parentFSM, parentEntity)
        {
            parent = parentEntity;
        }

        public override void OnEnter()
        {
            base.OnEnter();
            // The burst is centred 1.5 units above the door's position, with 30 particles at start
            // size 2.
            Vector3 offset = parent.transform.position + Vector3.up * 1.5f;
            PoolManager.GetPoolItem<WoodBreakEffect>("WoodBreakEffect").EmitSingle(30, offset,
                                                new ParticleSystemOverride { startSize = 2f });
        }
    }
}
