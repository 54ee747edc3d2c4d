/*
 * Destructible tree with randomized looks and leaf effects. Initialize runs from Awake, or from
 * Start as a fallback. It fetches the child renderers, picks a mirrored or plain pose and a
 * variant that sets the canopy, trunk, size and leaf color, and hooks TakeDamageEvent to the
 * health component. Each hit sheds a few leaves. Break adds wood chips and leaf bursts and shows a
 * destroyed trunk on the Wall sorting layer.
 */
using UnityEngine;

public class Tree : Destructible {

    public enum TreeMode
    {
        Planter,
        Grass,
        FloorCrack
    }

    private static Vector3 defaultLeafEmitPos = new Vector3(0, 3.5f, -3.5f), lowLeafEmitPos = new Vector3(0, 2.5f, -3.5f);
    private bool transparentMode, initialized, smallTree;
    public Sprite[] spriteVars, trunkVars, destroyedVars, floorBaseSprites;
    private LeafEmitter.LeafColor leafColor;
    private SpriteRenderer trunkRenderer, floorBaseRenderer;
    private SortSpriteLayer[] spriteSorters;
    public TreeMode treeMode;
    private int treeIndex;

    #region Properties
    private static GameObject _prefab;
    public static GameObject Prefab
    {
        get
        {
            if (_prefab == null)
            {
                _prefab = ChaosBundle.Get("Assets/Prefabs/Environment/Earth/Tree.prefab");
            }
            return _prefab;
        }
    }
    #endregion

    #region Unity Functions
    public override void Awake()
    {
        base.Awake();
        destroyedAudioID = "WoodBreak";
        Initialize();
    }

    public void Initialize()
    {
        spriteRenderer = transform.Find("TreeSprite").GetComponent<SpriteRenderer>();
        trunkRenderer = transform.Find("TreeTrunkSprite").GetComponent<SpriteRenderer>();
        shadowSprite = transform.Find("TreeShadowSprite").GetComponent<SpriteRenderer>();
        floorBaseRenderer = transform.Find("TreeFloorSprite").GetComponent<SpriteRenderer>();
        spriteSorters = GetComponentsInChildren<SortSpriteLayer>();

        if (Random.value >= 0.5)
        {
            // Half the time, the canopy and trunk are mirrored by negating the root's x scale.
            spriteRenderer.transform.localScale = new Vector3(transform.localScale.x * -1, transform.localScale.y, transform.localScale.z);
            trunkRenderer.transform.localScale = spriteRenderer.transform.localScale;
        }

        // One index drives the look. For example, 4 gives canopy 4, trunk 1, a normal-sized tree
        // and purple leaves, while 3 gives trunk 0 and a small tree. Indices below 3 are green.
        int var = Random.Range(0, spriteVars.Length - 1);
        spriteRenderer.sprite = spriteVars[var];
        trunkRenderer.sprite = trunkVars[var % 3];
        smallTree = var % 3 == 0;
        if (var < 3)
        {
            leafColor = LeafEmitter.LeafColor.Green;
        } else
        {
            leafColor = LeafEmitter.LeafColor.Purple;
        }

        // The floor base sprite is chosen by treeMode's ordinal: Planter 0, Grass 1, FloorCrack 2.
        floorBaseRenderer.sprite = floorBaseSprites[(int)treeMode];

        if (health != null)
            health.takeDamageEventHandlers += TakeDamageEvent;

        initialized = true;
    }

    public override void Start()
    {
        base.Start();
        // The initialized flag prevents a second Initialize call, which would add TakeDamageEvent
        // to the health handlers twice.
        if (!initialized) Initialize();
    }

    public void TakeDamageEvent(AttackInfo attackInfo, Entity attackEntity)
    {
         // Random.Range with ints excludes the upper bound, so each hit emits 2 or 3 leaves, from
         // a lower point for small trees.
         PoolManager.GetPoolItem<LeafEmitter>("FallingLeafEmitter")
            .EmitSingle(Random.Range(2, 4), transform.position + (smallTree ? lowLeafEmitPos : defaultLeafEmitPos), leafColor: leafColor);
    }

    public override void Break()
    {
        base.Break();
        PoolManager.GetPoolItem<WoodBreakEffect>().EmitSingle(20, hurtBoxTransform.position + new Vector3(0, 1.5f, 0), woodColor : WoodBreakEffect.WoodColor.Tree);
        PoolManager.GetPoolItem<WoodBreakEffect>().EmitSingle(10, hurtBoxTransform.position, woodColor: WoodBreakEffect.WoodColor.Tree);
        (PoolManager.GetPoolItem<LeafEmitter>("FallingLeafEmitter"))
            .EmitSingle(20, hurtBoxTransform.position + new Vector3(0, 3, 0), leafColor: leafColor);
        (PoolManager.GetPoolItem<LeafEmitter>("FallingLeafBurstEmitter"))
            .EmitSingle(30, hurtBoxTransform.position + new Vector3(0, 2, 0), leafColor: leafColor);
        (PoolManager.GetPoolItem<LeafEmitter>("FallingLeafBurstEmitter"))
            .EmitSingle(20, hurtBoxTransform.position + new Vector3(0, 4, 0), leafColor: leafColor);

        trunkRenderer.sprite = destroyedVars[treeIndex];
        trunkRenderer.enabled = true;
        floorBaseRenderer.enabled = true;
        trunkRenderer.sortingLayerName = "Wall";
    }
    #endregion
}
