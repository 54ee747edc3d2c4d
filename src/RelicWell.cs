/*
 * Pulls item drops that enter this object's trigger toward its centre and converts each one into
 * gold. OnTriggerEnter2D registers a drop together with its starting position, a range timer and a
 * stopwatch, all keyed by the same RelicInRange value. Update then waits out a short delay, starts
 * the stopwatch and moves the drop along a smoothed path toward the well. When the drop gets close
 * enough, CollectRelic disables it, drops a share of its price as gold and raises
 * collectRelicEventHandler. Update queues finished entries in itemsToRemove and takes them out of
 * the list and both dictionaries only after the loop, so indexes stay valid during iteration.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Chaos.ArrayExtensions;
using Chaos.ListExtensions;

public class RelicWell : MonoBehaviour
{
    private static GameObject prefab;
    /// <summary>
    /// Keyed by a struct, so lookups match on the item and startPos field values rather than on a
    /// reference.
    /// </summary>
    private Dictionary<RelicInRange, ChaosQuickStopwatch> relicTimers;
    private Dictionary<RelicInRange, float> relicRangeDuration;
    private List<RelicInRange> itemsInRange;
    private List<RelicInRange> itemsToRemove;
    private const float attractDelay = 0.5f;
    private const float attractTime = 1f;
    private Vector2 lootDropLocation;
    private int goldValue;
    /// <summary>
    /// Fraction of the item's price paid out as gold; for example, a price of 26 gives
    /// CeilToInt(10.4) = 11.
    /// </summary>
    private float costModifier = 0.4f;
    public CollectRelicEventHandler collectRelicEventHandler;
    /// <summary>
    /// Receives the item's full looked-up price, not the reduced gold amount that is dropped.
    /// </summary>
    public delegate void CollectRelicEventHandler(int givenCost);

    public static GameObject Prefab
    {
        get
        {
            if(null == prefab)
                prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/RelicWell.prefab");
            return prefab;
        }
    }

    private void Start()
    {
        lootDropLocation = transform.position;
        itemsInRange = new List<RelicInRange>(20);
        itemsToRemove = new List<RelicInRange>(20);
        relicTimers = new Dictionary<RelicInRange, ChaosQuickStopwatch>(20);
        relicRangeDuration = new Dictionary<RelicInRange, float>(20);
    }

    public void Update()
    {
        if(0 == itemsInRange.Count)
            return;

        itemsInRange.RemoveNullValues();

        for(var i=0; i < itemsInRange.Count; i++)
        {
            var itemInRange = itemsInRange[i];
            if(null == itemInRange.item)
            {
                itemsToRemove.Add(itemInRange);
                continue;
            }

            // For the first 0.5 seconds in range the drop is only timed, not moved.
            if(relicRangeDuration[itemInRange] < attractDelay)
            {
                relicRangeDuration[itemInRange] += Time.deltaTime;
                continue;
            }

            // Starting the stopwatch uses up one frame, so movement begins on the following
            // update.
            if(!relicTimers[itemInRange].IsRunning)
            {
                relicTimers[itemInRange].IsRunning = true;
                continue;
            }

            // A drop within 1 unit of the well is collected instead of moved this frame.
            if(Vector2.Distance(itemInRange.item.transform.position, transform.position) <= attractTime)
            {
                CollectRelic(itemInRange.item);
                itemsToRemove.Add(itemInRange);
            }
            else
            {
                // Interpolates from the recorded entry position rather than the current one, so
                // the path follows a fixed line over the 1-second stopwatch.
                itemsInRange[i].item.rigidbody2D.MovePosition(Vector2.Lerp(itemsInRange[i].startPos, transform.position, Globals.GetSmoothLerpValue(relicTimers[itemInRange].TimePercentage)));
            }
            relicRangeDuration[itemInRange] += Time.deltaTime;
        }

        if(0 < itemsToRemove.Count)
        {
            for(var i=0;i<itemsToRemove.Count;i++)
            {
                itemsInRange.Remove(itemsToRemove[i]);
                relicRangeDuration.Remove(itemsToRemove[i]);
                relicTimers.Remove(itemsToRemove[i]);
            }
            itemsToRemove.Clear();
        }
    }

    public void OnTriggerEnter2D(Collider2D col)
    {
        // Only a child collider named "ItemHitBox" counts, and its parent must carry the ItemDrop.
        if(col.name != "ItemHitBox" || null == col.transform.parent)
            return;

        var item = col.transform.parent.GetComponent<ItemDrop>();
        if(null == item)
            return;

        var relicInRange = new RelicInRange();
        relicInRange.item = item;
        relicInRange.startPos = item.transform.position;
        itemsInRange.Add(relicInRange);
        relicRangeDuration[relicInRange] = 0;
        relicTimers[relicInRange] = new ChaosQuickStopwatch(attractTime);
    }

    private void CollectRelic(ItemDrop givenID)
    {
        // Does nothing for a missing drop or one with an empty itemID, so no gold, sound or event
        // is produced.
        if(null == givenID || givenID.itemID == String.Empty)
            return;

        goldValue = LootManager.GetPrice(givenID.itemID);
        // Gold appears at the well position cached in Start, not at the drop's position.
        LootManager.DropGold(lootDropLocation, Mathf.CeilToInt(goldValue * costModifier) );

        SoundManager.PlayAudio("MenuBuy");
        givenID.Disable();
        RunData.miscCollectorRoomFound = true;

        if(null != collectRelicEventHandler)
            collectRelicEventHandler.Invoke(goldValue);
    }

    public struct RelicInRange
    {
        public ItemDrop item;
        public Vector2 startPos;
    }
}
