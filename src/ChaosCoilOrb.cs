/*
 * Charges for targetTime seconds while showing an aim line, then spawns a MortalCoil along
 * targetVector and destroys itself once that coil is gone. Update passes through three states:
 * waiting on the stopwatch, holding while currentMC is alive, and cleanup. Start and
 * CreateMortalCoil read targetVector, skillCategory, skillID, parentObject and
 * chaosCoilHitHandlers, so callers must set them right after spawning. StopCoil ends both objects
 * early.
 */
using System;
using UnityEngine;

public class ChaosCoilOrb : MonoBehaviour
{
    [HideInInspector]
    public float targetTime = 1;
    private static GameObject prefab = null;
    public static GameObject Prefab { get { return prefab == null ? prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/ChaosCoilOrb.prefab") : prefab; } }
    public string skillCategory;
    public string skillID;
    private Transform spriteTrans;
    private TargetLine targetLine;
    [HideInInspector]
    public Vector2 targetVector;
    private int targetStopwatchID = -1;
    private float attackDiameter = 1;
    private float attackRange = 24;
    [HideInInspector]
    public GameObject parentObject;
    public Vector2 lineStartPos;
    private Vector2 lineEndPos;
    private float lineLength;
    public MortalCoil currentMC;
    private bool coilCreated = false;
    private bool destroyQueued = false;
    /// <summary>
    /// These handlers are added to the coil's attackBox once, when the coil is created. Handlers
    /// assigned after the charge time has passed never reach the coil.
    /// </summary>
    public Attack.EntityCollisionEventHandler chaosCoilHitHandlers;

    private void Awake()
    {
        spriteTrans = transform.Find("Sprite");
        targetLine = transform.Find("TargetLine").GetComponent<TargetLine>();
    }
    private void Start()
    {
        targetStopwatchID = ChaosStopwatch.Begin(targetTime);

        targetLine.aimVector = targetVector;
        targetLine.IsVisible(true);
        // This point is captured once here, and CreateMortalCoil instantiates the coil at it.
        lineStartPos = spriteTrans.position;

        //Create Particle Effects
        PoolManager.GetPoolItem<ParticleEffect>("ChaosLightningBurst").Emit(4, lineStartPos);
        SoundManager.PlayAudioWithDistance("ChaosLightningCrackle", lineStartPos, null, 24, -1, UnityEngine.Random.Range(0.8f, 1.2f));
        PoolManager.GetPoolItem<ParticleEffect>("ChaosBlobChargeEffect").Play(20, lineStartPos, null, targetTime * 0.3f, null, default, 0.15f);
    }
    private void Update()
    {
        

        // coilCreated is set before the coil is built, so the coil is created only once.
        if (!coilCreated)
        {
            if (ChaosStopwatch.Check(targetStopwatchID))
            {
                coilCreated = true;
                CreateMortalCoil();
                targetLine.IsVisible(false);
            }
            return;
        }
        else if (currentMC != null)
        {
            // Once the coil object is destroyed, Unity's overloaded null check makes currentMC
            // equal null, and the next line cleans up.
            return;
        }
        CleanUpObjects();
    }

    private void CreateMortalCoil()
    {
        currentMC = Globals.ChaosInst(MortalCoil.Prefab, transform, lineStartPos).GetComponent<MortalCoil>();
        // If there is no parentObject, the orb's own transform is passed as the owner.
        currentMC.Initialize(spriteTrans.position, targetVector, skillCategory, skillID, true, parentObject == null ? transform : parentObject.transform, attackRange);
        currentMC.returningSnapDistance = 0.5f;
        currentMC.goThroughWalls = true;
        currentMC.delayStopwatchTime = 0.3f;
        currentMC.attackBox.entityCollisionEventHandlers += chaosCoilHitHandlers;
    }

    private void CleanUpObjects()
    {
        if (destroyQueued)
        {
            return;
        }
        // destroyQueued prevents a second Destroy request when both StopCoil and Update reach this
        // point.
        destroyQueued = true;
        Destroy(gameObject);
    }
    public void StopCoil()
    {
        if (currentMC != null)
        {
            Destroy(currentMC.gameObject);
        }
        CleanUpObjects();
    }
}
