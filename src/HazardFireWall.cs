/*
 * Spawns a travelling fire wall from the hazard's position along attackVector. Windup normalizes
 * attackVector, sets calcVector half a unit along it from spawnVector, moves the windup emitter
 * there and starts a burn loop. Activation stops both and creates a FireWall at calcVector,
 * configured from the wave fields. OnActivated reads calcVector, so it depends on a windup having
 * set it first.
 */
using UnityEngine;

public class HazardFireWall : Hazard
{
    private FireWall currentFW;
    public Vector2 spawnVector;
    public Vector2 attackVector;
    private Vector2 calcVector;
    private ParticleSystem windupEmitter;
    private AudioSource burnAudio;
    public int waveCount = 10;
    public float waveDuration = 1f;
    public float waveSpacing = 0.75f;

    public override void Awake()
    {
        base.Awake();
        windupEmitter = transform.Find("WindupEmitter").GetComponent<ParticleSystem>();
    }

    public override void Start()
    {
        base.Start();
        // Start overwrites spawnVector with the current position, dropping z, so any inspector
        // value is replaced.
        spawnVector = transform.position;
    }

    public override void OnDeactivated()
    {
        windupEmitter.Stop();
        SetAudioStatus(false, false);
    }

    public override void OnWindup()
    {
        // Normalizes in place: (3,4) becomes (0.6,0.8), giving calcVector = spawnVector +
        // (0.3,0.4). A zero vector stays zero, leaving calcVector at spawnVector.
        attackVector.Normalize();
        calcVector = spawnVector + (attackVector * 0.5f);
        windupEmitter.transform.position = calcVector;
        windupEmitter.Play();
        SetAudioStatus(true, false);
    }

    public override void OnActivated()
    {
        windupEmitter.Stop();
        SetAudioStatus(false, false);
        currentFW = Globals.ChaosInst<FireWall>(FireWall.Prefab, transform, calcVector);
        // waveCount is used both as the pool size and as the maximum wave count.
        currentFW.wavePoolSize = waveCount;
        currentFW.maxWaveCount = waveCount;
        currentFW.spacing = waveSpacing;
        currentFW.destroyDelay = waveDuration;
        currentFW.moveVector = attackVector;
        currentFW.spawnRate = 0.025f;
        currentFW.SetSkillData(Hazard.hazardSkillCategory, skillID, -1);
        currentFW.spawnWaveThroughStopLayermask = true;
        // A layer mask of 0 selects no layers.
        currentFW.stopLayerMask = 0;
        currentFW.ignoreWaveCollisions = true;
    }

    private void SetAudioStatus(bool givenStatus = false, bool isWarmup = false)
    {
        if (burnAudio != null)
        {
            burnAudio.Stop();
            burnAudio = null;
        }
        if (givenStatus)
        {
            burnAudio = SoundManager.PlayIfNotPlaying("FireWallLoop", burnAudio, transform, false);
        }
    }
}
