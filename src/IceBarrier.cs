/*
 * Ice shell that stays on followTrans. It plays "Form" with an icicle effect for formTime seconds,
 * then switches to "Idle". followTrans must be set before Start. If it is missing then, or turns
 * null later, the barrier breaks. DestroyBarrier stops the effect, plays "Break", emits shards and
 * sound, and stops further updates.
 */
using UnityEngine;
using Chaos;

public class IceBarrier : MonoBehaviour
{
    private static GameObject prefab;
    public static GameObject Prefab
    {
        get
        {
            if (prefab == null) { prefab = ChaosBundle.Get("Assets/Prefabs/EnemySkills/IceBarrier.prefab"); }
            return prefab;
        }
    }

    private Animator anim;
    [HideInInspector]
    public Transform followTrans;
    [HideInInspector]
    public float formTime = 1f;
    private int formStopwatchID;

    private bool finishedForming;
    private bool destroyQueued;
    private IcicleFormEffect icicleFormEffect;

    private void Awake()
    {
        anim = GetComponent<Animator>();
    }

    private void Start()
    {
        if (followTrans == null) { DestroyBarrier(); return; }
        anim.Play("Form", -1, 0f);

        icicleFormEffect = PoolManager.GetPoolItem<IcicleFormEffect>();
        icicleFormEffect.FollowTransform(followTrans);
        icicleFormEffect.Play(10);

        formStopwatchID = ChaosStopwatch.Begin(formTime);
        finishedForming = false;
    }

    private void Update()
    {
        if (destroyQueued) { return; }
        // finishedForming makes the switch to Idle happen only once.
        if (!finishedForming && ChaosStopwatch.Check(formStopwatchID))
        {
            finishedForming = true;
            anim.Play("Idle");
            icicleFormEffect.Stop();
        }
    }

    private void LateUpdate()
    {
        if (destroyQueued) { return; }
        // Unity's null check is also true when the followed object has been destroyed, so the
        // barrier breaks as soon as its target is gone.
        if (followTrans == null) { DestroyBarrier(); return; }
        transform.position = followTrans.position;
    }

    public void DestroyBarrier()
    {
        destroyQueued = true;
        if (icicleFormEffect != null) { icicleFormEffect.Stop(); }
        anim.Play("Break", -1, 0f);
        PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(30, transform.position);
        SoundManager.PlayAudioWithDistance("Shatter", transform.position);
    }
}
