/*
 * When the holder takes actual damage and the cooldown stopwatch is not running, spawns vine traps
 * along five directions around the holder and starts a coroutine that shows the item bar disabled
 * until the stopwatch stops. Offsets are computed once into a static array shared by all
 * instances. Activate and Deactivate track whether the item is held, so the bar shows active or
 * disabled, or is removed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class RootShield : OnTakeDamageItem
{
    //data
    public static string staticID = "RootShield";
    static int spawnCount=5;
    static float innerRange=1.75f;
    static float outerRange=3.25f;
    static Vector2[] spawnOffsets;
    VineTrap currentVT;
    WaitForSeconds waitForDelay = new WaitForSeconds (0.0625f);
    ChaosQuickStopwatch cooldownStopwatch = new ChaosQuickStopwatch (20);
    bool itemHeld;

    //properties
    static Vector2[] SpawnOffsets
    {
        get
        {
            if (spawnOffsets == null)
            {
                // Three offsets per direction: the inner ring, the outer ring, and the outer point
                // mirrored through the centre.
                spawnOffsets = new Vector2[ spawnCount * 3];
                Vector2 offsetVector;
                int outerIndex;

                for (int i = 0; i < spawnCount; i++)
                {
                    // Example: direction 2 of 5 fills slots 6, 7 and 8 with its inner point, its
                    // outer point and the negated outer point.
                    offsetVector = Globals.GetCirclePositionVector (spawnCount, i);
                    outerIndex = i * 3;
                    spawnOffsets [outerIndex] = offsetVector * innerRange;
                    spawnOffsets [outerIndex + 1] = offsetVector * outerRange;
                    spawnOffsets [outerIndex + 2] = -spawnOffsets [outerIndex + 1];
                }
            }

            return spawnOffsets;
        }
    }

    //init
    public RootShield ()
    {
        ID = staticID;
        category = Category.Defense;
        activateOnActual = true;
    }

    //methods
    public override void Activate ()
    {
        base.Activate ();
        itemHeld = true;
        SetItemBarStatus ();
    }

    public override void Deactivate ()
    {
        base.Deactivate ();
        itemHeld = false;
        SetItemBarStatus ();
    }

    public override void OnTakeDamageActual (AttackInfo givenInfo, Entity givenEnt)
    {
        if (parentEntity == null || cooldownStopwatch.IsRunning)
        {
            return;
        }

        // Traps use the position at hit time, so the holder moving afterwards doesn't shift them.
        parentEntity.StartCoroutine (SpawnAllTraps (parentEntity.transform.position));
        parentEntity.StartCoroutine (StartCooldownTimer ());
    }

    IEnumerator SpawnAllTraps (Vector2 givenPosition)
    {
        // The wait comes before each group of three, so the five groups appear 0.0625 seconds
        // apart, with the first also delayed.
        for (int i = 0; i < spawnCount*3; i++)
        {
            if (i%3 == 0)
            {
                yield return waitForDelay;
            }
            CreateVineTrap (givenPosition + SpawnOffsets[i]);
        }
    }

    void CreateVineTrap (Vector2 givenPosition)
    {
        if (!Globals.CheckCircle (givenPosition, 0.25f,ChaosCollisions.layerAll))            //make sure position is valid
        {
            return;
        }

        currentVT = Globals.ChaosInst<VineTrap> (VineTrap.Prefab, null, givenPosition);
        // Each trap's attack carries this item's ID and the holder's skill category.
        currentVT.attack.SetAttackInfo (parentSkillCategory, ID, 1, false);
        currentVT.useLifeTime = true;
    }

    void SetItemBarStatus ()
    {
        if (!itemHeld)
        {
            RemoveFromItemBar ();
        }
        else if (cooldownStopwatch.IsRunning)
        {
            UpdateItemBar (ItemStatusBar.ItemState.Disabled);
        }
        else
        {
            UpdateItemBar (ItemStatusBar.ItemState.Active);
        }
    }

    IEnumerator StartCooldownTimer ()
    {
        cooldownStopwatch.IsRunning = true;
        SetItemBarStatus ();

        // Polls once per frame until IsRunning turns false, then sets the bar back to active, or
        // removes it if the item is no longer held.
        while (cooldownStopwatch.IsRunning)
        {
            yield return null;
        }

        SetItemBarStatus ();
        yield break;
    }
}
