/*
 * Drives the spell-book page that shows a player's four equipped skill cards in fixed slots, plus
 * an all-skills entry and confirm and cancel prompts. The slots are, in order, Basic, Dash,
 * Optional and Signature. Awake finds each CardSlot child and stores its parts in parallel arrays
 * indexed by slot, and Start highlights slot 0. Load sets the card icons from the player's
 * assigned skills and the prompt sprites from the input scheme. SetHighlightedCard recolours the
 * slots as the selection moves.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class SBPlayerPageUI : SBPlayerUI {
	//UI refs
	public static int maxPlayerCardCount = 4;
	
	/// <summary>
	/// Opaque dark grey applied to the background and icon of the slots that are not highlighted.
	/// </summary>
	public static Color unSelectedColor = new Color(.25f, .25f, .25f, 1);
	
	[HideInInspector]
	public Image selectPrompt, cancelPrompt;

	[HideInInspector]
	public GameObject allSkillsObj, allSkillsFocusedObj, allSkillsUnfocusedObj;

	[HideInInspector]
	public GameObject[] cardArray;
	[HideInInspector]
	public Text[] cardTextArray;
	[HideInInspector]
	public Image[] cardBGArray;
	[HideInInspector]
	public Animator[] cardAnimArray;
	[HideInInspector]
	public RectTransform[] cardBGTransArray;
	[HideInInspector]
	public GameObject[] cardSelArray;
	[HideInInspector]
	public Image[] newCardMarkerArray;
	[HideInInspector]
	public Image[] spellIconArray;

	public override void Awake () {
		base.Awake();
		//load animations
		transitionID = "PlayerPageTransition";
		timeToHide = 0.2f;
		
		hideHorizontal = false;
	
		selectPrompt = transform.Find("SelectPrompt").GetComponent<Image>();
		cancelPrompt = transform.Find("CancelPrompt").GetComponent<Image>();
		
		//EquippedSkills
		allSkillsObj = 	transform.Find("AllSkills").gameObject;
		allSkillsFocusedObj = 	allSkillsObj.transform.Find("Open").gameObject;
		allSkillsUnfocusedObj = allSkillsObj.transform.Find("Closed").gameObject;
		
		cardArray = new GameObject[maxPlayerCardCount];
		cardAnimArray = new Animator[maxPlayerCardCount];
		cardBGTransArray = new RectTransform[maxPlayerCardCount];
		cardSelArray = new GameObject[maxPlayerCardCount];
		newCardMarkerArray = new Image[maxPlayerCardCount];
		
		spellIconArray = new Image[maxPlayerCardCount];
		cardBGArray = new Image[maxPlayerCardCount];
		cardTextArray = new Text[maxPlayerCardCount];
		
		for(int i = 0; i < maxPlayerCardCount; i++) {
			// Slots are found as CardSlot0 to CardSlot3 under EquippedSkills, and every per-slot
			// array uses the same index i.
			GameObject cardObj = transform.Find("EquippedSkills/CardSlot"+i).gameObject;
			Transform cardTrans = cardObj.transform;
			
			cardArray[i] = cardObj;
			cardAnimArray[i] = cardObj.GetComponent<Animator>();
			cardBGTransArray[i] = cardTrans.Find("ArcanaBG").transform as RectTransform;
			cardSelArray[i] = cardTrans.Find("Highlight").gameObject;

			newCardMarkerArray[i] = cardTrans.Find("NewMarker").GetComponent<Image>();
			spellIconArray[i] = cardTrans.Find("SpellIcon").GetComponent<Image>();
			cardBGArray[i] = cardTrans.Find("ArcanaBG").GetComponent<Image>();
			cardTextArray[i] = cardTrans.Find("TypeText").GetComponent<Text>();
			TextManager.AddUIRef(string.Empty, cardTextArray[i]);
		}

		// Each slot's type label is registered again with a fixed key, in the slot order Basic,
		// Move, Standard, Signature, which is the order SetHighlightedCard and Load also use.
		TextManager.AddUIRef("spellBookUI-playerBasic", transform.Find("EquippedSkills/CardSlot0/TypeText").GetComponent<Text>());
		TextManager.AddUIRef("spellBookUI-playerMove", transform.Find("EquippedSkills/CardSlot1/TypeText").GetComponent<Text>());
		TextManager.AddUIRef("spellBookUI-playerStandard", transform.Find("EquippedSkills/CardSlot2/TypeText").GetComponent<Text>());
		TextManager.AddUIRef("spellBookUI-playerSignature", transform.Find("EquippedSkills/CardSlot3/TypeText").GetComponent<Text>());
		TextManager.AddUIRef("spellBookUI-playerAllArcana", transform.Find("AllSkills/Text").GetComponent<Text>());
		TextManager.AddUIRef("spellBookUI-playerSelect", transform.Find("SelectPrompt/Text").GetComponent<Text>());
		TextManager.AddUIRef("spellBookUI-playerCancel", transform.Find("CancelPrompt/Text").GetComponent<Text>());

	}

	public override void Start () {
		base.Start();

		SetHighlightedCard(0);
	}

	void OnEnable() {
		// Restarts the Signature slot's IdleSig animation from the beginning each time the page is
		// enabled. Unity runs Awake before the first OnEnable, so the animator array is already
		// filled.
		cardAnimArray[maxPlayerCardCount-1].Play("IdleSig", -1, 0);
	}

	/// <summary>
	/// Highlights one slot and dims the others. The new markers are set per equip type, whichever
	/// slot is highlighted.
	/// </summary>
	public void SetHighlightedCard(int cardIndex) {
		for(int i = 0; i < cardSelArray.Length; i++) {
			// An index of 4 or more, or a negative one, never matches i, so all four slots are
			// dimmed.
			if(cardIndex < 4 && i == cardIndex) {
				cardSelArray[i].SetActive(true);
				cardBGArray[i].color = Color.white;
				spellIconArray[i].color = Color.white;
				cardTextArray[i].color = Globals.uiSelectedColor;
			}
			else {
				cardSelArray[i].SetActive(false);
				cardBGArray[i].color = unSelectedColor;
				spellIconArray[i].color = unSelectedColor;
				cardTextArray[i].color = Globals.uiNotSelectedColor;
			}
		}
		
		//handle new card markers
		newCardMarkerArray[0].enabled = Player.NewSpellManager.GetUnlockCount(SpellBookUI.SkillEquipType.Basic) > 0;
		newCardMarkerArray[1].enabled = Player.NewSpellManager.GetUnlockCount(SpellBookUI.SkillEquipType.Dash) > 0;
		newCardMarkerArray[2].enabled = Player.NewSpellManager.GetUnlockCount(SpellBookUI.SkillEquipType.Optional) > 0;
		newCardMarkerArray[3].enabled = Player.NewSpellManager.GetUnlockCount(SpellBookUI.SkillEquipType.Signature) > 0;
	}

	/// <summary>
	/// For each equip type, playerSkillSlots gives the index in player.assignedSkills of the skill
	/// equipped in that slot, so all four types must be present.
	/// </summary>
	public void Load(Player player, Dictionary<SpellBookUI.SkillEquipType, int> playerSkillSlots) {
		spellIconArray[0].sprite = IconManager.GetSkillIcon(player.assignedSkills[playerSkillSlots[SpellBookUI.SkillEquipType.Basic]].skillID);
		spellIconArray[1].sprite = IconManager.GetSkillIcon(player.assignedSkills[playerSkillSlots[SpellBookUI.SkillEquipType.Dash]].skillID);
		spellIconArray[2].sprite = IconManager.GetSkillIcon(player.assignedSkills[playerSkillSlots[SpellBookUI.SkillEquipType.Optional]].skillID);
		spellIconArray[3].sprite = IconManager.GetSkillIcon(player.assignedSkills[playerSkillSlots[SpellBookUI.SkillEquipType.Signature]].skillID);
		
		// Prompt icons follow the player's input scheme and are set again on every Load.
		selectPrompt.sprite = GameUI.GetInputSprite(player.inputDevice.inputScheme, "Confirm");
		cancelPrompt.sprite = GameUI.GetInputSprite(player.inputDevice.inputScheme, "Cancel");
	}
}
