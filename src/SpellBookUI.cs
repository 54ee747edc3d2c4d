/*
 * Drives a spell book menu in which a player browses unlocked skills by element and equips them
 * into four card slots. Activate sorts the player's unlocked skills into per-element lists. Update
 * then routes stick input each frame to the handler for the current focus. ConfirmSelected and
 * CancelSelected move between the Player, Element, Overdrive, Spell and Info pages through
 * SetFocus, which toggles pages, fills them and places the cursor and element overlays. Confirming
 * on the Info page equips the skill through AssignPlayerSkill, whose card animation coroutine
 * keeps a name in pendingTransitions so that Update ignores input until it ends. Awake must build
 * the scene references before Start or any later call touches them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Chaos;
using Chaos.AnimatorExtensions;

public class SpellBookUI : MonoBehaviour
{
    #region Data Structures
    /// <summary>
    /// Holds the scene objects found once by SetObjectReferences together with the equip-slot
    /// lookups, so the rest of the component reaches every page through the single sbRef field.
    /// </summary>
    private class SpellBookObjRef
    {
        public Transform cursorTrans;
        public GameObject elementCursor;
        public GameObject overdriveCursor;
        public GameObject spellCursor;

        // Player Page Refs
        public SBPlayerPageUI playerPage;

        // Element Page Refs
        public SBElementPageUI elementPage;

        // Spell Page Refs
        public SBSpellPageUI spellPage;

        // Info Page Refs
        public SBCardInfoPageUI infoPage;

        // Elements Refs
        public Dictionary<ElementType, Transform> eleTransDict;
        /// <summary>
        /// Coloured page overlays keyed by element; filled for the five non-Chaos elements only, so
        /// SetPageElementType shows none of them while Chaos is current.
        /// </summary>
        public Dictionary<ElementType, GameObject> elePageDict;
        public GameObject elementPageOverlay;

        // Ink Element Refs
        public GameObject inkElementsObj;
        /// <summary>
        /// Ink icons for all six elements, Chaos included; SetInkElementType shows only the one
        /// matching currentElement.
        /// </summary>
        public Dictionary<ElementType, GameObject> eleInkIconDict;

        // Page Guides
        public GameObject pageGuides;
        public GameObject moreLeftGuide;
        public GameObject moreRightGuide;
        public GameObject signaturesGuide;

        /// <summary>
        /// Parent that SetPageElementType moves the element overlay under while the Overdrive page
        /// has focus.
        /// </summary>
        public Transform overdrivePageBG;
        public GameObject odObj;
        /// <summary>
        /// Parallel arrays of length maxOverdriveCount: slot i's card object, its icon and its
        /// new-skill marker, indexed the same way as the eleOverdriveDict lists.
        /// </summary>
        public GameObject[] odCardArray;
        public Image[] odIconArray;
        public Image[] odNewMarkerArray;

        // Tabs
        public GameObject[] tabArray;

        // Arcana
        public Animator arcanaAnim;
        /// <summary>
        /// The flying card used by PlayArcanaEquipAnimation; it is moved in world space between the
        /// info page and the player page.
        /// </summary>
        public RectTransform arcanaRectTrans;
        public GameObject arcanaObj;
        public Image arcanaSpellIcon;
        public SpellBookArcana spellBookArcana;

        // Skill Data
        public Dictionary<SkillEquipType, Player.SkillState> plTypeSkillDict;
        /// <summary>
        /// Category to index in player.assignedSkills, also filled by SetEquipSlots and handed to
        /// the player page when it loads.
        /// </summary>
        public Dictionary<SkillEquipType, int> playerSkillSlots;
        /// <summary>
        /// Fixed category to player-page card position 0 to 3; AssignPlayerSkill uses it for the
        /// target card when equipping from the Player focus, where Signature maps to 3, the
        /// signature card.
        /// </summary>
        public Dictionary<SkillEquipType, int> skillEquipSlots;

        public SpellBookObjRef()
        {
            this.eleTransDict = new Dictionary<ElementType, Transform>();
            this.elePageDict = new Dictionary<ElementType, GameObject>();
            this.plTypeSkillDict = new Dictionary<SkillEquipType, Player.SkillState>();
            this.playerSkillSlots = new Dictionary<SkillEquipType, int>();
            this.skillEquipSlots = new Dictionary<SkillEquipType, int> {
                { SkillEquipType.Basic, 0 },
                { SkillEquipType.Dash, 1 },
                { SkillEquipType.Optional, 2 },
                { SkillEquipType.Signature, 3 }
            };
        }

        /// <summary>
        /// Shows or hides each page in one call; the player, element, spell and info pages receive
        /// instantTransitions, while the overdrive object is switched directly with no transition.
        /// Deactivate passes false everywhere with instant transitions so the book closes at once.
        /// </summary>
        public void SetPageActive(bool player = true, bool element = true, bool overdrive = true, bool spell = true, bool info = true, bool cursor = true, bool instantTransitions = false)
        {
            this.playerPage.Toggle(player, instantTransitions);
            this.elementPage.Toggle(element, instantTransitions);
            odObj.SetActive(overdrive);
            this.spellPage.Toggle(spell, instantTransitions);
            this.infoPage.Toggle(info, instantTransitions);
        }
    }

    public enum SBFocus
    {
        Element,
        Overdrive,
        Spell,
        Info,
        Tab,
        Player
    }

    public enum SkillEquipType
    {
        Basic,
        Dash,
        Optional,
        Signature
    }
    #endregion

    #region Data
    public static readonly Color uiTxtColor = new Color32(111, 98, 91, 255);

    /// <summary>
    /// Sentinel from GetNavigationIndex meaning the move was handled there (a focus change or Info
    /// element cycling) and the caller must not apply a new index.
    /// </summary>
    private static int ignoreNavIndexVal = -1;
    /// <summary>
    /// Card positions on the info page; index 2 is the middle card, used alone for contextual cards
    /// and as the launch point of the equip animation.
    /// </summary>
    public static int maxInfoCardCount = 5;

    #region Prefab
    private static GameObject prefab;

    /// <summary>
    /// Loads the prefab from the bundle on first access and caches it in the static field, so later
    /// reads skip the lookup.
    /// </summary>
    public static GameObject Prefab
    {
        get
        {
            return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/UI/SpellBookUI.prefab"));
        }
    }
    #endregion

    /// <summary>
    /// Update returns early while this is true, so any named entry in the list blocks all menu
    /// input until it is removed.
    /// </summary>
    public bool InTransition
    {
        get
        {
            return pendingTransitions != null && pendingTransitions.Count > 0;
        }
    }

    /// <summary>
    /// Modulus for wrapping the Info element cycling in GetNavigationIndex; six once
    /// LoadEleSkillDict has run.
    /// </summary>
    private int InfoElementCount
    {
        get
        {
            return infoEleSkillTupleList.Count;
        }
    }

    /// <summary>
    /// True when the info page was opened from a player card, which shows a browsable row of cards
    /// and element tabs; false when it was opened from the Overdrive or Spell page, which shows
    /// only the middle card.
    /// </summary>
    private bool playerInfoSelected;
    /// <summary>
    /// Equip category of the highlighted player card, set by HandlePlayerSelection for indices 0 to
    /// 3 and used to filter the info page's skills.
    /// </summary>
    private SkillEquipType playerInfoSelectedType;

    /// <summary>
    /// Update does nothing unless this is set; Activate sets it and Deactivate clears it.
    /// </summary>
    public bool isActive;
    SpellBookObjRef sbRef;
    Player player;
    ChaosInputDevice inputDev;

    Vector2 inputVector;

    /// <summary>
    /// Index to element for the element wheel and the info tuple order: 0 Fire through 4 Water,
    /// with Chaos at 5 outside the five-element rotation.
    /// </summary>
    private Dictionary<int, ElementType> eleIndexDict;
    /// <summary>
    /// Per element, unlocked skills whose signature variant is also unlocked; these fill the
    /// Overdrive page.
    /// </summary>
    private Dictionary<ElementType, List<Player.SkillState>> eleOverdriveDict;
    /// <summary>
    /// Per element, every unlocked skill, including those also listed in eleOverdriveDict; these
    /// fill the Spell page.
    /// </summary>
    private Dictionary<ElementType, List<Player.SkillState>> eleSpellDict;
    /// <summary>
    /// Six element and skill-list pairs in eleIndexDict order, refilled by LoadInfoSkills with the
    /// skills of one equip category; the element tabs and Up/Down cycling on the info page read it,
    /// and currentElementIndex indexes it while Info has focus.
    /// </summary>
    private List<Tuple<ElementType, List<Player.SkillState>>> infoEleSkillTupleList;

    /// <summary>
    /// Set in Activate when the player has at least one unlocked Chaos skill; it decides whether
    /// the wheel offers the Chaos position.
    /// </summary>
    private bool chaosIsAvailable;

    /// <summary>
    /// Names of running animations; an entry is added when one starts and removed when it ends, and
    /// InTransition is true while any remain.
    /// </summary>
    public List<string> pendingTransitions;

    [HideInInspector]
    public SBFocus currentFocus;
    /// <summary>
    /// Focus before the most recent SetFocus; it picks the transition speed, decides whether
    /// indices reset, selects the equip slot in AssignPlayerSkill and is where Cancel returns from
    /// Info.
    /// </summary>
    private SBFocus previousFocus = SBFocus.Element;
    private Transform currentCursor;

    public ElementType currentElement;
    private int currentElementIndex;
    private int prevElementIndex = 0;
    /// <summary>
    /// Element wheel angle in radians, advanced toward targetElementAngle by rotationSpeed;
    /// rotationOrientation is -1, 0 or 1, and 0 means the wheel has settled.
    /// </summary>
    private float currentElementAngle;
    private float targetElementAngle;
    private float elementAngleIncrement;
    private int rotationOrientation = 0;

    private List<Player.SkillState> infoSkillList = new List<Player.SkillState>();

    /// <summary>
    /// Skill under the cursor or opened on the info page; null for empty card slots and for the
    /// all-skills entry on the player page.
    /// </summary>
    Player.SkillState currentSkill = null;

    /// <summary>
    /// Four overdrive card slots and four equip cards; maxEquipCount - 1, that is 3, is the
    /// signature card index.
    /// </summary>
    private int maxOverdriveCount = 4;
    private int maxTabCount = 3;
    private int maxEquipCount = 4;

    private int currentPlayerIndex = 0;
    private int currentOverdriveIndex = 0;
    private int currentSpellIndex = 0;
    /// <summary>
    /// Spell page shown, 0 or 1; the list index of card i is this value times
    /// SBSpellPageUI.MaxSpellCount plus i.
    /// </summary>
    private int currentSpellPageIndex = 0;
    private int currentTabIndex = 0;

    /// <summary>
    /// Spell card index remembered when Left moves from the first spell column to the Overdrive
    /// page, so Right from overdrive card 1 can return to row start 0 or 4; set to -1 afterwards.
    /// </summary>
    private int prevSpellIndex = 0;

    /// <summary>
    /// True until the first move after the stick leaves neutral; that move arms navTimer, later
    /// held moves arm autoNavTimer.
    /// </summary>
    private bool initNavDelayReset = true;
    private ChaosQuickStopwatch navTimer = new ChaosQuickStopwatch(0.25f);
    private ChaosQuickStopwatch autoNavTimer = new ChaosQuickStopwatch(0.125f);

    /// <summary>
    /// Element wheel speed in radians per second, one and a half turns per second.
    /// </summary>
    private float rotationSpeed = 3.0f * Mathf.PI;

    /// <summary>
    /// The book closes once the player is more than this distance from activationPosition, measured
    /// on x and y only.
    /// </summary>
    private float maxDistance = 4f;
    private Vector2 activationPosition = Vector2.zero;
    #endregion

    #region Unity Methods
    // Use this for initialization
    void Awake()
    {
        // The list must exist before anything reads InTransition, and references are found here
        // because Start's Deactivate and every later call use sbRef.
        pendingTransitions = new List<string>();
        SetObjectReferences();
    }

    void Start()
    {
        // Hides the book at start; player is still null, so no state machine change happens.
        Deactivate();
    }

    private void SetObjectReferences()
    {
        sbRef = new SpellBookObjRef();
        // Player Page
        sbRef.playerPage = transform.Find("PlayerPage").GetComponent<SBPlayerPageUI>();
        // Info Page
        sbRef.infoPage = transform.Find("CardInfoPage").GetComponent<SBCardInfoPageUI>();
        // Spell Page
        sbRef.spellPage = transform.Find("SpellPage").GetComponent<SBSpellPageUI>();
        // Element Page
        sbRef.elementPage = transform.Find("ElementPage").GetComponent<SBElementPageUI>();

        sbRef.cursorTrans = transform.Find("GenericCursor");
        sbRef.elementCursor = sbRef.cursorTrans.Find("ElementCursor").gameObject;
        sbRef.overdriveCursor = sbRef.cursorTrans.Find("OverdriveCursor").gameObject;
        sbRef.spellCursor = sbRef.cursorTrans.Find("SpellCursor").gameObject;

        // Page Colors/Icons
        Transform pageColors = transform.Find("ElementOverlay");
        sbRef.elementPageOverlay = pageColors.gameObject;
        // Element children are found by the enum member name, so the scene objects must be named
        // exactly like the ElementType members; a missing child fails here at setup.
        sbRef.elePageDict[ElementType.Fire] = pageColors.Find(ElementType.Fire.ToString()).gameObject;
        sbRef.elePageDict[ElementType.Air] = pageColors.Find(ElementType.Air.ToString()).gameObject;
        sbRef.elePageDict[ElementType.Earth] = pageColors.Find(ElementType.Earth.ToString()).gameObject;
        sbRef.elePageDict[ElementType.Lightning] = pageColors.Find(ElementType.Lightning.ToString()).gameObject;
        sbRef.elePageDict[ElementType.Water] = pageColors.Find(ElementType.Water.ToString()).gameObject;

        // Ink Elements/Icons Active
        Transform inkElementsObj = transform.Find("InkElements");
        sbRef.inkElementsObj = inkElementsObj.gameObject;
        sbRef.eleInkIconDict = new Dictionary<ElementType, GameObject>();
        sbRef.eleInkIconDict[ElementType.Fire] = inkElementsObj.Find(ElementType.Fire.ToString()).gameObject;
        sbRef.eleInkIconDict[ElementType.Air] = inkElementsObj.Find(ElementType.Air.ToString()).gameObject;
        sbRef.eleInkIconDict[ElementType.Earth] = inkElementsObj.Find(ElementType.Earth.ToString()).gameObject;
        sbRef.eleInkIconDict[ElementType.Lightning] = inkElementsObj.Find(ElementType.Lightning.ToString()).gameObject;
        sbRef.eleInkIconDict[ElementType.Water] = inkElementsObj.Find(ElementType.Water.ToString()).gameObject;
        sbRef.eleInkIconDict[ElementType.Chaos] = inkElementsObj.Find(ElementType.Chaos.ToString()).gameObject;

        // Page Guides
        Transform pageGuides = transform.Find("PageGuides");
        sbRef.pageGuides = pageGuides.gameObject;
        sbRef.moreLeftGuide = pageGuides.Find("MoreLeft").gameObject;
        sbRef.moreRightGuide = pageGuides.Find("MoreRight").gameObject;
        sbRef.signaturesGuide = pageGuides.Find("Signatures").gameObject;
        // Registers the guide labels with TextManager; both "more" guides are registered under the
        // same key.
        TextManager.AddUIRef("spellBookUI-more", sbRef.moreLeftGuide.GetComponentInChildren<Text>());
        TextManager.AddUIRef("spellBookUI-more", sbRef.moreRightGuide.GetComponentInChildren<Text>());
        TextManager.AddUIRef("spellBookUI-playerSignature", sbRef.signaturesGuide.GetComponentInChildren<Text>());

        // Overdrive Page Refs
        sbRef.odObj = transform.Find("OverdrivePage").gameObject;
        sbRef.overdrivePageBG = sbRef.odObj.transform.Find("BackgroundImage");

        sbRef.odCardArray = new GameObject[maxOverdriveCount];
        sbRef.odIconArray = new Image[maxOverdriveCount];
        sbRef.odNewMarkerArray = new Image[maxOverdriveCount];
        for (int i = 0; i < maxOverdriveCount; i++)
        {
            // Each overdrive card lives at "CardSlot{i}/OverdriveCard", and its new marker is a
            // sibling under the same slot, reached through the card's parent.
            sbRef.odCardArray[i] = sbRef.odObj.transform.Find("CardSlot" + i + "/OverdriveCard").gameObject;
            sbRef.odIconArray[i] = sbRef.odCardArray[i].transform.Find("CardIcon").GetComponent<Image>();
            sbRef.odNewMarkerArray[i] = sbRef.odCardArray[i].transform.parent.Find("NewMarker").GetComponent<Image>();
        }

        // Arcana
        sbRef.arcanaRectTrans = transform.Find("Arcana").GetComponent<RectTransform>();
        sbRef.arcanaAnim = sbRef.arcanaRectTrans.GetComponent<Animator>();
        sbRef.arcanaObj = sbRef.arcanaRectTrans.gameObject;
        sbRef.arcanaSpellIcon = sbRef.arcanaRectTrans.Find("SpellIcon").GetComponent<Image>();
    }

    private void SetCursorType()
    {
        sbRef.elementCursor.SetActive(false);
        sbRef.overdriveCursor.SetActive(false);
        sbRef.spellCursor.SetActive(false);

        // Player focus reuses the overdrive cursor; Info and Tab leave all three hidden.
        switch (currentFocus)
        {
            case SBFocus.Player:
                sbRef.overdriveCursor.SetActive(true); break;
            case SBFocus.Element:
                sbRef.elementCursor.SetActive(true); break;
            case SBFocus.Overdrive:
                sbRef.overdriveCursor.SetActive(true); break;
            case SBFocus.Spell:
                sbRef.spellCursor.SetActive(true); break;
        }

        // With no arguments this hides the cursor; the Overdrive and Spell handlers place it again
        // on the next Update, because GetNavigationIndex returns the unchanged index, not the
        // sentinel, when there is no input.
        SetCursorPosition();
    }

    private void LoadEleSkillDict(Player givenPlayer)
    {
        // Rebuilt on every activation so skills unlocked since the last opening appear.
        eleIndexDict = new Dictionary<int, ElementType> {
            { 0, ElementType.Fire },
            { 1, ElementType.Air },
            { 2, ElementType.Earth },
            { 3, ElementType.Lightning },
            { 4, ElementType.Water },
            { 5, ElementType.Chaos }
        };

        infoEleSkillTupleList = new List<Tuple<ElementType, List<Player.SkillState>>>();
        // One tuple per element in index order 0 to 5, each starting empty.
        for (int i = 0; i < 6; i++)
        {
            infoEleSkillTupleList.Add(new Tuple<ElementType, List<Player.SkillState>>(eleIndexDict[i], new List<Player.SkillState>()));
        }

        eleOverdriveDict = new Dictionary<ElementType, List<Player.SkillState>> {
            { ElementType.Fire, new List<Player.SkillState>() },
            { ElementType.Air, new List<Player.SkillState>() },
            { ElementType.Earth, new List<Player.SkillState>() },
            { ElementType.Lightning, new List<Player.SkillState>() },
            { ElementType.Water, new List<Player.SkillState>() },
            { ElementType.Chaos, new List<Player.SkillState>() }
        };

        eleSpellDict = new Dictionary<ElementType, List<Player.SkillState>> {
            { ElementType.Fire, new List<Player.SkillState>() },
            { ElementType.Air, new List<Player.SkillState>() },
            { ElementType.Earth, new List<Player.SkillState>() },
            { ElementType.Lightning, new List<Player.SkillState>() },
            { ElementType.Water, new List<Player.SkillState>() },
            { ElementType.Chaos, new List<Player.SkillState>() }
        };

        // Locked skills are skipped entirely. A skill whose signature is unlocked goes into both
        // lists, so it shows on the Overdrive and the Spell page; list order follows skillsDict
        // enumeration.
        foreach (Player.SkillState skill in givenPlayer.skillsDict.Values)
        {
            if (skill.isUnlocked)
            {
                if (skill.signatureUnlocked && skill.hasSignatureVariant)
                {
                    eleOverdriveDict[skill.element].Add(skill);
                }

                eleSpellDict[skill.element].Add(skill);
            }
        }
    }
    #endregion

    #region Activation/Deactivation
    public void Activate(Player givenPlayer, Vector2 givenPosition)
    {
        if (givenPlayer == null)
        {
            return;
        }

        // Activate
        this.gameObject.SetActive(true);

        // Player Data
        this.player = givenPlayer;
        // this.player must be set before SetEquipSlots, which reads the player field rather than
        // its argument.
        this.inputDev = player.inputDevice;
        SetEquipSlots(givenPlayer);

        // Skill Dictionary
        LoadEleSkillDict(this.player);
        this.chaosIsAvailable = (eleSpellDict[ElementType.Chaos].Count > 0);

        // Each opening starts on the first player card and first element; clearing the element
        // page's loaded flag makes the first Element focus do a full Load instead of only
        // refreshing counts.
        this.currentPlayerIndex = 0;
        this.currentElementIndex = 0;

        // Make sure pages are not loaded
        sbRef.elementPage.loaded = false;

        // Set to initial state
        SetFocus(SBFocus.Player);
        this.isActive = true;

        // Anchor for the distance check in Update.
        this.activationPosition = givenPosition;
    }

    public void SetEquipSlots(Player givenPlayer)
    {
        Player.SkillState skill;

        // Walks all six assigned slots; the first matching test decides the category, in the order
        // basic, dash, signature, otherwise optional. Empty slots are skipped and leave any
        // earlier entry for that category in place, and with two optional skills equipped the
        // higher slot wins because it is written last.
        for (int skillSlot = 0; skillSlot < 6; skillSlot++)
        {
            if (player.assignedSkills[skillSlot] == null)
                continue;

            skill = player.assignedSkills[skillSlot];
            if (skill.isBasic)
            {
                sbRef.playerSkillSlots[SkillEquipType.Basic] = skillSlot;
                sbRef.plTypeSkillDict[SkillEquipType.Basic] = skill;
            }
            else if(skill.isDash)
            {
                sbRef.playerSkillSlots[SkillEquipType.Dash] = skillSlot;
                sbRef.plTypeSkillDict[SkillEquipType.Dash] = skill;
            }
            else if (player.assignedSkills[skillSlot].isSignature)
            {
                sbRef.playerSkillSlots[SkillEquipType.Signature] = skillSlot;
                sbRef.plTypeSkillDict[SkillEquipType.Signature] = skill;
            }
            else
            {
                sbRef.playerSkillSlots[SkillEquipType.Optional] = skillSlot;
                sbRef.plTypeSkillDict[SkillEquipType.Optional] = skill;
            }
        }
    }

    public void Deactivate()
    {
        if (player != null)
        {
            // Returns the player to its default state-machine state before the reference is
            // dropped.
            player.fsm.ChangeState(player.fsm.defaultStateName, false);
        }

        this.player = null;
        this.inputDev = null;

        // Hide cursor
        sbRef.SetPageActive(false, false, false, false, false, false, true);

        this.isActive = false;
        // Disabling the object also stops Update until Activate enables it again.
        this.gameObject.SetActive(false);
    }
    #endregion

    #region Navigation
    // Update is called once per frame
    void Update()
    {
        // Input is handled only while the book is open, the game is not paused and no animation is
        // pending.
        if (!isActive || GameUI.pauseMenu.paused || InTransition)
        {
            return;
        }

        //Input Handling
        if (player == null || Vector2.Distance(player.transform.position, activationPosition) > maxDistance)
        {
            // Closes when the player is gone or has walked away; e.g. opened at (0, 0) with the
            // player now at (3, 3), the distance is about 4.24, above maxDistance 4, so the book
            // closes and the player page highlight resets to card 0.
            Deactivate();
            sbRef.playerPage.SetHighlightedCard(0);
            return;
        }
        else
        {
            switch (currentFocus)
            {
                case SBFocus.Player:
                    HandlePlayerSelection(); break;
                case SBFocus.Element:
                    // The element wheel's navigation is handled by the element page component
                    // itself, given the input device; Tab focus has no case here.
                    sbRef.elementPage.HandleElementSelection(inputDev); break;
                case SBFocus.Overdrive:
                    HandleOverdriveSelection(); break;
                case SBFocus.Spell:
                    HandleSpellSelection(); break;
                case SBFocus.Info:
                    if (!InTransition)
                    {
                        HandleInfoSelection();
                    }
                    break;
            }

            // Confirm reacts on press and Cancel on release, both after this frame's navigation,
            // so Confirm acts on the cursor position just updated.
            if (inputDev.GetButtonDown("Confirm"))
            {
                ConfirmSelected();
            }
            else if (inputDev.GetButtonUp("Cancel"))
            {
                CancelSelected();
            }
        }
    }

    // For element/card navigation
    private void SetFocus(SBFocus focus)
    {
        // Switches the menu to a new focus: records the previous focus, shows only the matching
        // page, loads its content, then refreshes cursor type and element overlays. The guides are
        // hidden first and only the Spell case turns them back on.
        currentCursor = sbRef.cursorTrans;
        this.previousFocus = this.currentFocus;
        this.currentFocus = focus;

        sbRef.pageGuides.SetActive(false);

        bool instantTransitions = false;

        switch (currentFocus)
        {
            case SBFocus.Player:
                sbRef.SetPageActive(true, false, false, false, false, true);

                // The slot map lets the player page show the skill equipped in each card.
                sbRef.playerPage.Load(player, sbRef.playerSkillSlots);
                break;
            case SBFocus.Element:
                instantTransitions = false;
                // Coming back from Spell or Overdrive the element page appears instantly; from
                // Player it transitions in.
                if (previousFocus == SBFocus.Spell || previousFocus == SBFocus.Overdrive)
                {
                    instantTransitions = true;
                }

                sbRef.SetPageActive(false, true, false, false, false, true, instantTransitions);

                // If element page is loaded, then just set element counts
                if (!sbRef.elementPage.loaded)
                {
                    // Full load on the first Element focus after activation; later visits only
                    // refresh the element counts.
                    sbRef.elementPage.Load(player);
                }
                else
                {
                    sbRef.elementPage.SetElementCounts(player);
                }

                // Keep track of page current state
                this.currentElementIndex = sbRef.elementPage.currentElementIndex;
                // Copies the element page's selection, which ConfirmSelected and the later pages
                // read.
                this.currentElement = sbRef.elementPage.currentElement;

                // Entering a new element always starts its spell list on page 0.
                this.currentSpellPageIndex = 0;
                break;
            case SBFocus.Overdrive:
                // Returning from Info keeps the overdrive card that was selected; any other entry
                // starts at card 0.
                if (previousFocus != SBFocus.Info)
                {
                    this.currentOverdriveIndex = 0;
                }
                sbRef.SetPageActive(false, false, true, false, false, true, true);

                LoadOverdrivePage();
                break;
            case SBFocus.Spell:
                sbRef.pageGuides.SetActive(true);

                if (previousFocus != SBFocus.Info)
                {
                    this.currentSpellIndex = 0;
                }
                sbRef.SetPageActive(false, false, false, true, false, true, true);

                LoadSpellPage();
                break;
            case SBFocus.Info:
                instantTransitions = false;
                if (previousFocus == SBFocus.Spell || previousFocus == SBFocus.Overdrive)
                {
                    instantTransitions = true;
                }

                sbRef.SetPageActive(false, false, false, false, true, true, instantTransitions);

                // LoadInfoPage dereferences currentSkill; each confirm path that enters Info
                // checks it is non-null first.
                LoadInfoPage();

                sbRef.infoPage.UpdateArcanaType(currentSkill);
                break;
        }

        // Runs after the page switch so the cursor matches the new focus; the element overlays
        // follow currentElement, which the Element and Info cases may have just changed.
        SetCursorType();

        SetInkElementType();
        SetPageElementType();
    }

    public void SetInfoElementType()
    {
        // Returns without touching the info page unless it has focus.
        if (currentFocus != SBFocus.Info)
            return;

        // Set "Mini" Element Icon
        foreach (KeyValuePair<ElementType, GameObject> pair in sbRef.infoPage.miniEleIconDict)
        {
            if (pair.Key == currentElement) { pair.Value.SetActive(true); }
            else { pair.Value.SetActive(false); }
        }

        // UpdateTabs gets both the element and the selected equip category.
        sbRef.infoPage.UpdateTabs(currentElement, playerInfoSelectedType);

        SetPageElementType();
    }

    public void SetInkElementType()
    {
        // Ink icons appear only on the Overdrive and Spell pages; any other focus hides the whole
        // group.
        if (currentFocus != SBFocus.Overdrive && currentFocus != SBFocus.Spell)
        {
            sbRef.inkElementsObj.SetActive(false);
            return;
        }

        foreach (KeyValuePair<ElementType, GameObject> pair in sbRef.eleInkIconDict)
        {
            if (pair.Key == currentElement) { pair.Value.SetActive(true); }
            else { pair.Value.SetActive(false); }
        }

        sbRef.inkElementsObj.SetActive(true);
    }

    public void SetPageElementType()
    {
        // The overlay belongs only to the Overdrive, Spell and Info pages; any other focus hides
        // it.
        if (currentFocus != SBFocus.Overdrive &&
            currentFocus != SBFocus.Spell &&
            currentFocus != SBFocus.Info)
        {
            sbRef.elementPageOverlay.SetActive(false);
            return;
        }

        foreach (KeyValuePair<ElementType, GameObject> pair in sbRef.elePageDict)
        {
            if (pair.Key == currentElement) { pair.Value.SetActive(true); }
            else { pair.Value.SetActive(false); }
        }

        Transform elePageParent = null;
        switch (currentFocus)
        {
            case SBFocus.Overdrive:
                elePageParent = sbRef.overdrivePageBG;
                break;
            case SBFocus.Spell:
                elePageParent = sbRef.spellPage.pageBG;
                break;
            case SBFocus.Info:
                elePageParent = sbRef.infoPage.pageBG;
                break;
        }

        // One overlay object serves three pages: it is moved under the active page's background
        // and centred there, so it draws with that page. Only Overdrive, Spell and Info reach this
        // point, so a parent is always chosen.
        sbRef.elementPageOverlay.transform.SetParent(elePageParent);
        sbRef.elementPageOverlay.transform.localPosition = Vector3.zero;

        sbRef.elementPageOverlay.SetActive(true);
    }
    #endregion

    #region Confirm/Cancel Actions
    public void ConfirmSelected()
    {
        // Starting navTimer makes GetNavigationIndex ignore a held direction right after the page
        // changes, until the timer ends or the stick returns to neutral.
        navTimer.IsRunning = true;

        switch (currentFocus)
        {
            case SBFocus.Player:
                // A real equip card opens its info page; the all-skills entry, where currentSkill
                // is null, opens the element wheel instead.
                playerInfoSelected = (currentSkill != null) ? true : false;

                SetFocus(playerInfoSelected ? SBFocus.Info : SBFocus.Element);
                SoundManager.PlayAudio("MenuMove");
                break;
            case SBFocus.Element:
                if (currentElement != ElementType.Neutral)
                {
                    // Chaos, and any element with no unlocked signature, skips the Overdrive page
                    // and goes straight to Spell.
                    SetFocus(HasOverdriveUnlocked(currentElement) ? SBFocus.Overdrive : SBFocus.Spell);
                    SoundManager.PlayAudio("MenuMove");
                }
                break;
            case SBFocus.Overdrive:
                // Empty or locked cards play an error sound and stay on the page.
                if (currentSkill != null && currentSkill.signatureUnlocked)
                {
                    SetFocus(SBFocus.Info);
                    SoundManager.PlayAudio("MenuMove");
                }
                else
                    SoundManager.PlayAudio("MenuError");
                break;
            case SBFocus.Spell:
                if (currentSkill != null && currentSkill.isUnlocked)
                {
                    SetFocus(SBFocus.Info);
                    SoundManager.PlayAudio("MenuMove");
                }
                else
                    SoundManager.PlayAudio("MenuError");

                break;
            case SBFocus.Info:
                if (!InTransition)
                {
                    // previousFocus tells AssignPlayerSkill which page the skill came from and so
                    // which slot to fill.
                    AssignPlayerSkill(previousFocus);
                }
                break;
        }
    }

    public void CancelSelected()
    {
        navTimer.IsRunning = true;
        switch (currentFocus)
        {
            // Cancel on the player page closes the book and resets the highlight to card 0; the
            // other pages step back one level, and Info returns to the page it was opened from.
            case SBFocus.Player:
                Deactivate();
                sbRef.playerPage.SetHighlightedCard(0);
                break;
            case SBFocus.Element:
                SetFocus(SBFocus.Player);
                break;
            case SBFocus.Overdrive:
                SetFocus(SBFocus.Element);
                break;
            case SBFocus.Spell:
                SetFocus(SBFocus.Element);
                break;
            case SBFocus.Info:
                SetFocus(previousFocus);
                break;
        }
    }
    #endregion

    #region Helper Methods

    private void SetCursorPosition(Transform givenTrans = null, Vector3? givenPosition = null)
    {
        // A transform wins over a position; with neither, the cursor is hidden.
        if (givenTrans != null)
        {
            currentCursor.gameObject.SetActive(true);
            currentCursor.position = givenTrans.position;
        }
        else if (givenPosition.HasValue)
        {
            currentCursor.gameObject.SetActive(true);
            currentCursor.position = givenPosition.Value;
        }
        else
        {
            currentCursor.gameObject.SetActive(false);
        }
    }

    private bool HasOverdriveUnlocked(ElementType element)
    {
        // Chaos never gets an Overdrive page.
        if (element == ElementType.Chaos)
            return false;

        // Lists here only hold skills that had signatureUnlocked when LoadEleSkillDict ran, so
        // this is true whenever the element's list is non-empty and those flags are unchanged.
        for (int i = 0; i < eleOverdriveDict[element].Count; i++)
        {
            if (eleOverdriveDict[element][i].signatureUnlocked)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Equips currentSkill: picks a target card from the page the skill came from, starts the card
    /// animation, changes the player's slots, then refreshes the HUD cooldowns, the local slot maps
    /// and the save. Returns false with nothing changed when there is no player or skill, or when a
    /// Spell-page skill is already the signature.
    /// </summary>
    private bool AssignPlayerSkill(SBFocus givenFocus)
    {
        if (player == null || currentSkill == null)
        {
            return false;
        }

        int index = 0;
        // Example: from the Player page with the Signature card selected, skillEquipSlots gives 3;
        // from Overdrive the target is always 3; from Spell a basic skill goes to 0, a dash to 1,
        // anything else to 2.
        switch (givenFocus)
        {
            case SBFocus.Player:
                index = sbRef.skillEquipSlots[playerInfoSelectedType];
                break;
            case SBFocus.Overdrive:
                index = maxEquipCount - 1;
                break;
            case SBFocus.Spell:
                // A spell that is already the signature cannot be dropped into a regular slot from
                // the Spell page; an error sound plays and nothing changes.
                if (player.GetSignatureSkill().skillID == currentSkill.skillID)
                {
                    SoundManager.PlayAudio("MenuError");
                    return false;
                }

                if (currentSkill.isBasic)
                    index = 0;
                else if (currentSkill.isDash)
                    index = 1;
                else
                    index = 2;
                break;
        }

        // The animation starts before the slot data changes, but its own SetFocus(Player) runs
        // only after the card has risen on a later frame, so the player page loads the new
        // assignment.
        StartCoroutine(PlayArcanaEquipAnimation(currentSkill.skillID, index));

        // Swapping to Signature Slot
        if (index == maxEquipCount - 1)
        {
            // prevSkill is the current signature; assignedSkill is currentSkill's entry if it
            // already sits in a slot.
            Player.SkillState assignedSkill = player.GetAssignedSkill(currentSkill.skillID);
            Player.SkillState prevSkill = player.GetSignatureSkill();

            // Unequipped skill: the old signature loses its signature status and empowerment, and
            // its slot, as returned by SetSkillSlot, takes the new skill.
            if (assignedSkill == null)
            {
                prevSkill.isSignature = false;
                prevSkill.SetEmpowered(false, EmpowerStatMods.DefaultEmpowerMod);
                player.AssignSkillSlot(prevSkill.SetSkillSlot(), currentSkill.skillID, true, true);
            }
            // Working with assigned skill
            else if (!assignedSkill.isSignature)
            {
                // Equipped but not signature: the two skills trade slots, the chosen one going to
                // the signature's slot and the old signature to the chosen skill's former slot. If
                // the chosen skill is already the signature, no slot changes.
                int prevSkillSlot = assignedSkill.SetSkillSlot();
                player.AssignSkillSlot(prevSkill.SetSkillSlot(), assignedSkill.skillID, true, true);
                player.AssignSkillSlot(prevSkillSlot, prevSkill.skillID, true, false);
            }
        }
        else // Standard Skill Swap
        {
            // Standard target: the first occupied slot whose basic and dash flags match the new
            // skill and which is not the signature; e.g. an optional skill replaces the first slot
            // holding neither a basic, dash nor signature skill. If no slot matches, nothing is
            // replaced.
            for (int i = 0; i < 6; i++)
            {
                if (player.assignedSkills[i] == null)
                    continue;

                if (player.assignedSkills[i].isBasic != currentSkill.isBasic)
                    continue;

                if (player.assignedSkills[i].isDash != currentSkill.isDash)
                    continue;

                if (player.assignedSkills[i].isSignature)
                    continue;

                player.AssignSkillSlot(i, currentSkill.skillID, true);
                break;
            }
        }
        // After any change the HUD cooldowns, the local category maps and the saved game are
        // refreshed, in that order.
        player.lowerHUD.cooldownUI.RefreshEntries();

        SetEquipSlots(this.player);

        GameDataManager.Save(true, true);
        return true;
    }

    /// <summary>
    /// Flies a card from the info page's middle card up and over to the target card on the player
    /// page, then flashes it. The name it keeps in pendingTransitions holds InTransition true for
    /// the whole run, which blocks menu input.
    /// </summary>
    private IEnumerator PlayArcanaEquipAnimation(string skillID, int equipSlot)
    {
        pendingTransitions.Add("ArcanaEquipAnim");

        SoundManager.PlayAudio("CardSelect");

        sbRef.arcanaObj.SetActive(true);

        // The last player card, maxPlayerCardCount - 1, uses the signature variants of the spin
        // and flash animations.
        if (equipSlot == SBPlayerPageUI.maxPlayerCardCount - 1)
        {
            sbRef.arcanaAnim.Play("SpinSig", -1, 0.0f);
        }
        else
        {
            sbRef.arcanaAnim.Play("Spin", -1, 0.0f);
        }

        // Starts on the info page's middle card and hides that card, so the flying card appears to
        // lift off it.
        sbRef.arcanaRectTrans.position = sbRef.infoPage.cardArray[2].transform.position;
        sbRef.infoPage.cardArray[2].SetActive(false);

        sbRef.arcanaSpellIcon.sprite = IconManager.GetSkillIcon(skillID);

        Vector3 ogPos = sbRef.arcanaRectTrans.position;
        // Rises 180 units at 900 units per second, about 0.2 s, then snaps to the exact height so
        // an overshooting last frame is corrected.
        Vector3 prepTargetPos = ogPos + (Vector3.up * 180f);

        while (sbRef.arcanaRectTrans.position.y < prepTargetPos.y)
        {
            sbRef.arcanaRectTrans.position += (Vector3.up * Time.deltaTime * 900f);
            yield return null;
        }
        sbRef.arcanaRectTrans.position = prepTargetPos;

        // Switches to the player page mid-flight and hides the target card and icon so the flying
        // card can land in their place.
        SetFocus(SBFocus.Player);

        sbRef.playerPage.cardBGTransArray[equipSlot].gameObject.SetActive(false);
        sbRef.playerPage.spellIconArray[equipSlot].gameObject.SetActive(false);

        // Waits until the player and info page transitions are no longer listed, so the landing
        // position is read from the player page in its settled place.
        while (pendingTransitions.Contains("PlayerPageTransition") || pendingTransitions.Contains("InfoPageTransition"))
        {
            yield return null;
        }

        Vector3 equipTargetPos = sbRef.playerPage.cardBGTransArray[equipSlot].position;

        // Lerps from the raised point to the target card by the stopwatch's TimePercentage while
        // it runs, then snaps to the target.
        ChaosQuickStopwatch equipEffectQSW = new ChaosQuickStopwatch(1f);
        equipEffectQSW.SetDelay(0.15f);
        equipEffectQSW.IsRunning = true;

        while (equipEffectQSW.IsRunning)
        {
            sbRef.arcanaRectTrans.position = Vector3.Lerp(prepTargetPos, equipTargetPos, equipEffectQSW.TimePercentage);
            yield return null;
        }

        sbRef.arcanaRectTrans.position = equipTargetPos;
        // Restores the real card and icon, hides the flying copy and flashes the card.
        sbRef.playerPage.cardBGTransArray[equipSlot].gameObject.SetActive(true);
        sbRef.playerPage.spellIconArray[equipSlot].gameObject.SetActive(true);
        sbRef.arcanaObj.SetActive(false);

        if (equipSlot == SBPlayerPageUI.maxPlayerCardCount - 1)
        {
            sbRef.playerPage.cardAnimArray[equipSlot].Play("FlashSig", -1, 0.0f);
        }
        else
        {
            sbRef.playerPage.cardAnimArray[equipSlot].Play("Flash", -1, 0.0f);
        }

        SoundManager.PlayAudio("Equip");

        // Wait for flash to finish playing
        yield return null;
        // Animator.Play takes effect on the next update, so one frame is skipped before AnimPlayed
        // is polled; checking at once could read the previous state.
        while (!sbRef.playerPage.cardAnimArray[equipSlot].AnimPlayed(1f))
        {
            yield return null;
        }

        // Only now does InTransition clear, re-enabling input.
        pendingTransitions.Remove("ArcanaEquipAnim");
    }

    // Page Loading
    private void LoadOverdrivePage()
    {
        // Fills the four overdrive slots from the current element's list; skills beyond the fourth
        // are not shown and slots past the list end are hidden. The paper sound plays unless the
        // page was entered from the element wheel.
        int skillCount = eleOverdriveDict[currentElement].Count;

        for (int i = 0; i < maxOverdriveCount; i++)
        {
            if (i < skillCount && eleOverdriveDict[currentElement][i].signatureUnlocked)
            {
                sbRef.odCardArray[i].SetActive(true);

                sbRef.odIconArray[i].sprite = IconManager.GetSkillIcon(eleOverdriveDict[currentElement][i].signatureUnlocked ? eleOverdriveDict[currentElement][i].skillID : IconManager.unavailableSkillName);

                // The new marker shows when NewSpellManager has a record for the skill's signature
                // variant.
                sbRef.odNewMarkerArray[i].enabled = Player.NewSpellManager.HasRecord(eleOverdriveDict[currentElement][i].skillID, SkillEquipType.Signature);
            }
            else
            {
                sbRef.odCardArray[i].SetActive(false);
            }
        }

        if (previousFocus != SBFocus.Element)
            SoundManager.PlayAudio("PaperFlap0");
    }

    private void LoadSpellPage()
    {
        // Get skill/card counts and index offset
        int indexOffset = currentSpellPageIndex * SBSpellPageUI.MaxSpellCount;
        // Card i on page 1 shows list entry MaxSpellCount + i; cards past the list end are hidden
        // with their markers cleared.
        int skillCount = eleSpellDict[currentElement].Count;

        // Load Skill Cards
        Player.SkillState spellCardSkill;
        for (int i = 0; i < SBSpellPageUI.MaxSpellCount; i++)
        {
            spellCardSkill = null;
            if (i + indexOffset < skillCount && eleSpellDict[currentElement][i + indexOffset].isUnlocked)
            {
                spellCardSkill = eleSpellDict[currentElement][i + indexOffset];
                sbRef.spellPage.cardArray[i].SetActive(true);
                sbRef.spellPage.iconArray[i].sprite = IconManager.GetSkillIcon(spellCardSkill.isUnlocked ? spellCardSkill.skillID : IconManager.unavailableSkillName);

                // The new marker requires a record whose base skill is flagged unlocked.
                if (Player.NewSpellManager.HasRecord(spellCardSkill.skillID) && Player.NewSpellManager.GetRecord(spellCardSkill.skillID).baseUnlocked)
                {
                    sbRef.spellPage.newCardMarkerArray[i].enabled = true;
                }
                else
                {
                    sbRef.spellPage.newCardMarkerArray[i].enabled = false;
                }
            }
            else
            {
                sbRef.spellPage.cardArray[i].SetActive(false);
                sbRef.spellPage.newCardMarkerArray[i].enabled = false;
            }
        }

        // The sound plays whenever the previous focus was not Element, e.g. when coming back from
        // Info or over from Overdrive.
        if (previousFocus != SBFocus.Element || (previousFocus != SBFocus.Element && currentFocus == SBFocus.Spell))
            SoundManager.PlayAudio("PaperFlap0");

        sbRef.moreLeftGuide.SetActive(false);
        sbRef.moreRightGuide.SetActive(false);
        sbRef.signaturesGuide.SetActive(false);

        // Page 0 offers the signature and more-right guides except for Chaos, which has no second
        // page or overdrive page; page 1 offers only more-left.
        if (currentSpellPageIndex == 0)
        {
            sbRef.signaturesGuide.SetActive(currentElement != ElementType.Chaos);
            sbRef.moreRightGuide.SetActive(currentElement != ElementType.Chaos);
        }
        else
        {
            sbRef.moreLeftGuide.SetActive(true);
        }
    }

    /// <summary>
    /// Builds the info page for currentSkill. From a player card it lists every skill of the same
    /// equip category in currentSkill's element as a browsable row and shows tabs for elements with
    /// such skills; from Overdrive or Spell it shows only the middle card.
    /// </summary>
    private void LoadInfoPage()
    {
        for (int i = 0; i < maxInfoCardCount; i++)
        {
            sbRef.infoPage.cardArray[i].SetActive(playerInfoSelected);
        }

        // The page follows the skill's element, not the one last selected on the wheel.
        currentElement = currentSkill.element;
        SetInfoElementType();

        // Player Selected Card
        if (playerInfoSelected)
        {
            LoadInfoSkills(playerInfoSelectedType, currentSkill.element);

            // Info Cards
            sbRef.infoPage.currentSpellIndex = infoSkillList.IndexOf(currentSkill);
            // The row centres on currentSkill's position in the freshly filtered list; IndexOf
            // gives -1 if it is not there.
            sbRef.infoPage.UpdateInfoCards(infoSkillList, playerInfoSelectedType);

            // Arcana Type
            sbRef.infoPage.arcanaTypesObj.SetActive(true);

            // Overdrive
            for (int i = 0; i < maxInfoCardCount; i++)
            {
                // Overdrive frames appear on the cards only when the Signature category is
                // selected.
                sbRef.infoPage.overdriveArray[i].SetActive(playerInfoSelectedType == SkillEquipType.Signature);
            }

            // Arrows
            sbRef.infoPage.selectArrowsObj.SetActive(true);

            // Tabs
            sbRef.infoPage.eleTabsObj.SetActive(true);
            sbRef.infoPage.eleTabsSelObj.SetActive(true);
            // A tab is shown only for elements with at least one skill in the category; hidden
            // tabs also have their new marker turned off.
            foreach (KeyValuePair<ElementType, GameObject> pair in sbRef.infoPage.eleTabDict)
            {
                for (int j = 0; j < infoEleSkillTupleList.Count; j++)
                {
                    if (infoEleSkillTupleList[j].First == pair.Key)
                    {
                        if (infoEleSkillTupleList[j].Second.Count > 0)
                        {
                            pair.Value.SetActive(true);
                        }
                        else
                        {
                            pair.Value.SetActive(false);
                            sbRef.infoPage.eleNewTabDict[pair.Key].enabled = false;
                        }
                    }
                }
            }
        }
        // Contextual Card
        else
        {
            sbRef.infoPage.arcanaTypesObj.SetActive(false);
            sbRef.infoPage.selectArrowsObj.SetActive(false);
            sbRef.infoPage.eleTabsObj.SetActive(false);
            sbRef.infoPage.eleTabsSelObj.SetActive(false);

            // Card
            sbRef.infoPage.cardArray[2].SetActive(true);
            sbRef.infoPage.iconArray[2].sprite = IconManager.GetSkillIcon(currentSkill.skillID);
            
            if (previousFocus == SBFocus.Overdrive)
            {
                // From Overdrive the marker follows the signature record, otherwise the
                // base-unlock record, matching the marker on the page the skill came from.
                sbRef.infoPage.newCardMarkerArray[2].enabled = Player.NewSpellManager.HasRecord(currentSkill.skillID, SkillEquipType.Signature);
            }
            else
            {
                sbRef.infoPage.newCardMarkerArray[2].enabled = (Player.NewSpellManager.HasRecord(currentSkill.skillID) &&  
                                                                Player.NewSpellManager.GetRecord(currentSkill.skillID).baseUnlocked);
            }

            sbRef.infoPage.overdriveArray[2].SetActive(previousFocus == SBFocus.Overdrive);

            // Contextual mode clears every element tab's new marker.
            foreach(ElementType eleType in sbRef.infoPage.eleNewTabDict.Keys)
            {
                sbRef.infoPage.eleNewTabDict[eleType].enabled = false;
            }
        }

        // Signature wording applies when the Signature card was selected or the skill came from
        // the Overdrive page; the flag also selects the description text.
        sbRef.infoPage.isSignatureType = (playerInfoSelected && playerInfoSelectedType == SkillEquipType.Signature) || (previousFocus == SBFocus.Overdrive);

        sbRef.infoPage.titleText.text = TextManager.GetSkillName(currentSkill.skillID);
        sbRef.infoPage.descText.text = TextManager.GetSkillDescription(currentSkill.skillID, sbRef.infoPage.isSignatureType, currentSkill.element == ElementType.Chaos);

        // Prompt icons follow the player's current input scheme.
        sbRef.infoPage.swapPrompt.sprite = GameUI.GetInputSprite(player.inputDevice.inputScheme, "Confirm");
        sbRef.infoPage.backPrompt.sprite = GameUI.GetInputSprite(player.inputDevice.inputScheme, "Cancel");
    }

    /// <summary>
    /// Refills infoEleSkillTupleList and infoSkillList with the player's unlocked skills of one
    /// equip category. The Signature list takes every skill with an unlocked signature variant, not
    /// only the equipped one, and Optional excludes basic, dash and signature skills.
    /// </summary>
    private void LoadInfoSkills(SkillEquipType skillType, ElementType eleType)
    {
        foreach (Tuple<ElementType, List<Player.SkillState>> eleTuple in infoEleSkillTupleList)
        {
            // Lists are cleared in place so the tuples keep their element order.
            eleTuple.Second.Clear();
        }

        infoSkillList.Clear();

        switch (skillType)
        {
            case SkillEquipType.Basic:
                foreach (Player.SkillState skill in player.skillsDict.Values)
                {
                    if (skill.isUnlocked && skill.isBasic)
                    {
                        AddSkillToInfoSkills(skill, eleType);
                    }
                }
                break;
            case SkillEquipType.Dash:
                foreach (Player.SkillState skill in player.skillsDict.Values)
                {
                    if (skill.isUnlocked && skill.isDash)
                    {
                        AddSkillToInfoSkills(skill, eleType);
                    }
                }
                break;
            case SkillEquipType.Optional:
                foreach (Player.SkillState skill in player.skillsDict.Values)
                {
                    if (skill.isUnlocked && !skill.isBasic && !skill.isDash && !skill.isSignature)
                    {
                        AddSkillToInfoSkills(skill, eleType);
                    }
                }
                break;
            case SkillEquipType.Signature:
                foreach (Player.SkillState skill in player.skillsDict.Values)
                {
                    if (skill.isUnlocked && skill.hasSignatureVariant && skill.signatureUnlocked)
                    {
                        AddSkillToInfoSkills(skill, eleType);
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Files a skill under its element's tuple, and also into infoSkillList when that element is
    /// the one being shown; the skill's element must be one of the six tuple elements. A match also
    /// sets currentElementIndex to that tuple, so after loading it points at the shown element
    /// whenever at least one skill matched.
    /// </summary>
    private void AddSkillToInfoSkills(Player.SkillState givenSkill, ElementType givenElement)
    {
        int infoEleTupleIndex = -1;
        for (int i = 0; i < infoEleSkillTupleList.Count; i++)
        {
            if (infoEleSkillTupleList[i].First == givenSkill.element)
            {
                infoEleTupleIndex = i;
                break;
            }
        }

        infoEleSkillTupleList[infoEleTupleIndex].Second.Add(givenSkill);

        if (givenSkill.element == givenElement)
        {
            infoSkillList.Add(givenSkill);
            currentElementIndex = infoEleTupleIndex;
        }
    }

    /// <summary>
    /// Player page as a 2 by 4 grid: top row 0 to 3 are the Basic, Dash, Optional and Signature
    /// cards, and bottom row 4 to 7 all select the all-skills entry. E.g. Down from card 1 gives 5,
    /// so currentSkill becomes null and the focused all-skills graphic shows; Up from 5 returns to
    /// 1.
    /// </summary>
    private void HandlePlayerSelection()
    {
        int navIndex = GetNavigationIndex(currentPlayerIndex, 2, 4, Globals.GetInputDirection(inputDev.GetMoveVector()));

        if (navIndex != ignoreNavIndexVal)
        {
            currentPlayerIndex = navIndex;

            // Get Current Skill
            if (currentPlayerIndex > 3)
            {
                currentSkill = null;
                sbRef.playerPage.allSkillsFocusedObj.SetActive(true);
                sbRef.playerPage.allSkillsUnfocusedObj.SetActive(false);
            }
            else
            {
                sbRef.playerPage.allSkillsFocusedObj.SetActive(false);
                sbRef.playerPage.allSkillsUnfocusedObj.SetActive(true);

                switch (currentPlayerIndex)
                {
                    case 0:
                        playerInfoSelectedType = SkillEquipType.Basic;
                        break;
                    case 1:
                        playerInfoSelectedType = SkillEquipType.Dash;
                        break;
                    case 2:
                        playerInfoSelectedType = SkillEquipType.Optional;
                        break;
                    case 3:
                        playerInfoSelectedType = SkillEquipType.Signature;
                        break;
                }
                // Looks up the equipped skill for that category in the map SetEquipSlots built.
                currentSkill = sbRef.plTypeSkillDict[playerInfoSelectedType];
            }

            sbRef.playerPage.SetHighlightedCard(currentPlayerIndex);
        }
    }

    /// <summary>
    /// Rotates the element wheel toward targetElementAngle, clamping at the target when a step
    /// overshoots, and reads input only once it has settled. Input is read as a 3 by 3 grid centred
    /// on index 4, so the result gives the direction: 1 up, 7 down, 3 left, 5 right, and 4 no move,
    /// including while a navigation timer runs.
    /// </summary>
    private void HandleElementSelection()
    {
        if (currentElementAngle != targetElementAngle)
        {
            currentElementAngle += (Time.deltaTime) * rotationSpeed * rotationOrientation;

            switch (rotationOrientation)
            {
                case -1:
                    if (currentElementAngle < targetElementAngle)
                    {
                        currentElementAngle = targetElementAngle;
                        rotationOrientation = 0;
                    }
                    break;
                case 1:
                    if (currentElementAngle > targetElementAngle)
                    {
                        currentElementAngle = targetElementAngle;
                        rotationOrientation = 0;
                    }
                    break;
            }

            foreach (Transform elementTrans in sbRef.eleTransDict.Values)
            {
                // Every element transform gets the same rotation from the angle's direction
                // vector.
                elementTrans.localEulerAngles = Globals.GetRotationVector(new Vector2(-Mathf.Cos(currentElementAngle), Mathf.Sin(currentElementAngle)));
            }
        }
        else
        {
            // Keeps the cursor on the selected element while idle.
            SetCursorPosition(sbRef.eleTransDict[currentElement]);

            int navIndex = GetNavigationIndex(4, 3, 3, Globals.GetInputDirection(inputDev.GetMoveVector()));
            if (navIndex == 4)
                return;

            // With Chaos available, Down moves to Chaos at index 5, remembering the previous
            // element, and Up from Chaos returns to it; neither rotates the wheel.
            if (chaosIsAvailable)
            {
                if (navIndex == 1)
                {
                    if (currentElementIndex == 5)
                    {
                        currentElementIndex = prevElementIndex;
                        this.currentElement = eleIndexDict[currentElementIndex];
                    }
                    return;
                }
                else if (navIndex == 7)
                {
                    if (currentElementIndex != 5)
                    {
                        prevElementIndex = currentElementIndex;
                        currentElementIndex = 5;
                        this.currentElement = eleIndexDict[currentElementIndex];
                        SetCursorPosition(sbRef.eleTransDict[currentElement]);
                    }
                    return;
                }
            }

            // Otherwise right and lower presses rotate by +1 and left and upper by -1; without
            // Chaos, Up and Down also rotate.
            rotationOrientation = (navIndex > 4) ? 1 : -1;
            targetElementAngle += rotationOrientation * (elementAngleIncrement);

            // Loop back around, no value below 0
            currentElementIndex = (int)Globals.TrueMod((currentElementIndex == 5 ? prevElementIndex : currentElementIndex) + rotationOrientation, 5);
            // The index wraps over the five wheel elements only, resuming from prevElementIndex
            // when on Chaos; e.g. Water at 4 plus 1 gives 0, Fire.
            this.currentElement = eleIndexDict[currentElementIndex];
        }
    }

    /// <summary>
    /// 2 by 2 grid over the four overdrive cards; the cursor follows the card and currentSkill is
    /// null past the list end. Right from card 1 or 3 leaves for the Spell page inside
    /// GetNavigationIndex.
    /// </summary>
    private void HandleOverdriveSelection()
    {
        int navIndex = GetNavigationIndex(currentOverdriveIndex, 2, 2, Globals.GetInputDirection(inputDev.GetMoveVector()));

        if (navIndex != ignoreNavIndexVal)
        {
            currentOverdriveIndex = navIndex;

            SetCursorPosition(sbRef.odCardArray[currentOverdriveIndex].transform);

            this.currentSkill = (currentOverdriveIndex < eleOverdriveDict[currentElement].Count) ? eleOverdriveDict[currentElement][currentOverdriveIndex] : null;
        }
    }

    /// <summary>
    /// 3 by 4 grid over the spell cards; currentSkill comes from the page-offset entry, or is null
    /// past the list end.
    /// </summary>
    private void HandleSpellSelection()
    {
        int navIndex = GetNavigationIndex(currentSpellIndex, 3, 4, Globals.GetInputDirection(inputDev.GetMoveVector()));

        if (navIndex != ignoreNavIndexVal)
        {
            currentSpellIndex = navIndex;

            SetCursorPosition(sbRef.spellPage.cardArray[currentSpellIndex].transform);

            int spellIndexOffset = currentSpellPageIndex * SBSpellPageUI.MaxSpellCount;
            this.currentSkill = (currentSpellIndex + spellIndexOffset < eleSpellDict[currentElement].Count) ? eleSpellDict[currentElement][currentSpellIndex + spellIndexOffset] : null;
        }
    }

    /// <summary>
    /// Only player-card mode navigates. The row is one line of infoSkillList.Count cards, so Left
    /// and Right move along it and refresh the cards. Up and Down always change element inside
    /// GetNavigationIndex and return the sentinel, after which the first skill of the new element
    /// is opened and the page rebuilt.
    /// </summary>
    private void HandleInfoSelection()
    {
        if (!playerInfoSelected)
            return;

        int navIndex = GetNavigationIndex(sbRef.infoPage.currentSpellIndex, 1, infoSkillList.Count, Globals.GetInputDirection(inputDev.GetMoveVector()));

        if (navIndex != ignoreNavIndexVal)
        {
            sbRef.infoPage.currentSpellIndex = navIndex;
            this.currentSkill = infoSkillList[sbRef.infoPage.currentSpellIndex];
            sbRef.infoPage.UpdateInfoCards(infoSkillList, playerInfoSelectedType);
        }
        else
        {
            sbRef.infoPage.currentSpellIndex = 0;
            // GetNavigationIndex moved currentElementIndex to a tuple with at least one skill, so
            // index 0 exists.
            this.currentSkill = infoEleSkillTupleList[currentElementIndex].Second[0];
            LoadInfoPage();
        }
    }

    /// <summary>
    /// 3 by 1 grid over the tab objects.
    /// </summary>
    private void HandleTabSelection()
    {
        int navIndex = GetNavigationIndex(currentTabIndex, 3, 1, Globals.GetInputDirection(inputDev.GetMoveVector()));

        if (navIndex != ignoreNavIndexVal)
        {
            currentTabIndex = navIndex;
            SetCursorPosition(sbRef.tabArray[currentTabIndex].transform);
        }
    }

    /**
     * Returns new index based on given index
     * Returns ignoreNavIndexVal if index is not to update
     */
    private int GetNavigationIndex(int givenIndex, int givenRowCount, int givenColCount, InputDirection givenInputDir)
    {
        // No Input
        if (givenInputDir == InputDirection.None)
        {
            // Releasing the stick clears both timers and re-arms the long first-move delay, so
            // each tap moves one step.
            initNavDelayReset = true;
            navTimer.IsRunning = false;
            autoNavTimer.IsRunning = false;

            return givenIndex;
        }

        // While either timer runs the index stays put, which throttles a held direction.
        if (navTimer.IsRunning || autoNavTimer.IsRunning)
            return givenIndex;

        // Indices are row-major: index = row × colCount + col; e.g. in the 3 by 4 spell grid index
        // 6 is row 1, column 2.
        int newIndex = givenIndex;

        // Up Direction
        if (givenInputDir == InputDirection.Up)
        {
            // Up leaves the top row alone except on Info, where it cycles back to the previous
            // element that has skills, skipping empty ones, and returns the sentinel.
            if (givenIndex >= givenColCount)
            {
                newIndex = givenIndex - givenColCount;
            }
            else if (currentFocus == SBFocus.Info)
            {
                currentElementIndex = (int)Globals.TrueMod(currentElementIndex - 1, InfoElementCount);
                while (infoEleSkillTupleList[currentElementIndex].Second.Count == 0)
                {
                    currentElementIndex = (int)Globals.TrueMod(currentElementIndex - 1, InfoElementCount);
                }

                currentElement = infoEleSkillTupleList[currentElementIndex].First;
                SetInfoElementType();
                newIndex = ignoreNavIndexVal;

                sbRef.infoPage.arrowAnim.Play("PulseUp", -1, 0.0f);
            }
        }
        // Down Direction
        else if (givenInputDir == InputDirection.Down)
        {
            // Down moves a row unless already on the last; e.g. 6 becomes 10 in the 3 by 4 grid,
            // while 9 stays. On Info, with a single row, Down always cycles to the next element
            // with skills.
            if (givenIndex < ((givenRowCount - 1) * givenColCount))
            {
                newIndex = givenIndex + givenColCount;
            }
            else if (currentFocus == SBFocus.Info)
            {
                currentElementIndex = (int)Globals.TrueMod(currentElementIndex + 1, InfoElementCount);
                while (infoEleSkillTupleList[currentElementIndex].Second.Count == 0)
                {
                    currentElementIndex = (int)Globals.TrueMod(currentElementIndex + 1, InfoElementCount);
                }

                currentElement = infoEleSkillTupleList[currentElementIndex].First;
                SetInfoElementType();
                newIndex = ignoreNavIndexVal;

                sbRef.infoPage.arrowAnim.Play("PulseDown", -1, 0.0f);
            }
        }
        // Left Direction
        else if (givenInputDir == InputDirection.Left)
        {
            // (index + cols) % cols equals index % cols for non-negative indices, so Left moves
            // unless in the first column.
            if ((givenIndex + givenColCount) % (givenColCount) != 0)
            {
                newIndex = givenIndex - 1;

                if (currentFocus == SBFocus.Info)
                {
                    sbRef.infoPage.arrowAnim.Play("PulseLeft", -1, 0.0f);
                }
            }
            else if (currentFocus == SBFocus.Spell)
            {
                // Swap between spell pages
                if (currentSpellPageIndex > 0)
                {
                    // From page 1 the cursor lands in the last column of the same row on page 0:
                    // index + colCount - 1, e.g. 4 becomes 7.
                    currentSpellPageIndex--;

                    newIndex = givenIndex + givenColCount - 1;
                    
                    LoadSpellPage();
                }
                // Move back to previous page if not Chaos
                else if (currentElement != ElementType.Chaos)
                {
                    // Leaving page 0 to the left opens Overdrive, except for Chaos. The row picks
                    // the card: with 3 rows, index 0 gives 0 and 4 gives about 0.44, both below
                    // 0.45, so card 1; index 8 gives about 0.89, so card 3. This assignment comes
                    // after SetFocus, which reset the index to 0 because the focus came from
                    // Spell.
                    prevSpellIndex = givenIndex;
                    SetFocus(SBFocus.Overdrive);
                    currentOverdriveIndex = ((float)givenIndex / givenRowCount / givenRowCount) < 0.45f ? 1 : 3;
                    newIndex = ignoreNavIndexVal;
                }
            }
        }
        // Right Direction
        else if (givenInputDir == InputDirection.Right)
        {
            // Element Cards Only
            if (givenInputDir == InputDirection.Right && ((givenIndex + givenColCount) % (givenColCount) != (givenColCount - 1)))
            {
                // Right moves unless in the last column.
                newIndex = givenIndex + 1;

                if (currentFocus == SBFocus.Info)
                {
                    sbRef.infoPage.arrowAnim.Play("PulseRight", -1, 0.0f);
                }
            }
            // Move to Spell Page
            else if (currentFocus == SBFocus.Overdrive)
            {
                // From overdrive card 1 or 3, the right column, Right opens spell page 0; card 1
                // lands on index 0 and card 3 on 8, the start of the bottom row. If the spell page
                // was left from index 0 or 4, card 1 returns there instead; prevSpellIndex is then
                // cleared.
                currentSpellPageIndex = 0;
                SetFocus(SBFocus.Spell);

                if (givenInputDir == InputDirection.Right)
                {
                    currentSpellIndex = (givenIndex == 1) ? 0 : 8;

                    // Reset to last used spell and spell index
                    if (currentSpellIndex == 0)
                    {
                        if (prevSpellIndex == 0 || prevSpellIndex == 4)
                        {
                            currentSpellIndex = prevSpellIndex;
                        }
                    }
                }

                newIndex = ignoreNavIndexVal;
                prevSpellIndex = -1;
            }
            // Page Swapping Only
            else if (currentFocus == SBFocus.Spell)
            {
                // Incrememnt page if not last
                if (currentSpellPageIndex == 0 && currentElement != ElementType.Chaos)
                {
                    // From the last column of page 0, Right flips to page 1 except for Chaos and
                    // lands in the first column of the same row: index - (colCount - 1), e.g. 7
                    // becomes 4. On page 1 the last column goes no further.
                    currentSpellPageIndex++;

                    if (givenInputDir == InputDirection.Right)
                    {
                        newIndex = givenIndex - (givenColCount - 1);
                    }
                    LoadSpellPage();
                }
            }
        }

        // Any change, the sentinel included, plays a sound and arms a timer: card shuffle for Left
        // and Right on Info, paper flap for Up and Down on Info, a menu move sound elsewhere.
        if (newIndex != givenIndex)
        {
            if (currentFocus == SBFocus.Info)
            {
                if ((givenInputDir == InputDirection.Right) || (givenInputDir == InputDirection.Left))
                {
                    SoundManager.PlayAudio("CardShuffle");
                }
                else
                {
                    SoundManager.PlayAudio("PaperFlap0");
                }
            }
            else
            {
                SoundManager.PlayAudio("MenuMove");
            }

            // Set delay timer
            if (initNavDelayReset)
            {
                // The first step after neutral arms navTimer, built with 0.25; later steps while
                // still held arm autoNavTimer, built with 0.125.
                initNavDelayReset = false;
                navTimer.IsRunning = true;
            }
            else
            {
                autoNavTimer.IsRunning = true;
            }
        }
        // The new index, the unchanged index when nothing moved, or the sentinel.
        return newIndex;
    }
    #endregion
}
