/*
 * Runs a Wave that grows one long box attack behind its advancing head and re-arms the box on a
 * fixed interval, so targets standing in it are hit repeatedly. Each ActivateWave stretches the
 * box and spawns vine and debris effects. OnDestroy stops the churning audio and any vine effects
 * still held.
 */
using UnityEngine;

public class ChurningEarth : Wave
{
    private static GameObject prefab = null;
    public static GameObject Prefab { get { return prefab == null ? prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/ChurningEarth.prefab") : prefab; } }
    [HideInInspector]
    public Attack attack;
    private BoxCollider2D attackCollider;
    private Vector2 attackColModVector;
    private int flipStopwatchID = -1;
    [HideInInspector]
    public int hitCount = 24;
    [HideInInspector]
    public float hitInterval = 0.25f;
    private float crackFadeTime;
    private AudioSource churningAudio;
    private ParticleEffect[] vineEffects;

    public override void Awake()
    {
        base.Awake();
        attack = transform.Find("AttackBox").GetComponent<Attack>();
        attackCollider = attack.transform.GetComponent<BoxCollider2D>();
    }
    public override void Start()
    {
        base.Start();
        // ActivateWave indexes this array with waveCount, so a waveCount at or above maxWaveCount
        // would fall outside it.
        vineEffects = new ParticleEffect[maxWaveCount];
        // With the defaults, 24 intervals of 0.25 seconds give 6 seconds of repeated hits.
        flipStopwatchID = ChaosStopwatch.Begin(0, true, hitInterval, hitCount);
        churningAudio = SoundManager.PlayAudioWithDistance("ChurningEarth", null, transform);
        attack.SetAttackInfo(waveSkillCategory, waveSkillID);
        crackFadeTime = (hitCount * hitInterval) - 0.25f;
        for (int i = 0; i < wavePoolSize; i++)
        {
            wavePoolTrans[i].localEulerAngles = new Vector3(-130, 0, 0);
        }
    }
    public override void Update()
    {
        base.Update();
        switch (ChaosStopwatch.CheckInterval(flipStopwatchID, true))
        {
            case StopwatchState.Running:
                break;
            case StopwatchState.Ready:
                FlipAttackCollider();
                break;
            case StopwatchState.Done:
                break;
        }
    }
    public override void ActivateWave()
    {
        base.ActivateWave();
        // base.ActivateWave runs first. If the wave has hit a stop layer, is queued for
        // destruction or has stopped spawning, no effects are spawned and the box keeps its last
        // size.
        if (layerMaskHit || destroyQueued || stopSpawning)
        {
            return;
        }
        vineEffects[waveCount] = PoolManager.GetPoolItem<ParticleEffect>("VineArc");
        vineEffects[waveCount].Emit(3, activationPosition, ParticleEffectOverrides.StartLifeTime0p5);
        PoolManager.GetPoolItem<RockDebrisEmitter>().Emit(2, activationPosition, RockDebrisEmitter.FloorExplosionOverrideShort);
        // The box length follows the distance covered. With wavesElapsed 3 and spacing 1, the size
        // is (1.5, 3.5) and the offset is (0, 2), covering local y 0.25 to 3.75, before the box is
        // turned toward moveVector.
        attackCollider.size = new Vector2(1.5f, ((wavesElapsed * spacing) + 0.5f));
        attackCollider.offset = new Vector2(0, ((wavesElapsed * spacing) * 0.5f) + 0.5f);
        attackCollider.transform.localEulerAngles = Globals.GetRotationVector(moveVector);

        vineEffects[waveCount].Play(8, activationPosition);

        CameraController.ShakeCamera(0.25f);
    }
    public void FlipAttackCollider()
    {
        // Turning the collider off and on resets its contacts, so entities already inside can
        // register a fresh hit.
        attackCollider.enabled = false;
        attackCollider.enabled = true;
    }
    private void OnDestroy()
    {
        if (churningAudio != null && churningAudio.isPlaying)
        {
            churningAudio.Stop();
        }
        if (vineEffects == null)
        {
            return;
        }
        for (int i = 0; i < vineEffects.Length; i++)
        {
            if (vineEffects[i] != null)
            {
                vineEffects[i].Stop();
            }
        }
    }
}
