/*
 * Drives the spell-book page that shows a scrolling strip of skill cards, the selected skill's
 * name and description, element tabs and an arcana-type badge. Awake finds every child object by
 * name and stores it in arrays and dictionaries, and registers the texts with TextManager. The
 * scene must contain those exact child names: Transform.Find returns null for a missing name, and
 * the following .gameObject or GetComponent call then throws. After that, UpdateTabs,
 * UpdateInfoCards and UpdateArcanaType redraw the page by switching objects on and off and writing
 * text. UpdateInfoCards reads the shared fields currentSpellIndex and isSignatureType.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class SBCardInfoPageUI : SBPlayerUI {
	//UI refs
	[HideInInspector]
	public GameObject[] cardArray;
	[HideInInspector]
	public GameObject[] overdriveArray;
	[HideInInspector]
	public Image[] iconArray;
	[HideInInspector]
	public Text titleText, descText;

	//UI ref prompts
	[HideInInspector]
	public Image swapPrompt, backPrompt;

	[HideInInspector]
	public Transform pageBG;
	[HideInInspector]
	public Animator arrowAnim;
	
	[HideInInspector]
	public GameObject selectArrowsObj;
	
	[HideInInspector]
	public GameObject eleTabsObj, eleTabsSelObj;
	
	/// <summary>
	/// Index into the list passed to UpdateInfoCards; that skill supplies the title and description
	/// and sits on card slot 2 of the strip.
	/// </summary>
	[HideInInspector]
	public int currentSpellIndex;
	
	public Dictionary<ElementType, GameObject> eleTabDict;
	public Dictionary<ElementType, GameObject> eleTabSelDict;
	public Dictionary<ElementType, GameObject> miniEleIconDict;
	public Dictionary<SpellBookUI.SkillEquipType, GameObject> equipTypeDict;
	
	public Dictionary<ElementType, Image> eleNewTabDict;
	public Image[] newCardMarkerArray;
	
	public GameObject arcanaTypesObj;

	/// <summary>
	/// Passed on to TextManager.GetSkillDescription when the description is built.
	/// </summary>
	[HideInInspector]
	public bool isSignatureType;

	public override void Awake () {
		base.Awake();
		
		//load animations
		transitionID = "InfoPageTransition";
		timeToHide = 0.18f;
		
		// All four per-card arrays have the same length, so index i refers to the same card in
		// each of them.
		cardArray = new GameObject[SpellBookUI.maxInfoCardCount];
		overdriveArray = new GameObject[SpellBookUI.maxInfoCardCount];
		iconArray = new Image[SpellBookUI.maxInfoCardCount];
		newCardMarkerArray = new Image[SpellBookUI.maxInfoCardCount];
		
		//bg
		pageBG = transform.Find("BackgroundImage");
		
		//cards
		Transform cardsTrans = transform.Find("Cards");
		for(int i = 0; i < SpellBookUI.maxInfoCardCount; i++) {
			// Cards are expected as children Card0, Card1 and so on under Cards, each with
			// OverdriveImage, SpellIcon and NewMarker children.
			cardArray[i] = cardsTrans.transform.Find("Card"+i).gameObject;
			overdriveArray[i] = cardArray[i].transform.Find("OverdriveImage").gameObject;
			iconArray[i] = cardArray[i].transform.Find("SpellIcon").GetComponent<Image>();
			newCardMarkerArray[i] = cardArray[i].transform.Find("NewMarker").GetComponent<Image>();
		}
		
		titleText = transform.Find("TitleText").GetComponent<Text>();
		descText = transform.Find("DescriptionText").GetComponent<Text>();
		
		selectArrowsObj = base.gameObject.transform.Find("SelectArrows").gameObject;
		arrowAnim = selectArrowsObj.GetComponent<Animator>();
		
		swapPrompt = transform.Find("SwapPrompt").GetComponent<Image>();
		backPrompt = transform.Find("BackPrompt").GetComponent<Image>();
		
		// Title and description are registered with an empty key and get their text per skill in
		// UpdateInfoCards; the two prompt labels get fixed spellBookUI keys.
		TextManager.AddUIRef(string.Empty, titleText);
		TextManager.AddUIRef(string.Empty, descText);
		TextManager.AddUIRef("spellBookUI-cardSelect", transform.Find("SwapPrompt/Text").GetComponent<Text>());
		TextManager.AddUIRef("spellBookUI-cardCancel", transform.Find("BackPrompt/Text").GetComponent<Text>());

		// These lookups use the same Text components that were just registered through AddUIRef
		// above.
		TextManager.SpellBookUITextRefs.Add(TextManager.GetUITextRef(titleText));
		TextManager.SpellBookUITextRefs.Add(TextManager.GetUITextRef(descText));

		InitElementalTabs();
		InitMiniElementIndicator();
		InitSkillEquipTypes();
	}

	/// <summary>
	/// Maps each equip type to its badge under ArcanaTypes; UpdateArcanaType shows exactly one of
	/// them.
	/// </summary>
	private void InitSkillEquipTypes() {
		Transform arcanaTrans = transform.Find("ArcanaTypes");
		arcanaTypesObj = arcanaTrans.gameObject;
		equipTypeDict = new Dictionary<SpellBookUI.SkillEquipType, GameObject>();
		equipTypeDict[SpellBookUI.SkillEquipType.Basic] = arcanaTrans.Find(SpellBookUI.SkillEquipType.Basic.ToString()).gameObject;
		// Not all child names match enum names: Dash uses the Movement object and Optional uses
		// Standard, while Basic and Signature use their enum names.
		equipTypeDict[SpellBookUI.SkillEquipType.Dash] = arcanaTrans.Find("Movement").gameObject;
		equipTypeDict[SpellBookUI.SkillEquipType.Optional] = arcanaTrans.Find("Standard").gameObject;
		equipTypeDict[SpellBookUI.SkillEquipType.Signature] = arcanaTrans.Find(SpellBookUI.SkillEquipType.Signature.ToString()).gameObject;
	}

	/// <summary>
	/// Builds three lookups keyed by the same six elements and found by enum name: the plain tabs,
	/// the selected-tab overlays and the new-marker images.
	/// </summary>
	private void InitElementalTabs() {
		Transform eleTabsTrans = transform.Find("ElementTabs");
		eleTabsObj = eleTabsTrans.gameObject;
		eleTabDict = new Dictionary<ElementType, GameObject>();
		eleTabDict[ElementType.Fire] = eleTabsTrans.Find(ElementType.Fire.ToString()).gameObject;
		eleTabDict[ElementType.Air] = eleTabsTrans.Find(ElementType.Air.ToString()).gameObject;
		eleTabDict[ElementType.Earth] = eleTabsTrans.Find(ElementType.Earth.ToString()).gameObject;
		eleTabDict[ElementType.Lightning] = eleTabsTrans.Find(ElementType.Lightning.ToString()).gameObject;
		eleTabDict[ElementType.Water] = eleTabsTrans.Find(ElementType.Water.ToString()).gameObject;
		eleTabDict[ElementType.Chaos] = eleTabsTrans.Find(ElementType.Chaos.ToString()).gameObject;
		
		Transform eleTabsSelTrans = transform.Find("SelectedElementTabs");
		eleTabsSelObj = eleTabsSelTrans.gameObject;
		eleTabSelDict = new Dictionary<ElementType, GameObject>();
		eleTabSelDict[ElementType.Fire] = eleTabsSelTrans.Find(ElementType.Fire.ToString()).gameObject;
		eleTabSelDict[ElementType.Air] = eleTabsSelTrans.Find(ElementType.Air.ToString()).gameObject;
		eleTabSelDict[ElementType.Earth] = eleTabsSelTrans.Find(ElementType.Earth.ToString()).gameObject;
		eleTabSelDict[ElementType.Lightning] = eleTabsSelTrans.Find(ElementType.Lightning.ToString()).gameObject;
		eleTabSelDict[ElementType.Water] = eleTabsSelTrans.Find(ElementType.Water.ToString()).gameObject;
		eleTabSelDict[ElementType.Chaos] = eleTabsSelTrans.Find(ElementType.Chaos.ToString()).gameObject;
		
		Transform newMarkersTrans = transform.Find("NewElementMarkers");
		eleNewTabDict = new Dictionary<ElementType, Image>();
		eleNewTabDict[ElementType.Fire] = newMarkersTrans.Find(ElementType.Fire.ToString()).GetComponent<Image>();
		eleNewTabDict[ElementType.Air] = newMarkersTrans.Find(ElementType.Air.ToString()).GetComponent<Image>();
		eleNewTabDict[ElementType.Earth] = newMarkersTrans.Find(ElementType.Earth.ToString()).GetComponent<Image>();
		eleNewTabDict[ElementType.Lightning] = newMarkersTrans.Find(ElementType.Lightning.ToString()).GetComponent<Image>();
		eleNewTabDict[ElementType.Water] = newMarkersTrans.Find(ElementType.Water.ToString()).GetComponent<Image>();
		eleNewTabDict[ElementType.Chaos] = newMarkersTrans.Find(ElementType.Chaos.ToString()).GetComponent<Image>();

	}

	private void InitMiniElementIndicator() {
		Transform miniEleIconTrans = transform.Find("ElementIcons");
		miniEleIconDict = new Dictionary<ElementType, GameObject>();
		miniEleIconDict[ElementType.Fire] = miniEleIconTrans.Find(ElementType.Fire.ToString()).gameObject;
		miniEleIconDict[ElementType.Air] = miniEleIconTrans.Find(ElementType.Air.ToString()).gameObject;
		miniEleIconDict[ElementType.Earth] = miniEleIconTrans.Find(ElementType.Earth.ToString()).gameObject;
		miniEleIconDict[ElementType.Lightning] = miniEleIconTrans.Find(ElementType.Lightning.ToString()).gameObject;
		miniEleIconDict[ElementType.Water] = miniEleIconTrans.Find(ElementType.Water.ToString()).gameObject;
		miniEleIconDict[ElementType.Chaos] = miniEleIconTrans.Find(ElementType.Chaos.ToString()).gameObject;
	}

	/// <summary>
	/// Shows only newElement's selected overlay. For each element, the new marker is switched on
	/// when NewSpellManager reports at least one unlock for that element under the given equip
	/// type. Only the keys of eleTabSelDict are visited, so eleNewTabDict needs the same keys.
	/// </summary>
	public void UpdateTabs(ElementType newElement, SpellBookUI.SkillEquipType playerInfoSelectedType) {
		foreach(KeyValuePair<ElementType, GameObject> kv in eleTabSelDict) {
			if(kv.Key == newElement) {
				kv.Value.SetActive(true);
			}
			else {
				kv.Value.SetActive(false);
			}
			
			if(Player.NewSpellManager.GetUnlockCount(playerInfoSelectedType, kv.Key) > 0) {
				eleNewTabDict[kv.Key].enabled = true;
			}
			else {
				eleNewTabDict[kv.Key].enabled = false;
			}
		}
	}	


	/// <summary>
	/// Fills the card strip as a window over infoSkillList, placed around currentSpellIndex, then
	/// writes that skill's name and description.
	/// </summary>
	public void UpdateInfoCards(List<Player.SkillState> infoSkillList, SpellBookUI.SkillEquipType playerInfoSelectedType) {
		int cardSkillIndex = 0;
		for(int i = 0; i < SpellBookUI.maxInfoCardCount; i++) {
			// Card i shows the skill at currentSpellIndex + i - 2. With currentSpellIndex 0, cards
			// 0 and 1 map to -2 and -1 and are hidden, card 2 shows skill 0 and card 3 shows skill
			// 1.
			cardSkillIndex = (currentSpellIndex + i - 2);
			// Slots that fall before the start or past the end of the list are hidden, and their
			// new marker is switched off as well.
			if(cardSkillIndex < 0 || cardSkillIndex >= infoSkillList.Count) {
				cardArray[i].SetActive(false);
				newCardMarkerArray[i].enabled = false;
			}
			else {
				Player.SkillState skillState = infoSkillList[cardSkillIndex];
				
				cardArray[i].SetActive(true);
				iconArray[i].sprite = IconManager.GetSkillIcon(skillState.skillID);
				
				// The marker depends on both the skill and the equip type, so one skill can be
				// marked under one type and not under another.
				if(Player.NewSpellManager.HasRecord(skillState.skillID, playerInfoSelectedType)) {
					newCardMarkerArray[i].enabled = true;
				}
				else {
					newCardMarkerArray[i].enabled = false;
				}
			}
		}
		
		// Unlike the card loop, this indexes the list without a range check. currentSpellIndex
		// must therefore lie inside infoSkillList, and the list must not be empty.
		titleText.text = TextManager.GetSkillName(infoSkillList[currentSpellIndex].skillID);
		// The last argument is true only for Chaos skills.
		descText.text = TextManager.GetSkillDescription(infoSkillList[currentSpellIndex].skillID, isSignatureType, 
				infoSkillList[currentSpellIndex].element == ElementType.Chaos);
	}
	
	public void UpdateArcanaType(Player.SkillState currentSkill = null) {
		SpellBookUI.SkillEquipType infoType;
		
		// Flags are tested in the order Basic, Dash, Signature, so a skill with several flags set
		// gets the first match; a skill with none of them counts as Optional.
		if(currentSkill.isBasic) {
			infoType = SpellBookUI.SkillEquipType.Basic;
		}
		else if(currentSkill.isDash) {
			infoType = SpellBookUI.SkillEquipType.Dash;
		}
		else if(currentSkill.isSignature) {
			infoType = SpellBookUI.SkillEquipType.Signature;
		}
		else {
			infoType = SpellBookUI.SkillEquipType.Optional;
		}
		
		foreach(KeyValuePair<SpellBookUI.SkillEquipType, GameObject> kv in equipTypeDict) {
			if(kv.Key == infoType) {
				kv.Value.SetActive(true);
			}
			else {
				kv.Value.SetActive(false);
			}
		}
	}
}
