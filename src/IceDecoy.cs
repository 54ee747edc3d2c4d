/*
 * A timed ice decoy entity run by an FSM that enters Form straight away and falls back to the
 * default Idle state when the Form animation ends. Once duration seconds have passed after Start,
 * Update plays "Fade" with break particles and sound, a single time. When parentGroup is set, it
 * holds the live decoys: Start adds this object and DeadState removes it. On death, the decoy's
 * attack moves to the last hit's position if that point is within maxRange.
 */
using UnityEngine;
using Chaos;
using Chaos.AnimatorExtensions;
using System.Collections.Generic;

public class IceDecoy : Entity
{
    private static GameObject prefab;
    public static GameObject Prefab
    {
        get
        {
            if (prefab == null) { prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/IceDecoy.prefab"); }
            return prefab;
        }
    }

    //Properties
    private float maxRange = 3.5f;
    public float duration;

    //Components
    [HideInInspector]
    public Transform shadowTrans;
    [HideInInspector]
    public Material spriteMat;
    [HideInInspector]
    public List<GameObject> parentGroup;
    [HideInInspector]
    public Light light;

    //Attributes
    private int durationStopwatchID;
    private bool fadeQueued;

    public override void Awake()
    {
        // spriteRenderer is assigned before InitFSM, which reads its material.
        spriteRenderer = transform.Find("Sprite").GetComponent<SpriteRenderer>();
        shadowTrans = transform.Find("Shadow");
        light = transform.Find("Light").GetComponent<Light>();

        base.Awake();
        InitFSM();
    }

    private void InitFSM()
    {
        fsm = new FSM();
        fsm.defaultStateName = "Idle";
        fsm.AddState(new FormState("Form", fsm, this));
        fsm.AddState(new IdleState("Idle", fsm, this));
        fsm.AddState(new DeadState("Dead", fsm, this));
        fsm.AddState(new FallState("Fall", fsm, this));
        // spriteMat is assigned before the switch to Form, because FormState.OnEnter writes to it.
        spriteMat = spriteRenderer.material;
        fsm.ChangeState("Form");
    }

    public override void Start()
    {
        base.Start();
        // The timer starts in Start, so duration must be set before the first frame.
        durationStopwatchID = ChaosStopwatch.Begin(duration);
        if (parentGroup != null) { parentGroup.Add(gameObject); }
        SoundManager.PlayAudioWithDistance("IceFormQuick", transform.position);
    }

    public override void Update()
    {
        base.Update();

        // fadeQueued makes the fade, its sound and its particles run only once.
        if (!fadeQueued && ChaosStopwatch.Check(durationStopwatchID))
        {
            fadeQueued = true;
            anim.Play("Fade");

            SoundManager.PlayAudioWithDistance("IceBreak", transform.position, overridePitch: SoundManager.StandardPitchRange);
            ParticleEffect effect = PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect");
            // Four particles are emitted one unit below the hurt box and two at the hurt box
            // itself.
            effect.Emit(4, hurtBoxTransform.position - Vector3.up, overrides: ParticleEffectOverrides.StartSpeed1p5);
            effect.Emit(2, hurtBoxTransform.position, overrides: ParticleEffectOverrides.StartSpeed1);
        }
    }

    public class FormState : State<IceDecoy>
    {
        public FormState(string stateName, FSM parentFSM, IceDecoy parentEntity)
            : base(stateName, parentFSM, parentEntity)
        {

        }

        public override void OnEnter()
        {
            parent.anim.Play("Form", -1, 0f);
            parent.spriteMat.SetColor("_FlashColor", Color.white);
        }

        public override void Update()
        {
            if (parent.anim.AnimPlayed(1f))
            {
                fsm.ChangeState(fsm.defaultStateName);
                return;
            }

            // GetAnimTime()*2-1 maps 0.5 to 0 and 1 to 1, so _FlashAmount drops from 1 to 0 over
            // the second half; for example, 0.75 gives 0.5.
            if (parent.anim.AnimPlayed(0.5f))
            {
                parent.spriteMat.SetFloat("_FlashAmount",
                    Mathf.Lerp(1f, 0f, parent.anim.GetAnimTime() * 2f - 1f));
            }
        }
    }

    public class IdleState : State<IceDecoy>
    {
        public IdleState(string stateName, FSM parentFSM, IceDecoy parentEntity)
            : base(stateName, parentFSM, parentEntity)
        {

        }

        public override void OnEnter()
        {
            parent.anim.Play("Idle");
        }
    }

    public class DeadState : State<IceDecoy>
    {
        public DeadState(string stateName, FSM parentFSM, IceDecoy parentEntity)
            : base(stateName, parentFSM, parentEntity)
        {

        }

        public override void OnEnter()
        {
            // The attack moves only when the last hit landed within 3.5 units; otherwise it stays
            // where it is.
            if (Vector2.Distance(parent.transform.position, parent.health.lastAttack.attackVec) < parent.maxRange)
            { parent.attack.transform.position = parent.health.lastAttack.attackVec; }
            SoundManager.PlayAudioWithDistance("IceBlast", parent.transform.position);
            PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(50, parent.hurtBoxTransform.position);
            parent.anim.Play("Dead");
            // The decoy leaves the group as soon as it dies, not when its object is destroyed.
            if (parent.parentGroup != null)
            { parent.parentGroup.Remove(parent.gameObject); }
        }
    }
}
