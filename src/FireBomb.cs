/*
 * Fused bomb that attaches to an entity's hurt box and explodes when the fuse runs out.
 * SpawnFireBomb creates it and sets the target, follow offset, attack info and fuse time. Start
 * then uses fuseTime and targetTrans, so values assigned right after spawning take effect.
 * FixedUpdate plays the faster idle animation at 70% of the fuse. When the fuse ends it enables
 * the attack for one frame, spawns a small explosion and plays a sound. A dead or missing target
 * removes the bomb without an explosion.
 */
using UnityEngine;
using System;
using Chaos.AnimatorExtensions;

[RequireComponent(typeof(Attack))]
public class FireBomb : MonoBehaviour
{
    public Attack attack; 
    public FollowTransform followTransform;
    public Animator anim;
    public float fuseTime = 0.75f;
    ChaosQuickStopwatch fuseTimer;

    bool markedForDestroy;
    public Transform targetTrans;
    public Entity targetEntity;

    static GameObject _prefab;
    public static GameObject Prefab
    {
        get
        {
            if (_prefab == null)
            {
                _prefab = ChaosBundle.Get(Constants.Effects + "Fire/FireBomb.prefab");
            }
            return _prefab;
        }
    }

    void Start()
    {
        anim.Play("Idle");

        fuseTimer = new ChaosQuickStopwatch(fuseTime);
        fuseTimer.IsRunning = true;

        if (targetTrans != null)
        {
            followTransform.followTransform = targetTrans;
        }
    }

    public bool fastAnimPlayed;

    void FixedUpdate()
    {
        // Marking and destroying happen on separate FixedUpdate calls, so the bomb lives for one
        // more tick after it explodes.
        if (markedForDestroy)
        {
            Destroy(gameObject);
            return;
        }

        if (targetEntity == null || targetEntity.fsm.currentStateName.Contains("Dead"))
        {
            markedForDestroy = true;
        }
        else if (fuseTimer.IsRunning)
        {
            // fastAnimPlayed keeps IdleFast from restarting on every tick after the fuse passes
            // 70%.
            if (!fastAnimPlayed && fuseTimer.TimePercentage >= 0.7f)
            {
                fastAnimPlayed = true;
                anim.Play("IdleFast");
            }
        }
        else
        {
            markedForDestroy = true;

            if (targetTrans != null)
            {
                attack.EnableForOneFrame();
                FireExplosion.SpawnExplosion(transform.position, 0.25f, 0.5f);

                SoundManager.PlayAudioWithDistance("ImpactFire", transform.position, null, 24, -1, 1.2f);
            }
        }
    }

    public static void SpawnFireBomb(Vector3 spawnPos, string skillCategory, string skillID, Entity entity = null, float fuseTime = 1f, bool isEmpowered = false, Vector3? knockbackOverwriteVector = null)
    {
        // A null entity means nothing is spawned.
        if (entity == null)
        {
            return;
        }

        FireBomb newFireBomb = Globals.ChaosInst<FireBomb>(FireBomb.Prefab, null, spawnPos);
        newFireBomb.targetTrans = entity.hurtBoxTransform;
        // The bomb floats 0.25 units above the hurt box, or 0.5 units above it for a MovingStatue.
        newFireBomb.followTransform.followOffset = Vector3.up * 0.25f;
        if (entity is MovingStatue)
        {
            newFireBomb.followTransform.followOffset = Vector3.up * 0.5f;
        }

        // An empowered bomb attacks at level L4, and any other bomb at L3.
        newFireBomb.attack.SetAttackInfo(skillCategory, skillID, isEmpowered ? AttackLevel.L4 : AttackLevel.L3);
        if (knockbackOverwriteVector != null)
        {
            // The cast to Vector2 drops the z component of the override vector.
            newFireBomb.attack.knockbackOverwriteVector = (Vector2)knockbackOverwriteVector;
        }

        newFireBomb.fuseTime = fuseTime;
        newFireBomb.targetEntity = entity;
    }
}
