/*
 * Spawns a row of enemy casting circles ahead of a wave attack and ties each circle to one wave.
 * Start spreads the spawn time evenly over the circles and starts a repeating stopwatch.
 * FixedUpdate places one circle per tick along moveVector, spacing apart, until the stopwatch
 * reports Done. ActivateWave resets the circle that matches wavesElapsed and may mirror the
 * strike, and DestroyWave resets and drops whatever circles remain.
 */
using System.Collections.Generic;
using UnityEngine;

public class LanceWave : Wave
{
    public int paletteIndex = 0;

    private int castStopwatchID;
    private float castInterval;

    /// <summary>
    /// Circles are kept in spawn order, so index n belongs to wave n; ActivateWave looks them up by
    /// wavesElapsed.
    /// </summary>
    private List<CastingCircle> ccList = new List<CastingCircle>();

    private Vector2 castVector;
    private bool castCompleted;
    private int castCounter;

    private static GameObject prefab;
    public static GameObject Prefab
    {
        get
        {
            if (prefab != null)
            {
                return prefab;
            }

            return prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/LanceWave.prefab");
        }
    }

    public override void Awake()
    {
        base.Awake();

        // Extra
        this.stopLayerMask = ChaosCollisions.layerAllWall;
    }

    public override void Start()
    {
        base.Start();

        // Palette 0 leaves the pooled strikes as they are; any other value is pushed to every
        // strike's LanceStrike.
        if (this.paletteIndex != 0)
        {
            for (int i = 0; i < this.wavePoolSize; i++)
            {
                this.wavePoolTrans[i].GetComponent<LanceStrike>().SetPaletteIndex(this.paletteIndex);
            }
        }

        // Spreads the whole spawn time over all circles, e.g. initSpawnRate 2 and maxWaveCount 4
        // give a circle every 0.5.
        this.castInterval = this.initSpawnRate / (float)this.maxWaveCount;
        this.castStopwatchID = ChaosStopwatch.Begin(0, true, this.castInterval, this.maxWaveCount);
        this.castVector = this.moveVector * this.spacing;
        this.castCounter = 0;
    }

    public override void FixedUpdate()
    {
        base.FixedUpdate();

        if (!this.castCompleted)
        {
            switch (ChaosStopwatch.CheckInterval(this.castStopwatchID, true))
            {
                case StopwatchState.Running:
                {
                    break;
                }

                case StopwatchState.Ready:
                {
                    // Circle n sits at origin + n * castVector, so with spacing 3 along (1, 0) the
                    // circles land 0, 3 and 6 units from the origin.
                    this.ccList.Add(CastingCirclePool.Spawn(
                        "Draw",
                        this.origin + this.castVector * this.castCounter,
                        true,
                        this.gameObject,
                        false,
                        false,
                        0,
                        1.5f,
                        0,
                        CastingCircle.enemyColor,
                        this.castInterval));

                    this.castCounter++;
                    break;
                }

                case StopwatchState.Done:
                {
                    this.castCompleted = true;
                    break;
                }
            }
        }
    }

    public override void ActivateWave()
    {
        // The count and null checks cover a wave that fires before its circle exists or after that
        // circle was removed.
        if (this.ccList.Count > this.wavesElapsed
            && this.ccList[this.wavesElapsed] != null)
        {
            this.ccList[this.wavesElapsed].Reset();
        }

        base.ActivateWave();

        // Flip at random
        if (Globals.RandBool)
        {
            // Mirrors the pooled strike at waveCount on the x axis about half the time.
            this.wavePoolTrans[this.waveCount].localScale = new Vector3(-1, 1, 1);
        }
    }

    public override void DestroyWave()
    {
        base.DestroyWave();

        for (int i = 0; i < this.ccList.Count; i++)
        {
            if (this.ccList[i] != null)
            {
                this.ccList[i].Reset();
            }
        }

        // Clearing after the resets keeps later ActivateWave calls from reaching circles that were
        // already reset.
        this.ccList.Clear();
    }
}
