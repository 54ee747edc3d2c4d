/*
 * Holds at most one DoTEffect per ID for an entity. Update ticks each effect and drops it when its
 * Update reports completion, and Add merges a repeated ID into the existing effect.
 */
using System.Collections.Generic;

public class DoTManager
{
    private Entity entity;

    public Dictionary<string, DoTEffect> dotDict;
    private List<string> dotIDList;

    public int ActiveDotCount
    { get { return dotDict.Values.Count; } }

    public DoTManager(Entity newEntity)
    {
        dotDict = new Dictionary<string, DoTEffect>();
        dotIDList = new List<string>();
        entity = newEntity;
    }

    public void Update()
    {
        if (dotDict.Count == 0) return;

        // Keys are copied into a reusable list, so entries can be removed without changing the
        // dictionary while it is being enumerated.
        dotIDList.AddRange(dotDict.Keys);
        for (int i = dotIDList.Count - 1; i >= 0; i--)
        {
            if (!HasDoT(dotIDList[i]) || GetDoT(dotIDList[i]).Update())
                dotDict.Remove(dotIDList[i]);
        }
        dotIDList.Clear();
    }

    public bool HasDoT(string dotID)
    {
        return dotDict.ContainsKey(dotID);
    }

    public DoTEffect GetDoT(string dotID)
    {
        return HasDoT(dotID) ? dotDict[dotID] : null;
    }

    public void Add(DoTEffect newDoT)
    {
        if (dotDict.ContainsKey(newDoT.ID))
        {
            // On an equal or higher level, the existing effect re-reads its stats and starts a
            // fresh stopwatch. Refresh then uses the newcomer's hitCount and damageInterval,
            // falling back to the existing values where those are zero. A lower level is ignored.
            if (dotDict[newDoT.ID].skillLevel <= newDoT.skillLevel)
            {
                dotDict[newDoT.ID].skillLevel = newDoT.skillLevel;
                dotDict[newDoT.ID].InitDotVars();
                dotDict[newDoT.ID].Refresh(newDoT.hitCount, newDoT.damageInterval);
            }
        }
        else
        {
            dotDict[newDoT.ID] = newDoT;
            newDoT.Init();
        }
    }

    public void Remove(string dotID)
    {
        if (dotDict.ContainsKey(dotID))
            dotDict.Remove(dotID);
    }
}
