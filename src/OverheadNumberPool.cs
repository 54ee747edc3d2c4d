/*
 * Collects overhead-number requests during a frame and shows them in LateUpdate through a fixed
 * ring of 40 pooled OverheadNumber instances. Callers queue entries with the static
 * DisplayOverheadNumber. SumAllNumbers then folds entries that share a parent transform into one
 * by adding their integer values, and DisplayAllNumbers activates one pooled number per group. The
 * queue and the group dictionary are static and emptied every frame, so merging only happens among
 * requests made since the previous LateUpdate. One surviving instance owns this state and persists
 * across scene loads.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class OverheadNumberPool : MonoBehaviour
{
    /// <summary>
    /// Holds one queued request; after merging, the first entry for a transform also carries the
    /// summed value.
    /// </summary>
    public class DisplayQueueObject
    {
        public string displayString;

        public Vector2 originVector;

        public Color fillColor;

        public Color borderColor;

        public Vector3 parentPosition;

        public Transform parentTransform;

        public float scaleValue;

        public bool isCritical;

        public string appendString;

        public OverheadNumberIcon icon;

        public CritType critType;

        public DisplayQueueObject(string newDisplay, Vector2 newOrigin, Color newFill, Color newBorder, Vector3 newPos, Transform newTrans, float newScale, bool newCrit, OverheadNumberIcon newIcon, CritType newCritType = CritType.Default)
        {
            displayString = newDisplay;
            originVector = newOrigin;
            fillColor = newFill;
            borderColor = newBorder;
            parentPosition = newPos;
            parentTransform = newTrans;
            scaleValue = newScale;
            isCritical = newCrit;
            icon = newIcon;
            critType = newCritType;
        }
    }

    public static bool showNumbers = true;

    public static List<DisplayQueueObject> damageNumberList;

    private static int listCounter;

    public static Dictionary<int, DisplayQueueObject> idDict;

    private static DisplayQueueObject currentNum;

    private static DisplayQueueObject incomingNum;

    private static int damageOutCurrent;

    private static int damageOutIncoming;

    private static int listCount;

    private static int incomingID;

    public static int overheadNumberCount;

    public static int overheadNumberIndex;

    private static List<OverheadNumber> overheadNumberObjs;

    private static GameObject overheadNumberPrefab;

    private static OverheadNumberPool instance;

    public static OverheadNumberPool Instance
    {
        get
        {
            return instance;
        }
    }
    private void Awake()
    {
        // A second pool destroys itself before Initialize, so the static list and ring set up by
        // the first pool are not replaced.
        if ((instance != null) && (instance != this))
        {
            Destroy(gameObject);
            return;
        }

        instance = this;
        Initialize();
        DontDestroyOnLoad(gameObject);
    }
  
    public static void DisplayOverheadNumber(string displayText, Vector2 originVector, Color fillColor, Color borderColor, Vector3 parentPosition, Transform parentTransform, float scaleVal = 1f, bool showCritSplash = false, OverheadNumberIcon icon = OverheadNumberIcon.None, CritType critType = CritType.Default)
    {
        // While numbers are hidden, requests are dropped rather than held back.
        if (!showNumbers)
        {
            return;
        }
        // damageNumberList exists only after a pool has run Initialize, so calling this earlier
        // throws.
        damageNumberList.Add(new DisplayQueueObject(displayText, originVector, fillColor, borderColor, parentPosition, parentTransform, scaleVal, showCritSplash, icon, critType));
    }

    private static OverheadNumber GetOverheadNumber()
    {
        // The index moves before use, so the first call returns slot 1 and slot 39 is followed by
        // slot 0. With more than 40 numbers live, the next one in rotation is reactivated and its
        // current display is cut short.
        overheadNumberIndex++;
        if (overheadNumberIndex >= overheadNumberCount)
        {
            overheadNumberIndex = 0;
        }
        return overheadNumberObjs[overheadNumberIndex];
    }

    private void Initialize()
    {
        overheadNumberPrefab = ChaosBundle.Get("Assets/Prefabs/Effects/OverheadNumber.prefab");
        overheadNumberObjs = new List<OverheadNumber>();
        overheadNumberIndex = 0;
        overheadNumberCount = 40;
        for (int i = 0; i < overheadNumberCount; i++)
        {
            overheadNumberObjs.Add(Instantiate(overheadNumberPrefab, transform).GetComponent<OverheadNumber>());
        }
        damageNumberList = new List<DisplayQueueObject>();
        idDict = new Dictionary<int, DisplayQueueObject>();
    }

    public void LateUpdate()
    {
        // Summing must come first, because it fills idDict, which DisplayAllNumbers reads and then
        // clears.
        SumAllNumbers();
        DisplayAllNumbers();
    }

    private void SumAllNumbers()
    {
        listCount = damageNumberList.Count;
        for (listCounter = 0; listCounter < listCount; listCounter++)
        {
            incomingNum = damageNumberList[listCounter];
            // Grouped by parentTransform; an entry without one is shown on its own at its
            // position, without merging.
            if (incomingNum.parentTransform == null)
            {
                GetOverheadNumber().Activate(incomingNum.appendString + incomingNum.displayString, incomingNum.originVector, incomingNum.fillColor, incomingNum.borderColor, incomingNum.parentPosition, incomingNum.parentTransform, true, incomingNum.scaleValue, incomingNum.isCritical, incomingNum.icon, incomingNum.critType);
                continue;
            }
            // Unity instance IDs key the groups, so entries for the same transform meet here.
            incomingID = incomingNum.parentTransform.GetInstanceID();
            if (idDict.ContainsKey(incomingID))
            {
                currentNum = idDict[incomingID];
                // An entry with a different fill colour, or with text that isn't an integer on
                // either side, leaves the group unchanged and is not shown this frame.
                if (currentNum.fillColor != incomingNum.fillColor)
                {
                    continue;
                }
                if (int.TryParse(currentNum.displayString, out damageOutCurrent) && int.TryParse(incomingNum.displayString, out damageOutIncoming))
                {
                    // For example, "12" and then "30" for the same transform become "42". The
                    // group keeps the first entry's position, colours and icon.
                    currentNum.displayString = (damageOutCurrent + damageOutIncoming).ToString();
                }
                else
                {
                    continue;
                }
                // Among the merged entries, the largest scale wins, and any single crit makes the
                // group a crit.
                if (currentNum.scaleValue < incomingNum.scaleValue)
                {
                    currentNum.scaleValue = incomingNum.scaleValue;
                }
                if (incomingNum.isCritical)
                {
                    currentNum.isCritical = true;
                }
                if (incomingNum.appendString != string.Empty)
                {
                    currentNum.appendString = incomingNum.appendString;
                }
            }
            else
            {
                // The first entry for a transform becomes the group, and later entries change this
                // same object.
                idDict.Add(incomingID, incomingNum);
            }
        }
        // The queue is cleared here so that nothing is counted twice next frame.
        damageNumberList.Clear();
    }

    private void DisplayAllNumbers()
    {
        foreach (DisplayQueueObject curr in idDict.Values)
        {
            // Ungrouped entries were already activated during summing, so these take the ring
            // slots after them.
            GetOverheadNumber().Activate(curr.appendString + curr.displayString, curr.originVector, curr.fillColor, curr.borderColor, curr.parentPosition, curr.parentTransform, true, curr.scaleValue, curr.isCritical, curr.icon, curr.critType);
        }
        idDict.Clear();
    }
}
