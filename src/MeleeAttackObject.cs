/*
 * Base for short-lived melee attack objects. Awake finds the optional AttackBox child with its
 * Attack, collider and NegateProjectiles components plus an optional Sprite, and subscribes
 * CheckCollision to the Attack's collision event. Start plays audioID if set, Update calls
 * EndAttack once the animation passes endAnimTime or the lifetime stopwatch expires, and EndAttack
 * destroys the object. The subclasses shown override these steps, calling base for Awake, Start
 * and Update.
 */
using UnityEngine;

using Chaos;
using Chaos.AnimatorExtensions;

public class MeleeAttackObject : MonoBehaviour
{
    [HideInInspector]
    public Animator anim;
    [HideInInspector]
    public Attack attackScript;
    [HideInInspector]
    public BoxCollider2D attackCollider;
    [HideInInspector]
    public SpriteRenderer attackSprite;
    [HideInInspector]
    public Vector3 attackVector;
    [HideInInspector]
    public NegateProjectiles negateScript;

    private Vector3 spriteScale;
    public bool useAnimTime = false;
    public bool useLifeTime = false;
    public float endAnimTime = 1f;
    public float lifeTime = 1f;
    private int lifeTimeStopwatchID;
    [HideInInspector]
    public bool collisionOccurred;
    public string audioID = string.Empty;

    public virtual void Awake()
    {
        anim = GetComponent<Animator>();
        if (transform.Find("AttackBox") != null)
        {
            attackScript = transform.Find("AttackBox").GetComponent<Attack>();
            // Removing before adding means repeated Awake calls do not stack duplicate
            // subscriptions.
            attackScript.attackCollisionEventHandlers -= CheckCollision;
            attackScript.attackCollisionEventHandlers += CheckCollision;
            attackCollider = attackScript.gameObject.GetComponent<BoxCollider2D>();
            negateScript = attackScript.transform.GetComponent<NegateProjectiles>();

            if (transform.Find("Sprite") != null)
            {
                attackSprite = transform.Find("Sprite").GetComponent<SpriteRenderer>();
            }
        }
        // useLifeTime must already be true when Awake runs, for example on the prefab, for the
        // lifetime clock to start.
        if (useLifeTime) lifeTimeStopwatchID = ChaosStopwatch.Begin(lifeTime);
        collisionOccurred = false;
    }

    public virtual void Start() { if (audioID != string.Empty) SoundManager.PlayAudioWithDistance(audioID, transform.position, null, 24f, -1f, SoundManager.StandardPitchRange); }

    public virtual void Update()
    {
        if ((useAnimTime && anim.AnimPlayed(endAnimTime)) || (useLifeTime && ChaosStopwatch.Check(lifeTimeStopwatchID)))
        {
            EndAttack();
            return;
        }
    }

    public virtual void EndAttack()
    {
        if (gameObject != null) Destroy(gameObject);
    }

    public virtual void CheckCollision(Collider2D col)
    {
        // Only the first collision flips the flag; later ones return early.
        if (collisionOccurred) return;
        collisionOccurred = true;
    }
}
