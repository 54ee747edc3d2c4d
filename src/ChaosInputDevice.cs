/*
 * Wraps one InControl device behind named logical buttons such as "Skill0" or "Confirm", plus move
 * and aim vectors. Each name is resolved through buttonMapping to one or more InputControlTypes.
 * Construction and every device change run InitInputScheme, which detects keyboard or gamepad from
 * the device name, rebuilds the mapping table and, for gamepads, guesses the pad family. Outside
 * co-op the inputDev getter follows InputManager.ActiveDevice, so a single player can switch
 * between keyboard and pad and the table is rebuilt on the switch. Queries go through that getter
 * first and return a neutral value when no device is attached.
 */
using System.Collections.Generic;
using InControl;
using Chaos;
using UnityEngine;

public class ChaosInputDevice{
	/// <summary>
	/// Shared by all instances; mouse aim applies only to the keyboard scheme.
	/// </summary>
	public static bool allowMouseAim = true;
	public static bool allowRightStick = false;
	public enum GamePadType{
		XBox, PS, Switch
	}
	public GamePadType gamePadType;
	/// <summary>
	/// GetAimVector and GetMouseDist read its attackOriginTrans, so a keyboard instance used for
	/// aiming needs a player.
	/// </summary>
	public Player player; //Used for mouseAim
	InputDevice _inputDev;
	public enum InputScheme{
		Gamepad,Keyboard
	}
	public InputScheme inputScheme;
	public Dictionary<string,List<InputControlType>> buttonMapping;
	public ChaosInputDevice(InputDevice newInputDev, Player newPlayer = null){
		buttonMapping = new Dictionary<string,List<InputControlType>> ();
		_inputDev = newInputDev;
		InitInputScheme (_inputDev);
		player = newPlayer;
	}

	/// <summary>
	/// In co-op the stored device is kept. Otherwise each read adopts the active device and, when
	/// it has changed, re-runs InitInputScheme.
	/// </summary>
	public InputDevice inputDev{
		get{
			if (!GameController.coopOn) {
				if (_inputDev != InputManager.ActiveDevice) {
					_inputDev = InputManager.ActiveDevice;
					InitInputScheme (_inputDev);
				}
			}
			return _inputDev;
		}
		set{
			_inputDev = value;
		}
	}

	public void InitInputScheme(InputDevice newInputDev){
		inputScheme = GetInputScheme (newInputDev);
		InitButtonMapping ();
		if (inputScheme == InputScheme.Gamepad) {
			InitGamePadType (newInputDev);
		}
	}
	/// <summary>
	/// Matching uses the lowercased name, and PlayStation names are tested first. Any name that
	/// matches neither group is treated as Switch. For example, "Xbox One Controller" contains
	/// "xbox" and yields XBox.
	/// </summary>
	public void InitGamePadType(InputDevice newInputDev){
		if (newInputDev.Name.ToLower ().Contains ("playstation")
			|| newInputDev.Name.ToLower ().Contains ("ps4")
			|| newInputDev.Name.ToLower ().Contains ("ps3")
			|| newInputDev.Name.ToLower ().Contains ("ps2")) {
			gamePadType = GamePadType.PS;
		} else if (newInputDev.Name.ToLower ().Contains ("xbox")
			|| newInputDev.Name.ToLower ().Contains ("360")
			|| newInputDev.Name.ToLower ().Contains ("one")
			|| newInputDev.Name.ToLower ().Contains ("x-box")) {
			gamePadType = GamePadType.XBox;
		} else {
			gamePadType = GamePadType.Switch;
		}
	}
	/// <summary>
	/// The test is case-sensitive, so the name must contain "Keyboard" exactly as written.
	/// </summary>
	public InputScheme GetInputScheme(InputDevice newInputDev){
		if (newInputDev.Name.Contains ("Keyboard")) {
			return InputScheme.Keyboard;
		}
		return InputScheme.Gamepad;
	}

	/// <summary>
	/// Each call replaces every list, so re-running it on a device change leaves no stale entries.
	/// The keyboard branch uses the Targets that ChaosKeyboardProfile assigns (Button13, Menu,
	/// Button10), which is how rebound keys reach these logical buttons.
	/// </summary>
	public void InitButtonMapping(){
		#region ButtonsMapping
		for (int i = 0; i < 6; i++) {
			buttonMapping ["Skill" + i] = new List<InputControlType> ();
		}
		buttonMapping ["Skill0"].Add (InputControlType.Action3);
		buttonMapping ["Skill1"].Add (InputControlType.Action1);
		buttonMapping ["Skill2"].Add (InputControlType.Action4);
		buttonMapping ["Skill3"].Add (InputControlType.Action2);
		buttonMapping ["Skill4"].Add (InputControlType.LeftBumper);
		buttonMapping ["Skill5"].Add (InputControlType.RightBumper);
		buttonMapping ["EquipMenu"] = new List<InputControlType> ();
		buttonMapping ["EquipMenu"].Add (InputControlType.LeftTrigger);
		buttonMapping ["Overdrive"] = new List<InputControlType> ();
		buttonMapping ["Overdrive"].Add (InputControlType.RightTrigger);
		buttonMapping ["Map"] = new List<InputControlType> ();
		buttonMapping ["Map"].Add (InputControlType.Select);
		buttonMapping ["Map"].Add (InputControlType.RightStickButton);
		buttonMapping ["Confirm"] = new List<InputControlType> ();
		buttonMapping ["Cancel"] = new List<InputControlType> ();
		buttonMapping ["Interact"] = new List<InputControlType> ();
		buttonMapping ["Menu"] = new List<InputControlType> ();

		if (inputScheme == InputScheme.Gamepad) {
			buttonMapping ["Confirm"].Add (InputControlType.Action1);
			buttonMapping ["Cancel"].Add (InputControlType.Action2);
			buttonMapping ["Interact"].Add (InputControlType.Action3);
			buttonMapping ["Menu"].Add (InputControlType.Start);
		} else {
			buttonMapping ["Confirm"].Add (InputControlType.Button13);
			buttonMapping ["Cancel"].Add (InputControlType.Menu);
			buttonMapping ["Interact"].Add (InputControlType.Button10);
			buttonMapping ["Menu"].Add (InputControlType.Menu);
		}
		#endregion
	}

	/// <summary>
	/// Returns true if any control mapped to the name was pressed this frame. A name missing from
	/// buttonMapping throws KeyNotFoundException rather than returning false; the same holds for
	/// GetButtonUp and GetButton.
	/// </summary>
	public bool GetButtonDown(string buttonName){
		if (inputDev == null) {
			return false;
		}
		for (int i = 0; i < buttonMapping [buttonName].Count; i++) {
			if (inputDev.GetControl (buttonMapping [buttonName] [i]).WasPressed) {
				return true;
			}
		}
		return false;
	}
	public bool GetButtonUp(string buttonName){
		if (inputDev == null) {
			return false;
		}
		for (int i = 0; i < buttonMapping [buttonName].Count; i++) {
			if (inputDev.GetControl (buttonMapping [buttonName] [i]).WasReleased) {
				return true;
			}
		}
		return false;
	}
	public bool GetButton(string buttonName){
		if (inputDev == null) {
			return false;
		}
		for (int i = 0; i < buttonMapping [buttonName].Count; i++) {
			if (inputDev.GetControl (buttonMapping [buttonName] [i]).IsPressed) {
				return true;
			}
		}
		return false;
	}

	public bool IsMouseAim{
		get{
			return allowMouseAim && inputScheme == InputScheme.Keyboard;
		}
	}

	/// <summary>
	/// The cast to Vector2 drops z, so this is the distance in the XY plane from the attack origin
	/// to the mouse's world point under Camera.main.
	/// </summary>
	public float GetMouseDist{
		get{
			return ((Vector2)(Camera.main.ScreenToWorldPoint(Input.mousePosition) - player.attackOriginTrans.position)).magnitude;
		}
	}




	/// <summary>
	/// With a keyboard and mouse aim, returns the unit direction from the attack origin to the
	/// cursor. Otherwise the movement direction is reused as the aim.
	/// </summary>
	public Vector2 GetAimVector(){
		if (inputDev == null) {
			return Vector2.zero;
		}
		if (allowMouseAim && inputScheme == InputScheme.Keyboard) {
			return ((Vector2)(Camera.main.ScreenToWorldPoint(Input.mousePosition) - player.attackOriginTrans.position)).normalized;
		}
		return GetMoveVector ();
	}

	Vector2 currentInputVector;
	public bool isMoving;
	/// <summary>
	/// Uses the left stick unless it is inside InputController.lowerDeadZone, in which case the
	/// D-pad is read instead, except on devices whose Meta contains "XBox One". The result is
	/// always normalized, so stick tilt strength is lost. D-pad up-right gives about (0.707,
	/// 0.707), and no input gives zero.
	/// </summary>
	public Vector2 GetMoveVector(){
		if (inputDev == null) {
			return Vector2.zero;
		}
		currentInputVector = inputDev.LeftStick.Vector;
		// inputDev was read on the line above, so _inputDev is already current when its Meta is
		// checked.
		if (!_inputDev.Meta.ToString().Contains("XBox One") && currentInputVector.magnitude < InputController.lowerDeadZone) {
			return (new Vector2 (
				(inputDev.DPadLeft ? -1 : inputDev.DPadRight ? 1 : 0),
				(inputDev.DPadDown ? -1 : inputDev.DPadUp ? 1 : 0)
			)).normalized;
		}
		return currentInputVector.normalized;
	}

	/// <summary>
	/// Any enum value other than the four directions returns false.
	/// </summary>
	public bool DirectionWasPressed(InputDirection givenDir){
		if (inputDev == null) {
			return false;
		}
		switch (givenDir){
		case InputDirection.Up:
			return inputDev.Direction.Up.WasPressed;
		case InputDirection.Down:
			return inputDev.Direction.Down.WasPressed;
		case InputDirection.Left:
			return inputDev.Direction.Left.WasPressed;
		case InputDirection.Right:
			return inputDev.Direction.Right.WasPressed;
		}
		return false;
	}
}
