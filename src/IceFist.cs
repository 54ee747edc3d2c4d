/*
 * An ice fist that follows a target while its SpawnFist animation plays, then can be moved onto
 * the Actor sorting layer and shattered. Update drives Movement toward targetTransform only while
 * that state is current and trackTarget is set, and ends movement otherwise. Shatter emits icicle
 * shards in two sizes, two offset bursts, a dust ring and a shatter sound.
 */
using UnityEngine;

public class IceFist : MonoBehaviour
{
    private static GameObject prefab;
	public static GameObject Prefab
	{
		get
		{
			if (prefab == null)
			{
				prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/IceFist.prefab");
			}
			return prefab;
		}
	}
    
    public Transform targetTransform;
    public bool trackTarget;

    public Movement movement;
    public Animator anim;
    public Attack attackBox;
    Transform spriteTrans;
    SpriteRenderer spriteRenderer;
    SortSpriteLayer spriteSorter;

    ParticleSystemOverride psOverride;
    /// <summary>
    /// Offsets added to the fist position for the smaller shard bursts in Shatter.
    /// </summary>
    Vector3[] shatterOffsets = new Vector3[] { new Vector3(0.2f, -0.2f, 0), new Vector3(-0.2f, 0.2f, 0) };

    void Awake()
    {
        movement = gameObject.GetComponent<Movement>();
        anim = gameObject.GetComponent<Animator>();
        spriteTrans = transform.Find("IceFistSprite");
        spriteRenderer = spriteTrans.GetComponent<SpriteRenderer>();
        spriteSorter = GetComponent<SortSpriteLayer>();
        attackBox = spriteTrans.Find("AttackBox").GetComponent<Attack>();


        // Built once and reused by every Shatter call for the larger shards.
        psOverride = new ParticleSystemOverride
        {
            startSpeed = 16f,
            startLifetime = 0.4f,
            startSize = 2f,
        };
    }
    
    public void Update()
    {
        if (anim.GetCurrentAnimatorStateInfo(0).IsName("SpawnFist") && trackTarget && targetTransform != null)
        {
            // Reissued each frame so the fist keeps up with a moving target.
            movement.MoveToTarget(targetTransform.position, 0f, 0, false);
        }
        else
        {
            movement.EndMovement();
        }
    }

    public void SetSpriteLayer()
    {
        // Both the sorter and the renderer get the layer name, so the sprite is drawn on Actor.
        spriteSorter.sortingLayer = "Actor";
        spriteRenderer.sortingLayerName = "Actor";
    }

    public void Shatter()
    {
        //shatter
        PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(10, transform.position, psOverride);
        
        // Same as psOverride but with half the start size, for a finer second layer of shards.
        ParticleSystemOverride newPSOverride = new ParticleSystemOverride
        {
            startSpeed = 16f,
            startLifetime = 0.4f,
            startSize = 1f,
        };
        
        PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(10, transform.position, newPSOverride);
        
        PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(5, transform.position + shatterOffsets[0], psOverride);
        PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(5, transform.position + shatterOffsets[0], psOverride);
        
        PoolManager.GetPoolItem<DustEmitter>().EmitCircle(80, 0.75f, -1, -1, transform.position);
        // Pitch is picked anew between 0.8 and 0.9 on each shatter.
        SoundManager.PlayAudioWithDistance("Shatter", transform.position, null, 24f, -1f, Random.Range(0.8f, 0.9f));
    }
}
