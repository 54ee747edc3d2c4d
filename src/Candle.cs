/*
 * A destructible candle whose damage handler blows it out or relights it instead of breaking it.
 * Awake picks one of two animation variants and starts the lit loop. Start registers the damage
 * handler.
 */
using System;
using UnityEngine;

public class Candle : Destructible
{
    static string[] idleAnimNames = { "Idle0", "Idle1" };
    static string[] offAnimNames = { "Off0", "Off1" };
    ParticleSystem debrisEmitter;
	/// <summary>
	/// Index 0 or 1. It keeps the idle and off animations from the same variant paired.
	/// </summary>
	int animIndex;
    bool off;

    public Candle() { }

    public override void Awake()
    {
        base.Awake();
        animIndex = UnityEngine.Random.Range(0, 2);
        Light();
        if (health != null)
        {
            health.deathProof.SetInitialBaseValue(true);
        }
    }

    public override void Start()
    {
        base.Start();
        if (health != null)
        {
            health.takeDamageEventHandlers += new Health.OnTakeDamageHandler(TakeDamageEventHandler);
        }
    }

    public void Light()
    {
        // Starting at a random normalized time keeps nearby candles from flickering in sync.
        anim.Play(idleAnimNames[animIndex], -1, UnityEngine.Random.Range(0, 1f));
    }

    public void BlowOut()
    {
        anim.Play(offAnimNames[animIndex]);
        PoolManager.GetPoolItem<ParticleEffect>("SmokeSmallEmitter").Emit(3, transform.position + Vector3.up);
    }

    /// <summary>
    /// Left empty so the base class trigger handling does nothing for candles.
    /// </summary>
    public override void OnTriggerEnter2D(Collider2D col)
    {
    }

    public void TakeDamageEventHandler(AttackInfo givenAtkInfo, Entity attackEntity = null)
    {
        // Trace: lit and a Wind hit → early return, still lit. Lit and any other hit, or null info
        // → blown out. Already off and a Wind hit → relit. Off and any other hit → no change.
        if (!off)
        {
            if (givenAtkInfo != null && givenAtkInfo.elementType == ElementType.Wind)
            {
                return;
            }
            off = true;
            BlowOut();
        }
        if (givenAtkInfo != null && givenAtkInfo.elementType == ElementType.Wind)
        {
            Light();
            off = false;
            return;
        }
    }
}
