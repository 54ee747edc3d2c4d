/*
 * Drives the spell-book page that lists the six elements, each with an icon, a name, an
 * unlocked-skill counter and a new marker, and lets a player move the selection up and down. Awake
 * finds the children under Elements and stores them in per-element dictionaries. Start then finds
 * the parent SpellBookUI, which receives each newly chosen element. Load fills the counters and
 * the highlight and sets loaded. After that, HandleElementSelection keeps currentElementIndex,
 * currentElement and the highlight in step.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class SBElementPageUI : SBPlayerUI {
	public Transform eleTrans;
	public bool loaded;
	
	public ElementType currentElement;
	public int currentElementIndex;

	public SpellBookUI spellBookUI;
	/// <summary>
	/// Moving highlight panel; SetElementEntries places it over the selected element's row.
	/// </summary>
	RectTransform selectionBGTrans;
	
	public Dictionary<ElementType, GameObject> eleIconDict;
	public Dictionary<ElementType, GameObject> eleIconSelDict;
	public Dictionary<ElementType, Text> eleTextDict;
	public Dictionary<ElementType, Text> eleCounterDict;
	public Dictionary<ElementType, Image> eleNewDict;

	public override void Awake () {
		base.Awake();
		//load animations
		transitionID = "ElementPageTransition";
		timeToHide = 0.18f;
		
		eleTrans = transform.Find("Elements");
		selectionBGTrans = eleTrans.Find("SelectionBG").transform as RectTransform;

		InitElementIcons();
		InitElementTxt();
	}
	
	public override void Start () {
		base.Start();
		
		// This is set in Start, not in Awake, so selection input must not be handled before Start
		// has run.
		spellBookUI = GetComponentInParent<SpellBookUI>();
	}

	/// <summary>
	/// Element names get a per-element key such as spellBookUI-elementFire. Counters are registered
	/// with an empty key, and SetElementCounts writes their text.
	/// </summary>
	public void InitElementTxt() {
		eleTextDict = new Dictionary<ElementType, Text>();
		eleTextDict[ElementType.Fire] = eleTrans.Find("Fire/ElementText").GetComponent<Text>();
		eleTextDict[ElementType.Air] = eleTrans.Find("Air/ElementText").GetComponent<Text>();
		eleTextDict[ElementType.Earth] = eleTrans.Find("Earth/ElementText").GetComponent<Text>();
		eleTextDict[ElementType.Lightning] = eleTrans.Find("Lightning/ElementText").GetComponent<Text>();
		eleTextDict[ElementType.Water] = eleTrans.Find("Water/ElementText").GetComponent<Text>();
		eleTextDict[ElementType.Chaos] = eleTrans.Find("Chaos/ElementText").GetComponent<Text>();

		foreach(KeyValuePair<ElementType, Text> kv in eleTextDict) {
			TextManager.AddUIRef("spellBookUI-element" + kv.Key.ToString(), kv.Value);
		}

		eleCounterDict = new Dictionary<ElementType, Text>();
		eleCounterDict[ElementType.Fire] = eleTrans.Find("Fire/ElementCounter").GetComponent<Text>();
		eleCounterDict[ElementType.Air] = eleTrans.Find("Air/ElementCounter").GetComponent<Text>();
		eleCounterDict[ElementType.Earth] = eleTrans.Find("Earth/ElementCounter").GetComponent<Text>();
		eleCounterDict[ElementType.Lightning] = eleTrans.Find("Lightning/ElementCounter").GetComponent<Text>();
		eleCounterDict[ElementType.Water] = eleTrans.Find("Water/ElementCounter").GetComponent<Text>();
		eleCounterDict[ElementType.Chaos] = eleTrans.Find("Chaos/ElementCounter").GetComponent<Text>();

		foreach(KeyValuePair<ElementType, Text> kv in eleCounterDict) {
			TextManager.AddUIRef(string.Empty, kv.Value);
		}
	}

	/// <summary>
	/// Each element's row under Elements, named after the enum value, must hold ElementIcon,
	/// ElementSelIcon and NewMarker children.
	/// </summary>
	public void InitElementIcons() {
		eleIconDict = new Dictionary<ElementType, GameObject>();
		eleIconDict[ElementType.Fire] = eleTrans.Find(ElementType.Fire.ToString() + "/ElementIcon").gameObject;
		eleIconDict[ElementType.Air] = eleTrans.Find(ElementType.Air.ToString() + "/ElementIcon").gameObject;
		eleIconDict[ElementType.Earth] = eleTrans.Find(ElementType.Earth.ToString() + "/ElementIcon").gameObject;
		eleIconDict[ElementType.Lightning] = eleTrans.Find(ElementType.Lightning.ToString() + "/ElementIcon").gameObject;
		eleIconDict[ElementType.Water] = eleTrans.Find(ElementType.Water.ToString() + "/ElementIcon").gameObject;
		eleIconDict[ElementType.Chaos] = eleTrans.Find(ElementType.Chaos.ToString() + "/ElementIcon").gameObject;

		eleIconSelDict = new Dictionary<ElementType, GameObject>();
		eleIconSelDict[ElementType.Fire] = eleTrans.Find(ElementType.Fire.ToString() + "/ElementSelIcon").gameObject;
		eleIconSelDict[ElementType.Air] = eleTrans.Find(ElementType.Air.ToString() + "/ElementSelIcon").gameObject;
		eleIconSelDict[ElementType.Earth] = eleTrans.Find(ElementType.Earth.ToString() + "/ElementSelIcon").gameObject;
		eleIconSelDict[ElementType.Lightning] = eleTrans.Find(ElementType.Lightning.ToString() + "/ElementSelIcon").gameObject;
		eleIconSelDict[ElementType.Water] = eleTrans.Find(ElementType.Water.ToString() + "/ElementSelIcon").gameObject;
		eleIconSelDict[ElementType.Chaos] = eleTrans.Find(ElementType.Chaos.ToString() + "/ElementSelIcon").gameObject;
		
		eleNewDict = new Dictionary<ElementType, Image>();
		eleNewDict[ElementType.Fire] = eleTrans.Find(ElementType.Fire.ToString() + "/NewMarker").GetComponent<Image>();
		eleNewDict[ElementType.Air] = eleTrans.Find(ElementType.Air.ToString() + "/NewMarker").GetComponent<Image>();
		eleNewDict[ElementType.Earth] = eleTrans.Find(ElementType.Earth.ToString() + "/NewMarker").GetComponent<Image>();
		eleNewDict[ElementType.Lightning] = eleTrans.Find(ElementType.Lightning.ToString() + "/NewMarker").GetComponent<Image>();
		eleNewDict[ElementType.Water] = eleTrans.Find(ElementType.Water.ToString() + "/NewMarker").GetComponent<Image>();
		eleNewDict[ElementType.Chaos] = eleTrans.Find(ElementType.Chaos.ToString() + "/NewMarker").GetComponent<Image>();
	}

	/// <summary>
	/// Gives currentElement the selected icon and colour and restores the normal icon and colour on
	/// the others. Only the keys of eleIconSelDict are visited, so the text and counter
	/// dictionaries need the same keys.
	/// </summary>
	public void SetElementEntries() {
		foreach(KeyValuePair<ElementType, GameObject> kv in eleIconSelDict) {
			if(currentElement == kv.Key) {
				kv.Value.SetActive(true);
				eleTextDict[kv.Key].color = Globals.uiSelectedColor;
				eleCounterDict[kv.Key].color = Globals.uiSelectedColor;
				
				// The panel moves to the row that holds the selected icon, not to the icon itself.
				selectionBGTrans.position = (kv.Value.transform.parent as RectTransform).position;
			}
			else {
				kv.Value.SetActive(false);
				
				eleTextDict[kv.Key].color = SpellBookUI.uiTxtColor;
				eleCounterDict[kv.Key].color = SpellBookUI.uiTxtColor;
			}
		}
	}
	
	public void SetElementCounts(Player player) {
		foreach(KeyValuePair<ElementType, Text> kv in eleCounterDict) {
			string finalCountValue;
			
			int total = Player.elementSkillDict[kv.Key].Count;
			int unlocked = 0;
			
			for(int i = 0; i < total; i++) {
				// Every skill ID listed for the element in Player.elementSkillDict must also be a
				// key of player.skillsDict, or this lookup throws.
				if(player.skillsDict[Player.elementSkillDict[kv.Key][i]].isUnlocked) {
					unlocked++;
				}
			}
				
			// For example, 3 unlocked skills out of 8 gives the text 3/8, and an element with no
			// skills shows 0/0.
			finalCountValue = unlocked + "/" + total;
			kv.Value.text = finalCountValue;
			
			// Called with the element alone, unlike the info page tabs, which also pass an equip
			// type.
			if(Player.NewSpellManager.GetUnlockCount(kv.Key) > 0) {
				eleNewDict[kv.Key].enabled = true;
			}
			else {
				eleNewDict[kv.Key].enabled = false;
			}
		}
	}
	
	public void HandleElementSelection(ChaosInputDevice inputDev) {
		InputDirection vectorDir = Globals.GetInputDirection(inputDev.GetMoveVector());
		
		// When PreHandleSelection rejects the input, nothing changes and PostHandleSelection is
		// not called.
		bool validInput = PreHandleSelection(vectorDir);
		
		if(!validInput) {
			return;
		}
		
		bool selectionMade = false;
		
		if(vectorDir == InputDirection.Up) {
			selectionMade = true;
			// Adding 5 modulo 6 steps back by one with wrap-around: index 0 becomes 5 and index 3
			// becomes 2, which avoids the negative result of subtracting 1 at 0.
			currentElementIndex = (currentElementIndex + 5) % 6;
		}
		else if(vectorDir == InputDirection.Down) {
			selectionMade = true;
			// Steps forward by one with wrap-around, so index 5 becomes 0.
			currentElementIndex = (currentElementIndex + 1) % 6;
		}
		
		// Left, Right or no direction leave selectionMade false, so an accepted input of that kind
		// changes nothing and PostHandleSelection is skipped.
		if(selectionMade) {
			currentElement = Globals.IntToElement(currentElementIndex);
			spellBookUI.currentElement = currentElement;
			SetElementEntries();
			PostHandleSelection();
		}
	}
	
	/// <summary>
	/// Counters are set first, then the highlight; loaded is set only after both.
	/// </summary>
	public void Load(Player player) {
		SetElementCounts(player);
		SetElementEntries();
		loaded = true;
	}
}
