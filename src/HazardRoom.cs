/*
 * Groups a room's child hazards with the triggers that arm them. Start collects each active child
 * Hazard by activation type and disables it, and HazardTrigger objects add themselves through
 * AddTrigger. HazardTriggered toggles: the first call initializes every hazard; the next disables
 * every hazard and trigger and sets shutdown. After that, calls are ignored unless
 * overrideShutdown is true.
 */
using UnityEngine;
using System.Collections.Generic;

public class HazardRoom : MonoBehaviour
{
    private bool isActivated;
    private bool shutdown;
    private List<HazardTrigger> triggerList = new List<HazardTrigger>();
    private Dictionary<Hazard.ActivationType, List<Hazard>> hazardDict = new Dictionary<Hazard.ActivationType, List<Hazard>>();

    private void Start()
    {
        // Without includeInactive, GetComponentsInChildren returns only active hazards, including
        // any on this object.
        foreach (Hazard hazard in GetComponentsInChildren<Hazard>())
        {
            if (!hazardDict.ContainsKey(hazard.activationType))
            {
                hazardDict[hazard.activationType] = new List<Hazard>();
            }
            hazardDict[hazard.activationType].Add(hazard);
            hazard.Disable();
        }
    }

    public void AddTrigger(HazardTrigger givenTrigger)
    {
        triggerList.Add(givenTrigger);
    }

    public void HazardTriggered(bool overrideShutdown = false)
    {
        if (shutdown && !overrideShutdown)
        {
            return;
        }
        if (isActivated)
        {
            shutdown = true;
            foreach (List<Hazard> hazardList in hazardDict.Values)
            {
                foreach (Hazard hazard in hazardList)
                {
                    if (hazard != null)
                    {
                        hazard.Disable();
                    }
                }
            }
            foreach (HazardTrigger ht in triggerList)
            {
                if (ht != null)
                {
                    ht.Disable();
                }
            }
        }
        else
        {
            foreach (KeyValuePair<Hazard.ActivationType, List<Hazard>> kvp in hazardDict)
            {
                foreach (Hazard hazard in kvp.Value)
                {
                    if (hazard != null)
                    {
                        // Each hazard's type is written back from its key. Because hazards were
                        // grouped by their own type in Start, this restores that type if it has
                        // changed since.
                        hazard.activationType = kvp.Key;
                        hazard.Initialize();
                    }
                }
            }
        }
        // After the disabling branch isActivated becomes false, so a later call with
        // overrideShutdown initializes the hazards again.
        isActivated = !isActivated;
    }

    public void ForceShutdown()
    {
        // Forcing isActivated true and shutdown false sends the call into the disabling branch
        // whatever the current state.
        isActivated = true;
        shutdown = false;
        HazardTriggered(false);
    }
}
