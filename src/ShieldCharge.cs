/*
 * Runs a rock shield that follows a transform, grabs entities it hits and drags them along. Start
 * hooks OnTargetHit to the attack, which records each valid target and its offset at the moment of
 * the hit. FixedUpdate moves every grabbed target to keep that offset until it drifts more than 2
 * units away or stops existing. StopMovement flings the targets, ExplodeShield swaps to a level-3
 * box hit, and Reset, which runs at most once, clears the grabs, plays debris and destroys the
 * object shortly after. Reset also runs automatically when the 5-second life timer ends.
 */
using System;
using UnityEngine;
using Chaos.ArrayExtensions;
using System.Collections.Generic;

public class ShieldCharge : MonoBehaviour
{
    private static GameObject prefab;
    private Rigidbody2D rigidbody2D;
    public Sprite[] spriteVars;
    private int spriteIndex;
    private SpriteRenderer spriteRenderer;
    [HideInInspector]
    public SortSpriteLayer spriteSorter;
    [HideInInspector]
    public Attack attack;
    private CircleCollider2D attackCircCol;
    private BoxCollider2D attackBoxCol;
    public Transform followTrans;
    public Vector3 followOffset = Vector3.zero;
    /// <summary>
    /// Parallel to hitOffsetsList: the same index holds a target and its grab offset, so the two
    /// are always added and removed together.
    /// </summary>
    private List<Entity> hitTargetsList = new List<Entity>();
    private List<Vector2> hitOffsetsList = new List<Vector2>();
    private Vector2 currentPosition;
    private Entity hitEntity;
    private bool movementStopped;
    /// <summary>
    /// Multiplies followOffset into the fling velocity used by StopMovement.
    /// </summary>
    private float stopMultiplier = 15f;
    private ChaosQuickStopwatch lifeStopwatch = new ChaosQuickStopwatch(5f);
    private bool resetQueued;

    public static GameObject Prefab
    {
        get
        {
            if(null == prefab)
                prefab = ChaosBundle.Get("Assets/Prefabs/PlayerSkills/ShieldCharge.prefab");
            return prefab;
        }
    }

    /// <summary>
    /// Reads and writes only the circle collider's enabled flag; with no circle collider it reads
    /// false and ignores writes.
    /// </summary>
    public bool SetCollider
    {
        get
        {
            return attackCircCol != null && attackCircCol.enabled;
        }
        set
        {
            if(attackCircCol != null)
                attackCircCol.enabled = value;
        }
    }

    private void Awake()
    {
        rigidbody2D = GetComponent<Rigidbody2D>();
        spriteRenderer = transform.Find("Sprite").GetComponent<SpriteRenderer>();
        spriteSorter = spriteRenderer.GetComponent<SortSpriteLayer>();
        attack = transform.Find("Attack").GetComponent<Attack>();
        attackCircCol = attack.GetComponent<CircleCollider2D>();
        attackBoxCol = attack.GetComponent<BoxCollider2D>();
    }

    private void Start()
    {
        lifeStopwatch.IsRunning = true;
        attack.entityCollisionEventHandlers += OnTargetHit;
        // Turns the attack child to face against followOffset and places it 1.5 offsets back on
        // that side.
        attack.transform.localEulerAngles = Globals.GetRotationVector(-followOffset);
        attack.transform.localPosition = -followOffset * 1.5f;
        SoundManager.PlayAudioWithDistance("BoulderShield", transform.position);
        PoolManager.GetPoolItem<ParticleEffect>("RockFormEffect").Emit(25,spriteRenderer.transform.position, RockFormEffect.MedSettings);
    }

    private void FixedUpdate()
    {
        if(resetQueued || !lifeStopwatch.IsRunning)
        {
            Reset();
            return;
        }

        if(followTrans != null)
        {
            transform.position = followTrans.position + followOffset;
        }

        if(movementStopped)
            return;

        currentPosition = transform.position;
        // Iterates backwards so that RemoveAt does not skip the next entry.
        for(var i=hitTargetsList.Count-1;i >=0;i--)
        {
            hitEntity = hitTargetsList[i];
            if(null == hitEntity || Vector2.Distance(hitEntity.hurtBoxTransform.position, currentPosition) > 2f)
            {
                hitTargetsList.RemoveAt(i);
                hitOffsetsList.RemoveAt(i);
                continue;
            }

            hitEntity.rigidbody2D.MovePosition(currentPosition + hitOffsetsList[i]);
        }
    }

    public void UpdateShieldSprite(Vector2 givenVector)
    {
        // Only mirrors the sprite when x is negative; the scale is not set back here.
        if(givenVector.x < 0 )
            spriteRenderer.transform.localScale = new Vector3(-1f,1f,1f);

        // The index is taken from the angle to up: 0° gives int(6.435) = 6 and uses spriteVars[4],
        // 90° gives 3 and uses spriteVars[2], and 180° gives 0 and uses spriteVars[0].
        spriteIndex = Mathf.Clamp((int)(0.033f * (195f - Vector2.Angle(Vector2.up,givenVector))),0,6);

        if(spriteIndex == 0)
            spriteRenderer.sprite = spriteVars[0];
        else if(spriteIndex == 1 || spriteIndex == 2)
            spriteRenderer.sprite = spriteVars[1];
        else if(spriteIndex == 3)
            spriteRenderer.sprite = spriteVars[2];
        else if(spriteIndex == 4 || spriteIndex == 5)
            spriteRenderer.sprite = spriteVars[3];
        else if(spriteIndex == 6)
            spriteRenderer.sprite = spriteVars[4];
    }

    public void ExplodeShield()
    {
        if(resetQueued)
            return;

        // Turns off the grab circle and relies on the enabled box collider for the explosion hit.
        SetCollider = false;
        attack.ChangeAttackInfoLevel(3);
        attackBoxCol.enabled = true;
        EarthBurst.CreateBurst(transform.position);
        SoundManager.PlayAudioWithDistance("EarthExplosionShort", transform.position, null, 24, -1, 0.9f);
        SoundManager.PlayAudioWithDistance("EarthPebble", transform.position);
        // Passes false so the attack stays active through the 0.125-second destroy delay and the
        // box hit can land.
        Reset(false);
    }

    public void StopMovement()
    {
        movementStopped = true;

        // Every grabbed target gets the same velocity, followOffset times 15, and dragging stops
        // from then on.
        var tempVec = (Vector2) followOffset * stopMultiplier;
        for(var i=hitTargetsList.Count-1;i >=0;i--)
            hitTargetsList[i].rigidbody2D.velocity = tempVec;

        SetCollider = false;
    }

    public void Reset(bool disableAttack = true)
    {
        // The resetQueued guard keeps the debris effects and the Destroy call to a single run,
        // even though FixedUpdate keeps calling Reset.
        if(resetQueued || gameObject == null)
            return;

        resetQueued = true;
        hitTargetsList.Clear();
        hitOffsetsList.Clear();
        PoolManager.GetPoolItem<RockBurstDirectionalEffect>("RockBurstDirectionalEffect").EmitSingle(RockDebrisType.Default,4,transform.position,null,Globals.GetRotationVector(followOffset));
        PoolManager.GetPoolItem<RockDebrisEmitter>().EmitSingle(RockDebrisType.Default, 6,transform.position,RockDebrisEmitter.SmallCircleFastExplosionOverride);
        spriteRenderer.gameObject.SetActive(false);

        if(disableAttack)
            attack.gameObject.SetActive(false);

        Destroy(gameObject, 0.125f);
    }

    private void OnTargetHit(Entity givenEntity)
    {
        // Rejects targets that cannot be moved or grabbed, and targets already held, so each
        // entity is grabbed at most once.
        if( resetQueued ||
            givenEntity == null ||
            givenEntity.rigidbody2D == null ||
            hitTargetsList.Contains(givenEntity) ||
            givenEntity.health == null ||
            givenEntity.health.ignoreGrab)
            return;

        hitTargetsList.Add(givenEntity.transform.position - transform.position == Vector3.zero ? givenEntity : givenEntity);
        // Stores the offset at the time of the hit; it is converted to Vector2, so z is dropped.
        hitOffsetsList.Add(givenEntity.transform.position - transform.position);
        PoolManager.GetPoolItem<RockDebrisEmitter>().EmitSingle(RockDebrisType.Default, 2,transform.position,RockDebrisEmitter.SmallCircleFastExplosionOverride);
    }
}
