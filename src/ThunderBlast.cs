/*
 * Fires one delayed lightning blast: Start begins a delay stopwatch, and on the first FixedUpdate
 * after it elapses the object spawns a strike and a burst, plays thunder, shakes the camera and
 * destroys itself a quarter second later. SetSkillData must be called before the delay ends, or
 * the burst uses an empty category and ID at level 1.
 */
using Chaos;
using UnityEngine;

public class ThunderBlast : MonoBehaviour
{
    public static GameObject Prefab { get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/ThunderBlast.prefab")); } }
    private static GameObject prefab;

    public float delayTime = 1;
    private int delayStopwatchID;
    /// <summary>
    /// Keeps the blast from firing again during the 0.25 second wait before destruction.
    /// </summary>
    private bool destroyQueued = false;
    private float destroyDelay = 0.25f;

    private string skillCategory = string.Empty;
    private string skillID = string.Empty;
    private int skillLevel = 1;

    private float atkRadius = 4f;

    private Vector2 atkPosition;

    public ParticleSystem lightPartSys;

    // Use this for initialization
    void Start()
    {
        delayStopwatchID = ChaosStopwatch.Begin(delayTime);
    }

    void FixedUpdate()
    {
        if (destroyQueued || !ChaosStopwatch.Check(delayStopwatchID))
            return;

        destroyQueued = true;
        atkPosition = transform.position;

        Globals.ChaosInst<LightningStrike>(LightningStrike.Prefab, null, atkPosition);
        // The burst uses the stored skill data and the fixed 4 unit radius.
        LightningBurst.CreateBurst(atkPosition, skillCategory, skillID, skillLevel, atkRadius);

        SoundManager.PlayAudioWithDistance("ThunderClap", transform.position);
        CameraController.ShakeCamera(1f);

        if (lightPartSys != null)
            lightPartSys.Stop();

        if (gameObject != null)
            Destroy(gameObject, destroyDelay);
    }

    public void SetSkillData(string givenCategory, string givenID, int givenLevel)
    {
        skillCategory = givenCategory;
        skillID = givenID;
        skillLevel = givenLevel;
    }
}
