/*
 * Runs a per-player relic chest menu with two pages: a type page with three category drawers
 * (Offense, Defense, Misc) and a selection page showing a 4x6 grid of that category's relics.
 * Activate gathers relic IDs per category, opens the type page and binds the player's input
 * device; Update then drives HandleNavigation, ConfirmSelected and CancelSelected each frame while
 * the menu is active. Focus state, page number and the cursor index are shared fields that
 * navigation, page loading and cursor placement all read and change. Confirming an unlocked relic
 * swaps the player's designated item, saves, and plays a fly-back animation to the type page.
 * Walking too far from the chest or cancelling on the type page closes the menu via Deactivate.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RelicChestUI : MonoBehaviour
{
    /// <summary>
    /// Holds every scene reference the menu needs, filled once by SetObjectReferences so later code
    /// never searches the hierarchy.
    /// </summary>
    private class RelicChestObjRef
    {
        public Animator typePageAnim;
        public Transform typePageTrans;
        public PlayerUIBase typeUIBase;
        public Image typeBG;

        /// <summary>
        /// Keyed by category so type-page code can open, close or initialize the matching drawer
        /// without a switch.
        /// </summary>
        public Dictionary<Item.Category, RelicChestUIDrawer> drawerDict;
        public RelicChestUIDrawer offenseDrawer;
        public RelicChestUIDrawer defenseDrawer;
        public RelicChestUIDrawer miscDrawer;
        public RectTransform currentIconBG;
        public Image currentIcon;
        public Text currentText;
        public Image currentConfirmIcon;
        public Image currentCancelIcon;

        public Transform selectPageTrans;
        public Transform selectCursor;
        public Image selectTypeIcon;
        public Text selectTitle;
        public Transform[] selectRelicTrans;
        public PlayerUIBase selectRelicUIBase;
        public Image[] selectIcons;
        public Text selectInfoTitle;
        public Text selectInfoText;
        public Text selectCounterText;
        public GameObject selectMoreObj;
        public Image selectConfirmIcon;
        public Image selectCancelIcon;
        public Image[] newRelicMarkers;

        public RectTransform relicSelectTrans;
        public Image relicSelectIcon;

        /// <summary>
        /// Offense sits at the base Y, Defense one offset lower (-124) and Misc two offsets lower
        /// (-159).
        /// </summary>
        public float baseDrawerYPos = -89f;
        public float drawerYOffset = -35f;
    }

    /// <summary>
    /// Per-category relic ID list in load order plus how many of those IDs are unlocked, used for
    /// the "unlocked/total" counter.
    /// </summary>
    private class CategoryInfo
    {
        public List<string> idList;
        public int unlockedCount;

        public CategoryInfo()
        {
            Reset();
        }

        /// <summary>
        /// Assigns a fresh list rather than clearing, so any list previously handed out as
        /// currentSelectionList is left untouched.
        /// </summary>
        public void Reset()
        {
            idList = new List<string>();
            unlockedCount = 0;
        }
    }

    public enum RCFocus { TypePage, SelectionPage };

    /// <summary>
    /// Loaded from the bundle on first access and cached in the static field for every later
    /// instance.
    /// </summary>
    public static GameObject _relicChestUIDrawerPrefab;
    public static GameObject RelicChestUIDrawerPrefab
    {
        get
        {
            if (_relicChestUIDrawerPrefab == null)
                _relicChestUIDrawerPrefab = ChaosBundle.Get("Assets/Prefabs/UI/RelicChestUI/RelicChestUIDrawer.prefab");
            return _relicChestUIDrawerPrefab;
        }
    }

    private static GameObject prefab;
    public static GameObject Prefab
    {
        get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/UI/RelicChestUI/RelicChestUI.prefab")); }
    }

    public Sprite[] typeSprites;

    /// <summary>
    /// Must equal relicRowCount * relicColCount (4 * 6 = 24) and match the Relic0..Relic23 children
    /// looked up in SetObjectReferences.
    /// </summary>
    private const int relicCountPerPage = 24;
    private const int relicRowCount = 4;
    private const int relicColCount = 6;
    private const int categoryCount = 3;
    private const int ignoreNavIndexVal = -1;

    public bool isActive = false;

    private Player currentPlayer;
    private ChaosInputDevice inputDev;

    private RelicChestObjRef rcRef;

    private RCFocus currentFocus;
    private Item.Category currentCategory;
    /// <summary>
    /// Delay after the first step of a held direction; while it or autoNavTimer reports running,
    /// further movement input is ignored.
    /// </summary>
    private ChaosQuickStopwatch navTimer = new ChaosQuickStopwatch(.25f);
    /// <summary>
    /// Shorter repeat delay used for every step after the first while the direction stays held.
    /// </summary>
    private ChaosQuickStopwatch autoNavTimer = new ChaosQuickStopwatch(.125f);
    /// <summary>
    /// True until the first step of a held direction; reset whenever the stick or keys return to
    /// neutral.
    /// </summary>
    private bool initNavDelayReset = true;

    private int previousTypeIndex;
    private int currentTypeIndex;
    private int currentSelectionIndex;
    /// <summary>
    /// Candidate selection index from navigation, checked against the relic count on the page
    /// before being accepted.
    /// </summary>
    private int tempIndex;
    private int currentPage;
    private int maxPageCount;

    private Dictionary<Item.Category, CategoryInfo> categoryInfoDict = new Dictionary<Item.Category, CategoryInfo>();
    private List<string> currentSelectionList;
    private int currentSelectionListCount;
    private int currentRelicsOnPageCount;
    /// <summary>
    /// Position in currentSelectionList of the first relic on the current page, e.g. page 1 starts
    /// at 24.
    /// </summary>
    private int currentStartIndex;

    /// <summary>
    /// ID of the relic assigned during this session; non-null makes Deactivate show the new-item
    /// notice.
    /// </summary>
    private string currentID;

    /// <summary>
    /// Radius around activationPosition; once the player is farther than this, Update closes the
    /// menu.
    /// </summary>
    private float maxDistance = 4f;
    private Vector2 activationPosition = Vector2.zero;

    private void Awake()
    {
        SetObjectReferences();
    }

    /// <summary>
    /// Resolves every child by path, so renaming a child in the prefab makes the matching Find
    /// return null and the following GetComponent throw.
    /// </summary>
    private void SetObjectReferences()
    {
        rcRef = new RelicChestObjRef();

        // Object references for the type selection page.
        rcRef.typePageTrans = transform.Find("TypePage");
        rcRef.typePageAnim = rcRef.typePageTrans.GetComponent<Animator>();
        rcRef.typeUIBase = rcRef.typePageTrans.GetComponent<PlayerUIBase>();
        rcRef.typeBG = rcRef.typePageTrans.Find("BGImage").GetComponent<Image>();

        // Drawers are spawned Misc first, then Defense, then Offense, each under the type page and
        // stacked downward from baseDrawerYPos.
        rcRef.miscDrawer = Globals.ChaosInst<RelicChestUIDrawer>(RelicChestUIDrawerPrefab, rcRef.typePageTrans);
        GameObject obj = rcRef.miscDrawer.gameObject;
        obj.name += " (Misc)";
        ((RectTransform)rcRef.miscDrawer.transform).anchoredPosition = new Vector2(((RectTransform)rcRef.typePageTrans).anchoredPosition.x,
            rcRef.baseDrawerYPos + (rcRef.drawerYOffset * 2));

        rcRef.defenseDrawer = Globals.ChaosInst<RelicChestUIDrawer>(RelicChestUIDrawerPrefab, rcRef.typePageTrans);
        obj = rcRef.defenseDrawer.gameObject;
        obj.name += " (Defense)";
        ((RectTransform)rcRef.defenseDrawer.transform).anchoredPosition = new Vector2(((RectTransform)rcRef.typePageTrans).anchoredPosition.x,
            rcRef.baseDrawerYPos + rcRef.drawerYOffset);

        rcRef.offenseDrawer = Globals.ChaosInst<RelicChestUIDrawer>(RelicChestUIDrawerPrefab, rcRef.typePageTrans);
        obj = rcRef.offenseDrawer.gameObject;
        obj.name += " (Offense)";
        ((RectTransform)rcRef.offenseDrawer.transform).anchoredPosition = new Vector2(((RectTransform)rcRef.typePageTrans).anchoredPosition.x,
            rcRef.baseDrawerYPos);

        rcRef.drawerDict = new Dictionary<Item.Category, RelicChestUIDrawer>();
        rcRef.drawerDict[Item.Category.Offense] = rcRef.offenseDrawer;
        rcRef.drawerDict[Item.Category.Defense] = rcRef.defenseDrawer;
        rcRef.drawerDict[Item.Category.Misc] = rcRef.miscDrawer;
        
        rcRef.currentIcon = rcRef.typePageTrans.Find("CurrentRelic/Icon").GetComponent<Image>();
        rcRef.currentIconBG = rcRef.typePageTrans.Find("CurrentRelic/IconBG") as RectTransform;
        rcRef.currentText = rcRef.typePageTrans.Find("CurrentRelic/Text").GetComponent<Text>();
        rcRef.currentConfirmIcon = rcRef.typePageTrans.Find("CurrentRelic/ConfirmIcon").GetComponent<Image>();
        rcRef.currentCancelIcon = rcRef.typePageTrans.Find("CurrentRelic/CancelIcon").GetComponent<Image>();

        // Object references for the relic selection page.
        rcRef.selectPageTrans = transform.Find("SelectionPage");
        rcRef.selectCursor = rcRef.selectPageTrans.Find("Cursor");
        rcRef.selectTypeIcon = rcRef.selectPageTrans.Find("TypeIcon").GetComponent<Image>();
        rcRef.selectTitle = rcRef.selectPageTrans.Find("Title").GetComponent<Text>();
        
        rcRef.selectRelicTrans = new Transform[relicCountPerPage];
        rcRef.selectRelicUIBase = rcRef.selectPageTrans.GetComponent<PlayerUIBase>();
        rcRef.selectIcons = new Image[relicCountPerPage];
        rcRef.newRelicMarkers = new Image[relicCountPerPage];
        for (int i = 0; i < relicCountPerPage; ++i)
        {
            rcRef.selectRelicTrans[i] = rcRef.selectPageTrans.Find("Relics/Relic" + i);
            rcRef.selectIcons[i] = rcRef.selectRelicTrans[i].Find("Icon").GetComponent<Image>();
            rcRef.newRelicMarkers[i] = rcRef.selectRelicTrans[i].Find("NewMarker").GetComponent<Image>();
        }
        
        rcRef.selectInfoTitle = rcRef.selectPageTrans.Find("Info/BGImage/Title").GetComponent<Text>();
        rcRef.selectInfoText = rcRef.selectPageTrans.Find("Info/BGImage/Text").GetComponent<Text>();
        rcRef.selectConfirmIcon = rcRef.selectPageTrans.Find("Info/BGImage/ConfirmIcon").GetComponent<Image>();
        rcRef.selectCancelIcon = rcRef.selectPageTrans.Find("Info/BGImage/CancelIcon").GetComponent<Image>();
        
        rcRef.selectCounterText = rcRef.selectPageTrans.Find("TypeCount").GetComponent<Text>();
        rcRef.selectMoreObj = rcRef.selectPageTrans.Find("MoreText").gameObject;

        // Object references for the relic confirm sequence.
        rcRef.relicSelectTrans = transform.Find("RelicSelectIcon") as RectTransform;
        rcRef.relicSelectIcon = rcRef.relicSelectTrans.Find("Icon").GetComponent<Image>();

        // Setup text references.
        TextManager.AddUIRef(string.Empty, rcRef.currentText, true);
        TextManager.AddUIRef(string.Empty, rcRef.selectTitle, true);
        TextManager.AddUIRef(string.Empty, rcRef.selectInfoTitle, true);
        TextManager.AddUIRef(string.Empty, rcRef.selectInfoText, true);
        TextManager.AddUIRef(string.Empty, rcRef.selectCounterText, true);
        TextManager.AddUIRef("spellBookUI-more", rcRef.selectMoreObj.GetComponent<Text>(), true);
        TextManager.AddUIRef("relicChestUI-typeSelect", rcRef.typePageTrans.Find("CurrentRelic/ConfirmText").GetComponent<Text>(), true);
        TextManager.AddUIRef("relicChestUI-typeCancel", rcRef.typePageTrans.Find("CurrentRelic/CancelText").GetComponent<Text>(), true);
        TextManager.AddUIRef("relicChestUI-selectionSelect", rcRef.selectPageTrans.Find("Info/BGImage/ConfirmText").GetComponent<Text>(), true);
        TextManager.AddUIRef("relicChestUI-selectionCancel", rcRef.selectPageTrans.Find("Info/BGImage/CancelText").GetComponent<Text>(), true);
        TextManager.RelicChestUITextRefs.Add(TextManager.GetUITextRef(rcRef.selectInfoTitle));
        TextManager.RelicChestUITextRefs.Add(TextManager.GetUITextRef(rcRef.selectInfoText));
    }

    /// <summary>
    /// Deactivate runs with no current player here, so it only clears input and the active flag,
    /// leaving the menu idle until Activate.
    /// </summary>
    private void Start()
    {
        Deactivate();
    }

    /// <summary>
    /// Per frame: bail out when inactive or paused, close on distance, wait out transition locks,
    /// then navigate and handle one button.
    /// </summary>
    private void Update()
    {
        if (!isActive || GameUI.pauseMenu.paused)
            return;

        // A null player also closes the menu; focus goes back to the type page first so the next
        // opening starts from it.
        if (currentPlayer == null || Vector2.Distance(currentPlayer.transform.position, activationPosition) > maxDistance)
        {
            SetFocus(RCFocus.TypePage, true);
            Deactivate();
            return;
        }

        // The lock key matches the transitionGroupID given to both page UI bases in Activate, so
        // input waits while either page is animating.
        if (PlayerUIBase.TransitionLocks.ContainsKey("RelicChestUI" + currentPlayer.playerID) && PlayerUIBase.TransitionLocks["RelicChestUI" + currentPlayer.playerID])
            return;

        HandleNavigation();

        // Confirm reacts on press but Cancel on release; returning after each keeps a single frame
        // from running both.
        if (inputDev.GetButtonDown("Confirm"))
        {
            ConfirmSelected();
            return;
        }

        if (inputDev.GetButtonUp("Cancel"))
        {
            CancelSelected();
            return;
        }
    }

    /// <summary>
    /// Ignored when the player is null. Relics are loaded before SetFocus because LoadTypePage
    /// reads the counts from categoryInfoDict.
    /// </summary>
    public void Activate(Player givenPlayer, Vector2 givenPosition)
    {
        if (givenPlayer == null)
            return;

        gameObject.SetActive(true);

        currentPlayer = givenPlayer;
        inputDev = givenPlayer.inputDevice;
        LoadPlayerRelics();

        // Clearing currentID means the new-item notice only appears for a relic picked in this
        // session.
        currentID = null;
        currentTypeIndex = 0;
        currentSelectionIndex = 0;
        currentPage = 0;
        currentCategory = Item.Category.Offense;

        // Both page UI bases share one transition group per player, which is the key Update checks
        // for locks.
        rcRef.typeUIBase.transitionGroupID = "RelicChestUI" + givenPlayer.playerID;
        rcRef.selectRelicUIBase.transitionGroupID = "RelicChestUI" + givenPlayer.playerID;

        isActive = true;
        SetFocus(RCFocus.TypePage, true);
        GameUI.ToggleLowerHud(false, currentPlayer.playerID);

        // Stored after the menu opens; Update measures the player's distance from this point each
        // frame.
        activationPosition = givenPosition;
    }

    /// <summary>
    /// With a player bound, shows the new-item notice if a relic was assigned, returns the player's
    /// state machine to its default state, restores the lower HUD and hides the type page; it then
    /// always unbinds the player and marks the menu inactive.
    /// </summary>
    public void Deactivate()
    {
        if (currentPlayer != null)
        {
            if (currentID != null)
            {
                currentPlayer.newItemNoticeUI.Display(TextManager.GetItemName(currentID), IconManager.GetItemIcon(currentID));
                SoundManager.PlayAudio("Powerup");
            }

            currentPlayer.fsm.ChangeState(currentPlayer.fsm.defaultStateName);

            GameUI.ToggleLowerHud(true, currentPlayer.playerID);

            rcRef.typeUIBase.Toggle(false, false);
        }

        currentPlayer = null;
        inputDev = null;

        isActive = false;
    }

    /// <summary>
    /// Rebuilds all three category lists from the complete item dictionary, skipping cursed items
    /// and combine-only items except PlayerWinItem. Each item's category must be Offense, Defense
    /// or Misc, since the dictionary is indexed directly.
    /// </summary>
    private void LoadPlayerRelics()
    {
        categoryInfoDict.Clear();

        categoryInfoDict[Item.Category.Offense] = new CategoryInfo();
        categoryInfoDict[Item.Category.Defense] = new CategoryInfo();
        categoryInfoDict[Item.Category.Misc] = new CategoryInfo();

        foreach (Item item in LootManager.completeItemDict.Values)
        {
            if (item.isCursed || (item.combineOnly && item.ID != PlayerWinItem.staticID))
                continue;

            categoryInfoDict[item.category].idList.Add(item.ID);
            if (Item.IsUnlocked(item.ID))
                categoryInfoDict[item.category].unlockedCount++;
        }
    }

    /// <summary>
    /// Formats unlocked over total, e.g. 5 unlocked of 30 gives "5/30".
    /// </summary>
    private string GetCountString(Item.Category givenCat)
    {
        return (categoryInfoDict[givenCat].unlockedCount + "/" + categoryInfoDict[givenCat].idList.Count);
    }

    /// <summary>
    /// Fills the current relic display and drawers, opening the drawer for currentCategory and
    /// closing the others. animMode skips updating the new-category markers; PlayRelicSelectAnim
    /// passes true.
    /// </summary>
    public void LoadTypePage(bool animMode = false)
    {
        rcRef.currentIcon.sprite = IconManager.GetItemIcon(currentPlayer.designatedItemID);
        rcRef.currentText.text = TextManager.GetItemName(currentPlayer.designatedItemID);

        foreach (KeyValuePair<Item.Category, RelicChestUIDrawer> pair in rcRef.drawerDict)
        {
            pair.Value.Initialize(pair.Key, GetCountString(pair.Key));
            if (pair.Key == currentCategory)
            {
                pair.Value.Open(1f, true);
            }
            else
            {
                pair.Value.Close(1f, true);
            }

            if (!animMode)
                pair.Value.newCatMarker.enabled = Player.newItems[pair.Key].Count > 0;
        }

        rcRef.currentConfirmIcon.sprite = GameUI.GetInputSprite(currentPlayer.inputDevice.inputScheme, "Confirm");
        rcRef.currentCancelIcon.sprite = GameUI.GetInputSprite(currentPlayer.inputDevice.inputScheme, "Cancel");
    }

    /// <summary>
    /// Derives paging for currentCategory, fills the 24 slots and shows info for the selected
    /// relic. Example: 30 relics gives maxPageCount (30 - 1) / 24 = 1; on page 1 the start index is
    /// 24 and min(30 - 24, 24) = 6 slots are shown while slots 6..23 are hidden.
    /// </summary>
    public void LoadSelectionPage()
    {
        currentSelectionList = categoryInfoDict[currentCategory].idList;
        currentSelectionListCount = currentSelectionList.Count;
        maxPageCount = Mathf.FloorToInt((currentSelectionListCount - 1) / relicCountPerPage);

        currentStartIndex = relicCountPerPage * currentPage;
        currentRelicsOnPageCount = Mathf.Min(currentSelectionListCount - currentStartIndex, relicCountPerPage);

        for (int i = 0; i < relicCountPerPage; ++i)
        {
            if (i < currentRelicsOnPageCount)
            {
                rcRef.selectRelicTrans[i].gameObject.SetActive(true);
                // Locked relics request the icon for an empty ID instead of their own, so only
                // unlocked relics show their real art.
                rcRef.selectIcons[i].sprite = IconManager.GetItemIcon(Item.IsUnlocked(currentSelectionList[i + currentStartIndex]) ? currentSelectionList[i + currentStartIndex] : string.Empty);

                if (Player.newItems[currentCategory].Contains(currentSelectionList[i + currentStartIndex]))
                {
                    rcRef.newRelicMarkers[i].enabled = true;
                }
                else
                {
                    rcRef.newRelicMarkers[i].enabled = false;
                }
            }
            else
            {
                rcRef.selectRelicTrans[i].gameObject.SetActive(false);
            }
        }

        rcRef.selectTitle.text = TextManager.GetUIText("relicChestUI-type" + currentCategory.ToString());

        rcRef.selectCounterText.text = GetCountString(currentCategory);
        // Indexes the sprite array by the enum's integer value, so typeSprites must be ordered to
        // match Item.Category.
        rcRef.selectTypeIcon.sprite = typeSprites[(int)currentCategory];
        rcRef.selectConfirmIcon.sprite = GameUI.GetInputSprite(currentPlayer.inputDevice.inputScheme, "Confirm");
        rcRef.selectCancelIcon.sprite = GameUI.GetInputSprite(currentPlayer.inputDevice.inputScheme, "Cancel");

        // The "more" label shows on every page except the last.
        if (currentPage == maxPageCount)
        {
            rcRef.selectMoreObj.SetActive(false);
        }
        else
        {
            rcRef.selectMoreObj.SetActive(true);
        }

        // Pulls the cursor back onto the last filled slot when the new page has fewer relics, e.g.
        // index 11 on a 6-relic page becomes 5.
        currentSelectionIndex = Mathf.Min(currentRelicsOnPageCount - 1, currentSelectionIndex);
        LoadSelectionItemInfo(currentSelectionList[currentStartIndex + currentSelectionIndex]);
    }

    /// <summary>
    /// On the type page the three drawers form a 3-row, 1-column grid; changing category resets the
    /// selection index and page to 0. On the selection page a move is accepted only if it lands on
    /// a filled slot, and the info panel reloads only when the index actually changes.
    /// </summary>
    public void HandleNavigation()
    {
        switch (currentFocus)
        {
            case RCFocus.TypePage:
                previousTypeIndex = currentTypeIndex;
                currentTypeIndex = GetNavigationIndex(currentTypeIndex, 3, 1, Globals.GetInputDirection(inputDev.GetMoveVector()));

                if (previousTypeIndex != currentTypeIndex)
                {
                    currentSelectionIndex = 0;
                    currentPage = 0;
                }
                break;
            case RCFocus.SelectionPage:
                tempIndex = GetNavigationIndex(currentSelectionIndex, relicRowCount, relicColCount, Globals.GetInputDirection(inputDev.GetMoveVector()));
                if (tempIndex != ignoreNavIndexVal)
                {
                    // Prevent selection of empty slots on the current page.
                    if (tempIndex >= currentRelicsOnPageCount)
                    {
                        tempIndex = currentSelectionIndex;
                    }

                    if (tempIndex != currentSelectionIndex)
                    {
                        currentSelectionIndex = tempIndex;
                        LoadSelectionItemInfo(currentSelectionList[currentStartIndex + currentSelectionIndex]);
                    }
                }
                break;
        }

        // Runs every frame so the category and drawers track currentTypeIndex and the cursor is
        // re-enabled after SetFocus hides it.
        SetCursorPosition();
    }

    /// <summary>
    /// Locked relics show generic locked title and text instead of their name and description.
    /// </summary>
    private void LoadSelectionItemInfo(string itemID)
    {
        if (Item.IsUnlocked(itemID))
        {
            rcRef.selectInfoTitle.text = TextManager.GetItemName(itemID);
            rcRef.selectInfoText.text = TextManager.GetItemDescription(itemID);
        }
        else
        {
            rcRef.selectInfoTitle.text = TextManager.GetUIText("relicChestUI-selectionLockedTitle");
            rcRef.selectInfoText.text = TextManager.GetUIText("relicChestUI-selectionLockedText");
        }
    }

    public void SetCursorPosition()
    {
        switch (currentFocus)
        {
            // Maps type index 0, 1, 2 to Offense, Defense, Misc; this is where currentCategory
            // changes on the type page.
            case RCFocus.TypePage:
                switch (currentTypeIndex)
                {
                    case 0:
                        currentCategory = Item.Category.Offense;
                        break;
                    case 1:
                        currentCategory = Item.Category.Defense;
                        break;
                    case 2:
                        currentCategory = Item.Category.Misc;
                        break;
                }
                foreach (KeyValuePair<Item.Category, RelicChestUIDrawer> pair in rcRef.drawerDict)
                {
                    if (pair.Key == currentCategory)
                    {
                        pair.Value.Open(0f, false);
                    }
                    else
                    {
                        pair.Value.Close(0f, false);
                    }
                }
                break;
            case RCFocus.SelectionPage:
                rcRef.selectCursor.gameObject.SetActive(true);
                // Moves the cursor in world space onto the icon of the selected slot.
                rcRef.selectCursor.position = rcRef.selectIcons[currentSelectionIndex].transform.position;
                break;
        }
    }

    /// <summary>
    /// On the type page the selection page is filled before the focus switch, so its contents are
    /// ready when it toggles in. On the selection page the focus returns only if the relic was
    /// assignable.
    /// </summary>
    public void ConfirmSelected()
    {
        switch (currentFocus)
        {
            case RCFocus.TypePage:
                LoadSelectionPage();
                SetFocus(RCFocus.SelectionPage);
                break;
            case RCFocus.SelectionPage:
                if (AssignPlayerItem())
                {
                    SetFocus(RCFocus.TypePage, false, true);
                    SoundManager.PlayAudio("WoodPickUp");
                }
                break;
        }
    }

    /// <summary>
    /// Cancel on the type page closes the whole menu; on the selection page it only steps back.
    /// </summary>
    public void CancelSelected()
    {
        switch (currentFocus)
        {
            case RCFocus.TypePage:
                Deactivate();
                break;
            case RCFocus.SelectionPage:
                SetFocus(RCFocus.TypePage);
                break;
        }
    }

    /// <summary>
    /// activateCall opens the type page fresh, relicSelected starts the fly-back sequence,
    /// otherwise the type page is shown and reloaded. The cursor is hidden at the end in every
    /// case.
    /// </summary>
    public void SetFocus(RCFocus givenFocus, bool activateCall = false, bool relicSelected = false)
    {
        switch (givenFocus)
        {
            case RCFocus.TypePage:
                currentFocus = givenFocus;

                if (activateCall)
                {
                    rcRef.typeUIBase.Toggle(true);
                    LoadTypePage();
                }
                else if (relicSelected)
                {
                    // Starts the flying icon at the selection cursor, nudged by (-12, -12) in
                    // anchored units.
                    rcRef.relicSelectTrans.position = rcRef.selectCursor.position;
                    rcRef.relicSelectTrans.anchoredPosition += new Vector2(-12, -12);
                    rcRef.relicSelectIcon.sprite = IconManager.GetItemIcon(currentPlayer.designatedItemID);
                    rcRef.relicSelectTrans.gameObject.SetActive(true);

                    // The current icon, background and drawers stay hidden until
                    // PlayRelicSelectAnim finishes so only the flying icon is seen.
                    rcRef.currentIcon.enabled = false;
                    rcRef.typeBG.enabled = false;
                    rcRef.offenseDrawer.Show(false);
                    rcRef.defenseDrawer.Show(false);
                    rcRef.miscDrawer.Show(false);

                    // The handler fires when the page toggle ends; RelicSelectCallback then starts
                    // the animation, which unsubscribes it.
                    rcRef.typeUIBase.toggleEndEventHandlers += RelicSelectCallback;
                    rcRef.typeUIBase.Toggle(true, false);
                }
                else
                {
                    rcRef.typeUIBase.Toggle(true, false);
                    LoadTypePage();
                }

                rcRef.selectRelicUIBase.Toggle(false);
                break;
            case RCFocus.SelectionPage:
                // The type page is hidden and the selection page shown; the cursor appears on the
                // next Update through SetCursorPosition.
                SoundManager.PlayAudio("RelicChestOpenFull");

                currentFocus = givenFocus;
                rcRef.typeUIBase.Toggle(false);
                rcRef.selectRelicUIBase.Toggle(true);
                break;
        }

        rcRef.selectCursor.gameObject.SetActive(false);
    }

    private void RelicSelectCallback()
    {
        // Started by method name, so renaming the coroutine requires updating this string.
        StartCoroutine("PlayRelicSelectAnim");
    }

    private IEnumerator PlayRelicSelectAnim()
    {
        // Unsubscribing first keeps later page toggles from restarting the animation.
        rcRef.typeUIBase.toggleEndEventHandlers -= RelicSelectCallback;
        LoadTypePage(true);
        rcRef.relicSelectTrans.gameObject.SetActive(true);

        // The icon lerps from its start to (22, -226) using the timer's percentage until the timer
        // stops running.
        ChaosQuickStopwatch relicSelectTimer = new ChaosQuickStopwatch(.15f);
        relicSelectTimer.IsRunning = true;
        Vector2 startPos = rcRef.relicSelectTrans.anchoredPosition;
        Vector2 targetPos = new Vector2(22f, -226f);

        while(relicSelectTimer.IsRunning)
        {
            rcRef.relicSelectTrans.anchoredPosition = Vector2.Lerp(startPos, targetPos, relicSelectTimer.TimePercentage);
            yield return null;
        }

        // Restores everything hidden in SetFocus, then plays the type page's "RelicSelected" state
        // from its start.
        rcRef.typeBG.enabled = true;
        rcRef.offenseDrawer.Show(true);
        rcRef.defenseDrawer.Show(true);
        rcRef.miscDrawer.Show(true);
        rcRef.relicSelectTrans.gameObject.SetActive(false);
        rcRef.currentIcon.enabled = true;

        rcRef.typePageAnim.Play("RelicSelected", -1, 0f);
        SoundManager.PlayAudio("Equip");
    }

    /// <summary>
    /// Only unlocked relics can be assigned. The old designated item is removed from the inventory
    /// before the new one is given, the game is saved, and health is restored; currentID is kept
    /// for the notice on Deactivate.
    /// </summary>
    public bool AssignPlayerItem()
    {
        string id = currentSelectionList[currentStartIndex + currentSelectionIndex];
        if (Item.IsUnlocked(id))
        {
            currentPlayer.inventory.RemoveItem(currentPlayer.designatedItemID, false);
            currentPlayer.designatedItemID = id;
            currentPlayer.GiveDesignatedItem(id);

            GameDataManager.Save(true, true);

            currentPlayer.health.RestoreHealth(9999);

            currentID = id;
            return true;
        }
        else
        {
            SoundManager.PlayAudio("MenuError");
            return false;
        }
    }

    /// <summary>
    /// Returns the index after one step in a row-major grid, or the given index when there is no
    /// input, a timer is still running, or the step would leave the grid. Left from column 0 or
    /// right from the last column flips the page on the selection page and keeps the same row.
    /// </summary>
    private int GetNavigationIndex(int givenIndex, int givenRowCount, int givenColCount, InputDirection givenInputDir)
    {
        if (givenInputDir == InputDirection.None)
        {
            initNavDelayReset = true;
            navTimer.IsRunning = false;
            autoNavTimer.IsRunning = false;
            return givenIndex;
        }

        if (navTimer.IsRunning || autoNavTimer.IsRunning)
            return givenIndex;

        int tempIndex = givenIndex;

        if (givenInputDir == InputDirection.Up)
        {
            if (givenIndex >= givenColCount)
            {
                tempIndex = givenIndex - givenColCount;
            }
        }
        else if (givenInputDir == InputDirection.Down)
        {
            // With 4 rows of 6, down is allowed only below index 18; up only from index 6 onward.
            if (givenIndex < ((givenRowCount - 1) * givenColCount))
            {
                tempIndex = givenIndex + givenColCount;
            }
        }
        else if (givenInputDir == InputDirection.Left)
        {
            // Column test: index % columns. On the type page's single column this is always 0, so
            // left and right never move there.
            if ((givenIndex + givenColCount) % givenColCount != 0)
            {
                tempIndex = givenIndex - 1;
            }
            else
            {
                if (currentFocus == RCFocus.SelectionPage && currentPage > 0)
                {
                    --currentPage;
                    LoadSelectionPage();
                    // Page back lands on the same row's last column, e.g. index 6 becomes 11.
                    // LoadSelectionPage runs before this, so its clamp and info load apply to the
                    // new page.
                    tempIndex = givenIndex + givenColCount - 1;
                }
            }
        }
        else if (givenInputDir == InputDirection.Right)
        {
            if (givenInputDir == InputDirection.Right && (givenIndex + givenColCount) % givenColCount != (givenColCount - 1))
            {
                tempIndex = givenIndex + 1;
            }
            else
            {
                if (currentFocus == RCFocus.SelectionPage && currentPage < maxPageCount)
                {
                    ++currentPage;
                    LoadSelectionPage();
                    // Page forward lands on the same row's first column, e.g. index 11 becomes 6;
                    // HandleNavigation then rejects it if that slot is empty.
                    tempIndex = givenIndex - givenColCount + 1;
                }
            }
        }

        // Timers start only on a real move; the first move of a hold uses the longer navTimer,
        // later ones use autoNavTimer.
        if (tempIndex != givenIndex)
        {
            if (currentFocus == RCFocus.SelectionPage)
            {
                SoundManager.PlayAudio("MenuMove");
            }
            else
            {
                SoundManager.PlayAudio("RelicChestOpen");
            }

            if (initNavDelayReset)
            {
                initNavDelayReset = false;
                navTimer.IsRunning = true;
            }
            else
            {
                autoNavTimer.IsRunning = true;
            }
        }

        return tempIndex;
    }
}
