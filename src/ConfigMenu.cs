/*
 * Runs a key-rebinding menu: Awake collects the UI texts for each row, LoadMenu applies stored key
 * settings to the keyboard profile and shows the menu, and Update drives a small state machine
 * that either moves the highlighted row or, after a row is confirmed, waits for a key to bind.
 * Bindings are written straight into the keyboard profile through AssignKeyToInput, and the row
 * labels are redrawn from that profile by RefreshFields. ExitMenu and SaveSettings copy the
 * profile back into the stored input settings, so the profile is the shared state between loading,
 * editing and saving.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using local = Chaos.ChaosDeviceProfiles;
using InControl;
using System.Linq;

public class ConfigMenu : MonoBehaviour {
	/// <summary>
	/// Names every menu row; MouseAim, Reset and Back are actions rather than key bindings, so they
	/// have no entry in inputToHandleDict.
	/// </summary>
	public enum CInput {
		MoveUp,
		MoveDown,
		MoveLeft,
		MoveRight,
		Skill0,
		Skill1,
		Skill2,
		Skill3,
		Skill4,
		Skill5,
		Interact,
		Menu,
		MouseAim,
		Reset,
		Back,
		Map
	}

	/// <summary>
	/// Maps rows to handle names in the keyboard profile; the four move rows share two axis
	/// handles, and MoveDown and MoveLeft use the negative side of theirs. Menu uses "LeftTrigger",
	/// the same key LoadSettings matches for it.
	/// </summary>
	public Dictionary<CInput, string> inputToHandleDict = new Dictionary<CInput, string>
	{
		{CInput.MoveUp, "Vertical" },
		{CInput.MoveDown, "Vertical" },
		{CInput.MoveLeft, "Horizontal" },
		{CInput.MoveRight, "Horizontal" },
		{CInput.Skill0, "Skill0" },
		{CInput.Skill1, "Skill1" },
		{CInput.Skill2, "Skill2" },
		{CInput.Skill3, "Skill3" },
		{CInput.Skill4, "Skill4" },
		{CInput.Skill5, "Skill5" },
		{CInput.Map, "Map" },
		{CInput.Interact, "Interact" },
		{CInput.Menu, "LeftTrigger" }
	};

	/// <summary>
	/// The order of inputList is the row index used by navigation, highlighting and
	/// ConfirmSelected.
	/// </summary>
	private class ConfigMenuObjectReferences {
		public Dictionary<CInput, Text> fieldNameDict;
		public Dictionary<CInput, Text> fieldValueDict;
		public List<CInput> inputList;
		public GameObject confirmationWindow;
		public Image mouseAimFill;

		public ConfigMenuObjectReferences() {
			fieldNameDict = new Dictionary<CInput, Text>();
			fieldValueDict = new Dictionary<CInput, Text>();
			inputList = new List<CInput>();
		}

		/// <summary>
		/// The row is appended before its children are looked up, so it still counts for navigation
		/// when "Text" or "FieldValue" is absent; only texts that exist are stored and registered.
		/// </summary>
		public void SetRef(CInput givenCInput, Transform givenTrans) {
			inputList.Add(givenCInput);

			Transform trans = givenTrans.Find("Text");
			if(trans != null) {
				fieldNameDict[givenCInput] = trans.GetComponent<Text>();
				TextManager.AddUIRef(string.Empty, fieldNameDict[givenCInput]);
			}

			trans = givenTrans.Find("FieldValue");
			if (trans != null) {
				fieldValueDict[givenCInput] = trans.GetComponent<Text>();
				TextManager.AddUIRef(string.Empty, fieldValueDict[givenCInput]);
			}
		}
	}
	
	/// <summary>
	/// Shared by all instances and filled on the first key capture, so later scans reuse one array
	/// of every KeyCode value.
	/// </summary>
	private static UnityEngine.KeyCode[] keyCodeValues;
	public bool isActive = false;
	private ConfigMenuObjectReferences cmRef;

	/// <summary>
	/// Direction input must exceed 0.3 before it counts as a step up or down.
	/// </summary>
	private float minDeadRange = 0.3f;
	private int currentIndex;
	private CInput currentCInput;
	private bool inConfirmWindow;
	private bool exitConfirmWindow;
	/// <summary>
	/// Set after each step so a held direction moves one row only; cleared once no direction is
	/// held.
	/// </summary>
	private bool navLocked;
	/// <summary>
	/// Makes Update skip the frame the menu opens in, so the press that opened it is not also read
	/// as navigation or confirm.
	/// </summary>
	private bool firstFrame;
	
	private static UnityEngine.KeyCode[] KeyCodeValues {
		get {
			if(keyCodeValues == null) {
				keyCodeValues = (UnityEngine.KeyCode[]) System.Enum.GetValues(typeof(UnityEngine.KeyCode));
			}
			return keyCodeValues;
		}
	}

	private void Awake() {
		SetObjectReferences();
	}

	/// <summary>
	/// Row order here sets the indices: the fourteen SetRef rows take 0 to 13, Reset is 14 and Back
	/// is 15, so pressing Up on row 0 wraps to Back.
	/// </summary>
	private void SetObjectReferences() {
		cmRef = new ConfigMenuObjectReferences();

		cmRef.SetRef(CInput.MoveUp, transform.Find("Movement/Move0"));
		cmRef.SetRef(CInput.MoveDown, transform.Find("Movement/Move1"));
		cmRef.SetRef(CInput.MoveLeft, transform.Find("Movement/Move2"));
		cmRef.SetRef(CInput.MoveRight, transform.Find("Movement/Move3"));
		cmRef.SetRef(CInput.Skill0, transform.Find("Spells/Skill0"));
		cmRef.SetRef(CInput.Skill1, transform.Find("Spells/Skill1"));
		cmRef.SetRef(CInput.Skill2, transform.Find("Spells/Skill2"));
		cmRef.SetRef(CInput.Skill3, transform.Find("Spells/Skill3"));
		cmRef.SetRef(CInput.Skill4, transform.Find("Spells/Skill4"));
		cmRef.SetRef(CInput.Skill5, transform.Find("Spells/Skill5"));
		cmRef.SetRef(CInput.Interact, transform.Find("Other/Interact"));
		cmRef.SetRef(CInput.Menu, transform.Find("Other/Menu"));
		cmRef.SetRef(CInput.Map, transform.Find("Other/Map"));
		cmRef.SetRef(CInput.MouseAim, transform.Find("Other/MouseAim"));

		// The MouseAim row shows its state through this fill image instead of a value text.
		cmRef.mouseAimFill = transform.Find("Other/MouseAim/ButtonToggle/Fill").GetComponent<Image>();
		cmRef.fieldNameDict[CInput.Reset] = transform.Find("ResetText").GetComponent<Text>();
		// Reset and Back have only a name text, so highlighting colours just that.
		cmRef.inputList.Add(CInput.Reset);
		cmRef.fieldNameDict[CInput.Back] = transform.Find("BackText").GetComponent<Text>();
		cmRef.inputList.Add(CInput.Back);

		cmRef.confirmationWindow = transform.Find("PressAnyKey").gameObject;
		TextManager.AddUIRef("keyConfigMenu-anyKey", transform.Find("PressAnyKey/Text").GetComponent<Text>());
		cmRef.confirmationWindow.SetActive(false);

		TextManager.AddUIRef("keyConfigMenu-title", transform.Find("Title").GetComponent<Text>());
		// These texts were registered with an empty key in SetRef and are registered again here
		// under their localisation keys.
		TextManager.AddUIRef("keyConfigMenu-moveUp", cmRef.fieldNameDict[CInput.MoveUp]);
		TextManager.AddUIRef("keyConfigMenu-moveDown", cmRef.fieldNameDict[CInput.MoveDown]);
		TextManager.AddUIRef("keyConfigMenu-moveLeft", cmRef.fieldNameDict[CInput.MoveLeft]);
		TextManager.AddUIRef("keyConfigMenu-moveRight", cmRef.fieldNameDict[CInput.MoveRight]);
		TextManager.AddUIRef("keyConfigMenu-spell0", cmRef.fieldNameDict[CInput.Skill0]);
		TextManager.AddUIRef("keyConfigMenu-spell1", cmRef.fieldNameDict[CInput.Skill1]);
		TextManager.AddUIRef("keyConfigMenu-spell2", cmRef.fieldNameDict[CInput.Skill2]);
		TextManager.AddUIRef("keyConfigMenu-spell3", cmRef.fieldNameDict[CInput.Skill3]);
		TextManager.AddUIRef("keyConfigMenu-spell4", cmRef.fieldNameDict[CInput.Skill4]);
		TextManager.AddUIRef("keyConfigMenu-spell5", cmRef.fieldNameDict[CInput.Skill5]);
		TextManager.AddUIRef("keyConfigMenu-interact", cmRef.fieldNameDict[CInput.Interact]);
		TextManager.AddUIRef("keyConfigMenu-menu", cmRef.fieldNameDict[CInput.Menu]);
		TextManager.AddUIRef("keyConfigMenu-map", cmRef.fieldNameDict[CInput.Map]);
		TextManager.AddUIRef("keyConfigMenu-mouseAim", cmRef.fieldNameDict[CInput.MouseAim]);
		TextManager.AddUIRef("keyConfigMenu-setDefaults", cmRef.fieldNameDict[CInput.Reset]);
		TextManager.AddUIRef("keyConfigMenu-goBack", cmRef.fieldNameDict[CInput.Back]);
	}

	/// <summary>
	/// The index is reset only when opening from inactive; the Reset action calls this while
	/// active, so the selection stays on the Reset row.
	/// </summary>
	public void LoadMenu() {
		if (!isActive) {
			currentIndex = 0;
			firstFrame = true;
		}

		inConfirmWindow = false;
		exitConfirmWindow = false;
		isActive = true;

		LoadSettings();

		gameObject.SetActive(true);
		HighlightOption(currentIndex);
		RefreshFields();
	}

	/// <summary>
	/// Back and Cancel both call this with the default, so leaving the menu always saves.
	/// </summary>
	public void ExitMenu(bool saveSettings = true) {
		if (saveSettings) {
			SaveSettings();
		}

		isActive = false;
		gameObject.SetActive(false);
	}
	
	private void Update() {
		if(firstFrame) {
			// current input is carried over, adjust for that
			firstFrame = false;
			return;
		}
		
		if (inConfirmWindow) {
			// Leaving capture takes two frames: the frame that reads a key hides the window, and
			// the next frame returns to navigation with navLocked set so a held direction does not
			// move at once.
			if (exitConfirmWindow) {
				exitConfirmWindow = false;
				inConfirmWindow = false;
				navLocked = true;
			}
			else if (Input.GetKeyUp(UnityEngine.KeyCode.Escape) || InputKeyRecorded(currentCInput)) {
				exitConfirmWindow = true;
				cmRef.confirmationWindow.SetActive(false);
				RefreshFields();
			}
		}
		else {
			HandleNavigation();

			if(InputController.GetAnyDeviceButtonUp("Cancel") != null) {
				CancelSelected();
			}
			if (InputController.GetAnyDeviceButtonDown("Confirm") != null) {
				ConfirmSelected();
			}
		}
	}

	/// <summary>
	/// Rows without a value text or a handle (MouseAim, Reset, Back) are skipped; MouseAim is shown
	/// through its fill image.
	/// </summary>
	private void RefreshFields() {
		cmRef.mouseAimFill.enabled = ChaosInputDevice.allowMouseAim;

		foreach (KeyValuePair<CInput, Text> field in cmRef.fieldValueDict) {
			if(field.Value == null || !inputToHandleDict.ContainsKey(field.Key)) {
				continue;
			}
			
			// The flag selects the negative side for MoveDown and MoveLeft, so each move row shows
			// one half of its axis.
			if(field.Key.ToString().Contains("Move")) {
				field.Value.text = (local.KeyboardProfile.GetSourceAsString(inputToHandleDict[field.Key], field.Key == CInput.MoveDown || field.Key == CInput.MoveLeft));
			}
			else {
				field.Value.text = (local.KeyboardProfile.GetSourceAsString(inputToHandleDict[field.Key]));
			}
		}
	}

	/// <summary>
	/// Scans every key code in enum order and binds the first one pressed this frame; Escape and
	/// Return are skipped, so they can never be bound here.
	/// </summary>
	private bool InputKeyRecorded(CInput givenInput) {
		if (Input.anyKeyDown) {
			foreach (UnityEngine.KeyCode kcode in KeyCodeValues) {
				if (kcode == UnityEngine.KeyCode.Escape || kcode == UnityEngine.KeyCode.Return) {
					continue;
				}
				if (UnityEngine.Input.GetKeyDown(kcode)) {
					AssignKeyToInput(givenInput, kcode);
					SoundManager.PlayConfirmAudio();
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// For move rows both keys of the current axis are copied and only one side is replaced:
	/// rebinding MoveLeft to A sets the negative key to A and keeps the existing right key.
	/// </summary>
	private void AssignKeyToInput(CInput givenInput, UnityEngine.KeyCode givenKey) {
		if(givenInput.ToString().Contains("Move")) {
			UnityKeyCodeAxisSource axisSource = local.KeyboardProfile.GetSource((givenInput == CInput.MoveUp || givenInput == CInput.MoveDown) ? "Vertical" : "Horizontal") as UnityKeyCodeAxisSource;
			UnityKeyCodeAxisSource newAxisSource = new UnityKeyCodeAxisSource(axisSource.negativeKeyCode, axisSource.positiveKeyCode);

			bool negativeSide = givenInput == CInput.MoveDown || givenInput == CInput.MoveLeft;
			if (negativeSide) {
				newAxisSource.negativeKeyCode = givenKey;
			}
			else {
				newAxisSource.positiveKeyCode = givenKey;
			}

			local.SetNewKeyboardSource(local.KeyboardProfile, inputToHandleDict[givenInput], newAxisSource, negativeSide);
		}
		else {
			// Other rows get a single-key button source in place of the old one.
			local.SetNewKeyboardSource(local.KeyboardProfile, inputToHandleDict[givenInput], UnityInputDeviceProfile.KeyCodeButton(givenKey), false);
		}
	}

	private void RequestConfirm() {
		inConfirmWindow = true;
		cmRef.confirmationWindow.SetActive(true);
	}
	private void ConfirmSelected() {
		currentCInput = cmRef.inputList[currentIndex];
		switch (currentCInput) {
			case CInput.MouseAim:
				ChaosInputDevice.allowMouseAim = !ChaosInputDevice.allowMouseAim;
				RefreshFields();
				SoundManager.PlayConfirmAudio();
			break;
			case CInput.Reset:
				// LoadMenu reapplies the reset settings to the profile through LoadSettings, so
				// the shown keys match the defaults.
				GameDataManager.gameSettings.inputSettings.Reset();
				LoadMenu();
				RefreshFields();
				SoundManager.PlayConfirmAudio();
			break;
			case CInput.Back:
				ExitMenu();
			break;
			default:
				// Binding rows open the capture window; Update then waits for a key.
				RequestConfirm();
			break;
		}
	}

	private void CancelSelected() {
		ExitMenu();
	}

	/// <summary>
	/// A hover passes its row index; -1 means read the direction instead. A hover on the row
	/// already selected also falls through to the direction check.
	/// </summary>
	private void HandleNavigation(int givenIndex = -1) {
		if(givenIndex != -1 && givenIndex != currentIndex) {
			currentIndex = givenIndex;
		}
		else {
			switch (GetInputDirection()) {
				case InputDirection.Up:
					if (!navLocked) {
						currentIndex--;
						if (currentIndex < 0) {
							currentIndex = (cmRef.inputList.Count - 1);
						}
					}
					break;
				case InputDirection.Down:
					if (!navLocked) {
						currentIndex++;
						if (currentIndex >= cmRef.inputList.Count) {
							currentIndex = 0;
						}
					}
					break;
				// No direction held: unlock and return without redrawing.
				default:
					navLocked = false;
					return;
			}
		}

		// The sound plays only on an unlocked step, so a hover right after a step is silent.
		if (!navLocked) {
			SoundManager.PlayAudio("MenuMove");
		}
		HighlightOption(currentIndex);
		navLocked = true;
	}
	
	private void HighlightOption(int givenIndex) {
		CInput checkCIn;
		for (int i = 0; i < cmRef.inputList.Count; i++) {
			checkCIn = cmRef.inputList[i];
			if (i == givenIndex) {
				// highlight everything
				if (cmRef.fieldNameDict.ContainsKey(checkCIn)) {
					cmRef.fieldNameDict[cmRef.inputList[i]].color = Globals.uiSelectedColor;
				}
				if (cmRef.fieldValueDict.ContainsKey(checkCIn)) {
					cmRef.fieldValueDict[cmRef.inputList[i]].color = Globals.uiSelectedColor;
				}
			}
			else {
				if (cmRef.fieldNameDict.ContainsKey(checkCIn)) {
					cmRef.fieldNameDict[cmRef.inputList[i]].color = Globals.uiNotSelectedColor;
				}
				if (cmRef.fieldValueDict.ContainsKey(checkCIn)) {
					cmRef.fieldValueDict[cmRef.inputList[i]].color = Globals.uiNotSelectedColor;
				}
			}
		}
	}

	/// <summary>
	/// Down is tested first, so when both sides pass the threshold the selection moves down.
	/// </summary>
	private InputDirection GetInputDirection() {
		if (InputManager.ActiveDevice.Direction.Down.Value > minDeadRange) {
			return InputDirection.Down;
		}
		else if (InputManager.ActiveDevice.Direction.Up.Value > minDeadRange) {
			return InputDirection.Up;
		}
		return InputDirection.None;
	}

	/// <summary>
	/// Called from UI hover events with a row index; ignored while a key is being captured.
	/// </summary>
	public void FieldHovered(int value) {
		if (!inConfirmWindow) {
			HandleNavigation(value);
		}
	}
	
	public void FieldClicked() {
		if (!inConfirmWindow) {
			ConfirmSelected();
		}
	}
	
	/// <summary>
	/// Stored keys are matched by name, so unknown names are ignored and missing ones leave the
	/// profile unchanged; button sprites are reloaded even when there are no settings.
	/// </summary>
	public void LoadSettings() {
		InputSettings settings = GameDataManager.gameSettings.inputSettings;
		if (settings != null) {
			ChaosInputDevice.allowMouseAim = settings.useMouseAim;
			foreach (KeyValuePair<string, UnityEngine.KeyCode> kvp in settings.inputKeyDict) {
				switch (kvp.Key) {
					case "MoveUp":
						AssignKeyToInput(CInput.MoveUp, kvp.Value);
						break;
					case "MoveDown":
						AssignKeyToInput(CInput.MoveDown, kvp.Value);
						break;
					case "MoveLeft":
						AssignKeyToInput(CInput.MoveLeft, kvp.Value);
						break;
					case "MoveRight":
						AssignKeyToInput(CInput.MoveRight, kvp.Value);
						break;
					case "Skill0":
						AssignKeyToInput(CInput.Skill0, kvp.Value);
						break;
					case "Skill1":
						AssignKeyToInput(CInput.Skill1, kvp.Value);
						break;
					case "Skill2":
						AssignKeyToInput(CInput.Skill2, kvp.Value);
						break;
					case "Skill3":
						AssignKeyToInput(CInput.Skill3, kvp.Value);
						break;
					case "Skill4":
						AssignKeyToInput(CInput.Skill4, kvp.Value);
						break;
					case "Skill5":
						AssignKeyToInput(CInput.Skill5, kvp.Value);
						break;
					case "Interact":
						AssignKeyToInput(CInput.Interact, kvp.Value);
						break;
					case "LeftTrigger":
						AssignKeyToInput(CInput.Menu, kvp.Value);
						break;
					case "Map":
						AssignKeyToInput(CInput.Map, kvp.Value);
					break;
				}
			}
		}

		GameUI.LoadInputButtonSprites();
	}

	public void SaveSettings() {
		if (GameDataManager.gameSettings.inputSettings == null) {
			GameDataManager.gameSettings.inputSettings = new InputSettings();
		}
		
		InputSettings settings = GameDataManager.gameSettings.inputSettings;
		settings.useMouseAim = ChaosInputDevice.allowMouseAim;

		InputControlSource currentSource;
		// Iterating a copy of the keys lets the loop overwrite values without enumerating the
		// dictionary being changed. Only keys already stored are written back.
		List<string> keyCopy = new List<string>(settings.inputKeyDict.Keys);
		foreach (string key in keyCopy) {
			if (key.Contains("Move")) {
				currentSource = (key == "MoveUp" || key == "MoveDown") ? local.KeyboardProfile.GetSource("Vertical") : local.KeyboardProfile.GetSource("Horizontal");
				// MoveDown and MoveLeft read the negative key of their axis, MoveUp and MoveRight
				// the positive one.
				settings.inputKeyDict[key] = (key == "MoveDown" || key == "MoveLeft") ? (currentSource as UnityKeyCodeAxisSource).negativeKeyCode : (currentSource as UnityKeyCodeAxisSource).positiveKeyCode;
			}
			else {
				// Button rows store only the first key of their source.
				settings.inputKeyDict[key] = ((local.KeyboardProfile.GetSource(key) as UnityKeyCodeSource).keyCodeList[0]);
			}
		}

		GameDataManager.SaveSettings();

		GameUI.LoadInputButtonSprites();
		GameUI.RefreshCDUI();
		
	}
}
