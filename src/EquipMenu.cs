/*
 * Lets a player rearrange six skill slots (indices 0 to 5) and one stock skill (index 6, equal to
 * maxSkillCount) while the player's state machine is paused. A first Confirm or click marks the
 * skill to move, and a second one swaps it with the selected slot; IsSignificantSkill decides
 * which skills may not be displaced, and such attempts play an error sound. Holding the EquipMenu
 * button with a stock skill allows a quick swap into whichever skill button is held, after which
 * the menu closes on the next frame. Focus is shared with the inventory menu through SwapFocus,
 * and UI references are found lazily the first time SetUIButtonsToMatchInputDev runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class EquipMenu : MonoBehaviour
{
    public Player player;
    public LowerHUD parentHUD;
    [HideInInspector]
    public bool referencesFound;

    private Image[] buttonImages;
    private Image[] skillIcons;
    private Image[] skillBorders;

    private int navigationIndex;
    private int maxSkillCount;

    private GameObject skillSelectedBorder;
    private Text swapText;
    private GameObject swapPrompt;
    [HideInInspector]
    public GameObject dropPrompt;
    private Image selectionBorder;

    private Color swapTextColor;
    private Color selectionColor;
    /// <summary>
    /// Colour used to pulse the border of the skill picked for swapping.
    /// </summary>
    private Color skillToSwapColor = Color.green;
    private float fadeAlphaValue = 1.0f;
    private bool fadeOut;

    private Vector2 cursorVector;
    private bool inputReceived;
    private bool currentlySwapping;
    /// <summary>
    /// Skill picked by the first Confirm; stays null while no swap is in progress or when an empty
    /// slot is picked.
    /// </summary>
    public Player.SkillState skillToSwap;
    /// <summary>
    /// Slot index of skillToSwap, where 6 means the stock slot and -1 means none.
    /// </summary>
    private int skillToSwapIndex;
    private GameObject stockSkillBar;

    /// <summary>
    /// Set by SkillClicked so the next Update handles the click as a Confirm press.
    /// </summary>
    private bool menuClicked;

    /// <summary>
    /// Set by a quick swap; the next Update closes the menu instead of handling input.
    /// </summary>
    private bool quickSwapCompleted;

    [HideInInspector]
    public InventoryMenu inventoryMenu;
    [HideInInspector]
    public GameObject infoWindow;
    [HideInInspector]
    public Text infoText;

    private void Awake()
    {
        maxSkillCount = 6;

        TextManager.AddUIRef("playerMenu-spellsTitle", transform.Find("TitleBar/Text").GetComponent<Text>());
        TextManager.AddUIRef("playerMenu-swapping", transform.Find("SwapText").GetComponent<Text>());
        TextManager.AddUIRef("playerMenu-swapPrompt", transform.Find("SwapPrompt/Text").GetComponent<Text>());
        TextManager.AddUIRef("playerMenu-dropPrompt", transform.Find("DropPrompt/Text").GetComponent<Text>());
    }

    public void Release()
    {
        ExitMenu(false);
        player = null;
    }

    private void Update()
    {
        // Nothing runs while the inventory menu has focus or no player is bound.
        if (player == null || !hasFocus) { return; }

        HandleSelectionColor();

        // Closing is left to the frame after the quick swap, so the swap and its sound finish
        // first.
        if (quickSwapCompleted)
        {
            ExitMenu();
            return;
        }

        // While the quick-swap button is held, normal navigation and confirming are suspended.
        if (HandleQuickSwap()) { return; }

        HandleNavigation();

        if (player.inputDevice.GetButtonDown("Confirm") || menuClicked)
        {
            menuClicked = false;
            // First press: remember the selected slot and its skill, with the stock skill taken
            // when the stock slot is selected.
            if (!currentlySwapping)
            {
                currentlySwapping = true;
                skillToSwapIndex = navigationIndex;
                skillToSwap = skillToSwapIndex < maxSkillCount ? player.assignedSkills[skillToSwapIndex] : skillToSwap = player.stockSkill;
                SelectSlot(navigationIndex);
                SoundManager.PlayAudio("Equip");
                return;
            }
            else
            {
                // Second press on a skill-bar slot: the two skills trade places, or the stock
                // skill trades with this slot.
                if (navigationIndex < maxSkillCount)
                {
                    //if a skill is selected and casting another, or an empty is selected and casting a skill
                    if ((skillToSwap == null && player.assignedSkills[navigationIndex] == null) ||
                        (skillToSwapIndex == maxSkillCount && IsSignificantSkill(player.assignedSkills[navigationIndex], skillToSwap)))
                    {
                        SelectSlot(navigationIndex);
                    }

                    string stringToAssign = player.assignedSkills[navigationIndex] == null ? string.Empty : player.assignedSkills[navigationIndex].skillID;

                    // Moving between two bar slots: the source slot first receives the target's
                    // skill ID, and the target receives skillToSwap's ID further down.
                    if (skillToSwapIndex < maxSkillCount)
                    {
                        player.AssignSkillSlot(skillToSwapIndex, stringToAssign, false);
                    }
                    else
                    {
                        // A stock skill may not displace a protected slot, so the swap stops with
                        // an error sound and the selection stays active.
                        if (IsSignificantSkill(player.assignedSkills[navigationIndex], skillToSwap))
                        {
                            SoundManager.PlayAudio("MenuError");
                            return;
                        }
                        else
                        {
                            player.stockSkill = player.assignedSkills[navigationIndex];
                        }
                    }

                    stringToAssign = skillToSwap == null ? string.Empty : skillToSwap.skillID;

                    player.AssignSkillSlot(navigationIndex, stringToAssign, false);
                }
                else if (skillToSwapIndex < maxSkillCount)
                {
                    if (IsSignificantSkill(player.assignedSkills[skillToSwapIndex], player.stockSkill))
                    {
                        SoundManager.PlayAudio("MenuError");
                        return;
                    }

                    player.AssignSkillSlot(skillToSwapIndex, player.stockSkill.skillID, false);
                    player.stockSkill = skillToSwap;
                    SelectSlot(navigationIndex);
                }
            }

            // Reached after a completed swap, or when both presses were on the stock slot; the
            // swap state is cleared and the menu reloaded without moving the cursor.
            currentlySwapping = false;
            skillBorders[skillToSwapIndex].color = Color.white;

            skillToSwap = null;
            skillToSwapIndex = -1;
            SoundManager.PlayAudio("Equip");
            parentHUD.cooldownUI.RefreshEntries();
            LoadEquipMenu(false);
        }
        else if (GameUI.PlayerLeftMenu(player))
        {
            skillToSwap = null;
            skillToSwapIndex = -1;

            if (currentlySwapping)
            {
                currentlySwapping = false;
                SelectSlot(navigationIndex);
            }
            else
            {
                ExitMenu();
            }
        }
    }

    private void HandleSelectionColor()
    {
        // Alpha ping-pongs between 0.6 and 1.0 at one unit per second, reversing at each bound, so
        // one full pulse takes about 0.8 seconds.
        if (fadeAlphaValue >= 1.0f && !fadeOut || fadeAlphaValue <= .6f && fadeOut)
        {
            fadeOut = !fadeOut;
        }

        fadeAlphaValue += Time.deltaTime * (fadeOut ? -1 : 1.0f);

        selectionColor.a = fadeAlphaValue;
        selectionBorder.color = selectionColor;

        swapTextColor.a = fadeAlphaValue;
        swapText.color = swapTextColor;

        if (currentlySwapping)
        {
            skillToSwapColor.a = fadeAlphaValue;
            skillBorders[skillToSwapIndex].color = skillToSwapColor;
        }
    }

    /// <summary>
    /// Returns true when incomingSkill may not replace skillToReplace. With a basic incoming skill
    /// this is true unless the target is also basic; otherwise it is true when the target is a
    /// signature, basic or dash skill, and false for empty slots.
    /// </summary>
    private bool IsSignificantSkill(Player.SkillState skillToReplace, Player.SkillState incomingSkill = null)
    {
        //dash only
        if (incomingSkill != null && incomingSkill.isBasic) { return !(skillToReplace != null && skillToReplace.isBasic); }
        //signature, basic, dash
        return (skillToReplace != null && (skillToReplace.isSignature || skillToReplace.isBasic || skillToReplace.isDash)) ? true :
                    ((skillToReplace != null && skillToReplace.isBasic) || incomingSkill != null && incomingSkill.isBasic);
    }

    private bool HandleQuickSwap()
    {
        // GetButton checks held state, so holding EquipMenu and then a skill button performs the
        // swap; a protected target plays an error sound and leaves the menu open.
        if (!quickSwapCompleted && player.inputDevice.GetButton("EquipMenu") && player.stockSkill != null) //Quickswap
        {
            skillBorders[6].color = Color.green;
            swapText.gameObject.SetActive(true);
            swapPrompt.SetActive(false);

            for (int a = 0; a < player.assignedSkills.Length; a++)
            {
                if (player.inputDevice.GetButton("Skill" + a))
                {
                    if (!IsSignificantSkill(player.assignedSkills[a], player.stockSkill))
                    {
                        Player.SkillState temp = player.assignedSkills[a];
                        player.AssignSkillSlot(a, player.stockSkill.skillID, false);
                        // The stock skill now holds the displaced slot skill, which may be null if
                        // the slot was empty.
                        player.stockSkill = temp;
                        // temp here is still populated
                        SoundManager.PlayAudio("Equip");
                        parentHUD.cooldownUI.RefreshEntries();
                        quickSwapCompleted = true;
                        player.lowerHUD.equipMenuActive = false;
                        break;
                    }
                    else
                    {
                        SoundManager.PlayAudio("MenuError");
                    }
                }
            }

            // True for every frame the quick-swap button is held, even when no swap happened.
            return true;
        }
        else if (!currentlySwapping)
        {
            skillSelectedBorder.transform.position = skillBorders[navigationIndex].transform.position;
            skillBorders[6].color = Color.white;
            swapText.gameObject.SetActive(false);
            swapPrompt.SetActive(true);
        }

        return false;
    }

    private void HandleNavigation()
    {
        cursorVector = player.inputDevice.GetMoveVector();

        // Hysteresis: a move registers once the stick passes 0.3 and the next one only after it
        // falls below 0.2, so a held stick moves one slot at a time.
        if (inputReceived)
        {
            if (cursorVector.magnitude < 0.2f) { inputReceived = false; }
        }
        else if (cursorVector.magnitude > 0.3f)
        {
            SoundManager.PlayAudio("MenuMove");
            inputReceived = true;

            if (Mathf.Abs(cursorVector.x) > Mathf.Abs(cursorVector.y))
            {
                // Horizontal input does nothing on the stock slot, since it has no horizontal
                // neighbours.
                if (navigationIndex == maxSkillCount) { return; }
                navigationIndex = ChangeHorizontalIndex(navigationIndex, cursorVector.x > 0);
                SelectSlot(navigationIndex);
            }
            else if (cursorVector.y > 0f)
            {
                if (navigationIndex == maxSkillCount)
                {
                    // Moving up from the stock slot lands on the last bar slot, index 5.
                    navigationIndex = 5;
                }
                SelectSlot(navigationIndex);
            }
            else
            {
                // Moving down goes to the stock slot if it holds a skill; otherwise focus passes
                // to the inventory, unless a swap is pending.
                if (player.stockSkill != null && player.stockSkill.skillID != string.Empty && navigationIndex < maxSkillCount)
                {
                    navigationIndex = maxSkillCount;
                    SelectSlot(navigationIndex);
                }
                else if (!currentlySwapping)
                {
                    bool grantInvNav = navigationIndex < maxSkillCount;
                    SwapFocus(false, grantInvNav);
                }
            }
        }
    }

    private int ChangeHorizontalIndex(int navIndex, bool increment)
    {
        // Wraps within the six bar slots: 0 moving left gives (0 - 1 + 6) % 6 = 5, and 5 moving
        // right gives 0.
        return (navIndex + (increment ? 1 : -1) + maxSkillCount) % maxSkillCount;
    }

    /// <summary>
    /// Selects the slot in the skill bar to be changed
    /// </summary>
    public void SelectSlot(int navIndex)
    {
        // During a swap every border except the picked one is reset, then slots the swap cannot
        // target are dimmed to half brightness.
        if (currentlySwapping)
        {
            for (int a = 0; a < 7; a++)
            {
                if (a != skillToSwapIndex)
                {
                    skillBorders[a].color = Color.white;
                }
            }
            swapText.gameObject.SetActive(true);
            swapPrompt.SetActive(false);

            // Picked from the stock slot: bar slots the stock skill may not replace are dimmed.
            if (skillToSwapIndex == maxSkillCount) //dim out lower priority skills
            {
                for (int a = 0; a < maxSkillCount; a++)
                {
                    if (IsSignificantSkill(player.assignedSkills[a], player.stockSkill))
                    {
                        skillBorders[a].color = Vector4.one * 0.5f;
                        skillIcons[a].color = Vector4.one * 0.5f;
                    }
                }
            }
            else //dim out the stocked skill - have to work around if the skill is basic or signature
            {
                // Picked from a bar slot: the stock slot is dimmed when the stock skill may not
                // replace the picked skill and the stock holds a skill.
                if (IsSignificantSkill(skillToSwap, player.stockSkill) && player.stockSkill != null && player.stockSkill.skillID != string.Empty)
                {
                    skillBorders[6].color = Vector4.one * 0.5f;
                    skillIcons[6].color = Vector4.one * 0.5f;
                }
            }
        }
        else
        {
            swapText.gameObject.SetActive(false);
            swapPrompt.SetActive(true);

            for (int a = 0; a < 7; a++)
            {
                skillIcons[a].color = Color.white;
                // Outside a swap, protected bar slots get a gray border so they stand apart from
                // slots that can be freely replaced.
                skillBorders[a].color = (a < maxSkillCount && IsSignificantSkill(player.assignedSkills[a])) ? Color.gray : Color.white;
            }
        }

        navigationIndex = navIndex;
        skillSelectedBorder.transform.position = skillBorders[navigationIndex].transform.position;

        // The info window is only updated while this menu has focus, showing the highlighted
        // skill's name in colour above its description.
        if (hasFocus)
        {
            Player.SkillState currentSkill = null;
            if (navIndex < maxSkillCount)
            {
                currentSkill = player.assignedSkills[navIndex];
            }
            else
            {
                currentSkill = player.stockSkill;
            }

            if (currentSkill != null)
            {
                infoText.text = "[<color=#FFCC00>" + TextManager.GetSkillName(currentSkill.skillID) + "</color>]\n" +
                    TextManager.GetSkillDescription(currentSkill.skillID, currentSkill.IsEmpowered, currentSkill.element == ElementType.Chaos);
            }
            else
            {
                infoText.text = string.Empty;
            }
        }
    }

    public void LoadEquipMenu(bool resetIndices = true)
    {
        currentlySwapping = false;
        // Taking focus before anything else also triggers the lazy reference lookup that the steps
        // below depend on.
        SwapFocus(true);
        // The player's state machine is paused while the menu is open; ExitMenu returns it to
        // Idle.
        player.fsm.ChangeState("Paused");
        SetUIButtonsToMatchInputDev();

        for (int a = 0; a < 7; a++)
        {
            skillBorders[a].color = Color.white;
        }

        for (int i = 0; i < player.assignedSkills.Length; i++)
        {
            if (player.assignedSkills[i] == null)
            {
                skillIcons[i].gameObject.SetActive(false);
            }
            else
            {
                skillIcons[i].gameObject.SetActive(true);
                skillIcons[i].GetComponent<Image>().sprite = IconManager.GetSkillIcon(player.assignedSkills[i].skillID);
            }
        }

        // Without a stock skill the stock bar is hidden and the cursor starts at slot 0; otherwise
        // it starts on the stock slot.
        if (player.stockSkill == null || player.stockSkill.skillID == string.Empty)
        {
            if (resetIndices)
            {
                navigationIndex = 0;
            }
            stockSkillBar.SetActive(false);
        }
        else
        {
            if (resetIndices)
            {
                navigationIndex = maxSkillCount;
            }
            stockSkillBar.SetActive(true);
            skillIcons[maxSkillCount].sprite = IconManager.GetSkillIcon(player.stockSkill.skillID);
        }

        SelectSlot(navigationIndex);
        SoundManager.PlayMenuAudio(true);
    }

    private void SetUIButtonsToMatchInputDev()
    {
        // The first call looks up all UI references; every call re-applies the slot button sprites
        // for the current input scheme.
        ChaosInputDevice.InputScheme curScheme = player.inputDevice.inputScheme;

        if (!referencesFound)
        {
            referencesFound = true;
            buttonImages = new Image[6];
            // Seven borders and icons: six bar slots plus the stock slot at index 6.
            skillBorders = new Image[7];
            skillIcons = new Image[7];
            for (int a = 0; a < 6; a++)
            {
                buttonImages[a] = transform.Find("EquipBar/ButtonIcons/Button" + (a + 1).ToString()).GetComponent<Image>();
                skillBorders[a] = transform.Find("EquipBar/Skills/Skill" + (a + 1).ToString()).GetComponent<Image>();
                skillIcons[a] = skillBorders[a].transform.Find("SkillIcon").GetComponent<Image>();
            }

            stockSkillBar = transform.Find("StockSkillBar").gameObject;
            skillBorders[6] = transform.Find("StockSkillBar/StockSkill").GetComponent<Image>();
            skillIcons[6] = skillBorders[6].transform.Find("SkillIcon").GetComponent<Image>();

            skillSelectedBorder = transform.Find("EquipBar/SkillSelectedBorder").gameObject;
            selectionBorder = skillSelectedBorder.GetComponent<Image>();
            selectionColor = selectionBorder.color;

            swapText = transform.Find("SwapText").GetComponent<Text>();
            swapTextColor = swapText.color;
            swapText.gameObject.SetActive(false);

            swapPrompt = transform.Find("SwapPrompt").gameObject;
            swapPrompt.transform.Find("ButtonIcon").GetComponent<Image>().sprite = GameUI.GetInputSprite(curScheme, "Confirm");
            swapPrompt.SetActive(false);

            dropPrompt = transform.Find("DropPrompt").gameObject;
            dropPrompt.transform.Find("ButtonIcon").GetComponent<Image>().sprite = GameUI.GetInputSprite(curScheme, "Interact");
            dropPrompt.SetActive(false);
        }



        for (int a = 0; a < 6; a++)
        {
            buttonImages[a].sprite = GameUI.GetInputSprite(curScheme, "Slot" + a);
        }
    }

    public void ExitMenu(bool playAudio = true)
    {
        if (player != null)
        {
            // Each assigned skill applies its slot through SetSkillSlot before the menu closes.
            foreach (Player.SkillState skill in player.assignedSkills)
            {
                if (skill != null)
                {
                    skill.SetSkillSlot();
                }
            }

            // The player only returns to Idle from Paused, so other states are left untouched.
            if (player.fsm.currentStateName == "Paused")
            {
                player.fsm.ChangeState("Idle");
            }
        }

        quickSwapCompleted = false;
        skillToSwap = null;
        skillToSwapIndex = -1;
        currentlySwapping = false;

        if (playAudio) { SoundManager.PlayMenuAudio(false); }
        gameObject.SetActive(false);
    }

    private void SwapFocus(bool takeFocus = false, bool giveNavIndex = false)
    {
        SetFocus(takeFocus);
        // The inventory takes the opposite focus and only receives the cursor index when there is
        // no stock skill and giveNavIndex is set; otherwise it receives -1.
        inventoryMenu.SetFocus(!takeFocus, (player.stockSkill == null && giveNavIndex) ? navigationIndex : -1);
    }

    public void SetFocus(bool status, int incIndex = -1)
    {
        SetUIButtonsToMatchInputDev();
        hasFocus = status;
        skillSelectedBorder.SetActive(status);
        swapPrompt.SetActive(status);

        if (status)
        {
            // An index handed over from the inventory is folded into the bar, e.g. 8 % 6 = 2; it
            // is ignored when a stock skill exists.
            if (incIndex > -1 && player.stockSkill == null)
            {
                navigationIndex = incIndex % maxSkillCount;
            }
            if (navigationIndex >= 0)
            {
                SelectSlot(navigationIndex);
            }
        }

        // Marking input as received makes the stick return to neutral before the newly focused
        // menu moves again.
        inputReceived = true;
    }

    /// <summary>
    /// Whether this menu, rather than the inventory menu, currently handles input.
    /// </summary>
    private bool hasFocus;

    public void SkillClicked(int slotNumber)
    {
        // Mouse clicks are ignored for non-keyboard players when more than one player is active.
        if (!player.IsKeyboardInput && GameController.activePlayers.Length > 1) { return; }

        navigationIndex = slotNumber;
        // The swap itself is handled by the next Update through menuClicked.
        menuClicked = true;
        SwapFocus(true, false);
    }

    public void SkillHovered(int slotNumber)
    {
        if (!player.IsKeyboardInput && GameController.activePlayers.Length > 1) { return; }

        // Hovering only moves the highlight and takes focus; nothing is swapped.
        navigationIndex = slotNumber;
        SelectSlot(slotNumber);
        SwapFocus(true, false);
    }
}
