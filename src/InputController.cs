/*
 * Keeps the static registry of which InControl devices belong to which players, and reacts when
 * devices are plugged in or removed. Awake must run before any claim, since it creates the claimed
 * list and sets the lower dead zone that ChaosInputDevice.GetMoveVector reads. A newly attached
 * device goes to the first active player without one. A removed device is taken from its player
 * and, if the game isn't paused, a pause is queued.
 */
using UnityEngine;
using System.Collections.Generic;
using InControl;

//This class mainly exists to help with the co-op system moving between keyboard and controller).

public class InputController : MonoBehaviour
{
	#region Singleton
	public static List<ChaosInputDevice> claimedInputDevices;
	public static float lowerDeadZone;
	public static float upperDeadZone;

	void Awake ()
	{
		// Reset on each Awake, so any claims made earlier are dropped.
		claimedInputDevices = new List<ChaosInputDevice> ();
		lowerDeadZone = 0.13f;
		upperDeadZone = 0.3f;
		InputManager.OnDeviceAttached += OnDeviceAttached;
		InputManager.OnDeviceDetached += OnDeviceDetached;
	}
	#endregion
	public enum ButtonStatus
	{
		Pressed,
		Down,
		Up
	}

	void OnDeviceAttached(InputDevice givenDev){
		// ClaimInputDevice hands out the first unclaimed device, which need not be the one just
		// attached, and may return null.
		foreach (Player player in GameController.activePlayers) {
			if (player != null && player.inputDevice.inputDev == null) {
				player.inputDevice = InputController.ClaimInputDevice (player);
				break;
			}
		}
	}
	void OnDeviceDetached(InputDevice givenDev){
		foreach (Player player in GameController.activePlayers) {
			// Devices are matched by GUID. The player's wrapper is unregistered and its device
			// cleared, so its queries return neutral values.
			if (player != null && player.inputDevice.inputDev != null && player.inputDevice.inputDev.GUID == givenDev.GUID) {
				claimedInputDevices.Remove (player.inputDevice);
				player.inputDevice.inputDev = null;
				if (GameUI.pauseMenu.paused == false) {
					GameController.pauseQueued = true;
				}
				break;
			}
		}
	}

	#region ButtonLogic
	/// <summary>
	/// Builds a throwaway wrapper for each device and returns the first whose button matches. "Up"
	/// checks for a release, "Down" for a press, and any other string for a held button. Returns
	/// null if none match.
	/// </summary>
	public static ChaosInputDevice GetAnyDeviceButton(string buttonType,string buttonName){
		foreach (InputDevice dev in InControl.InputManager.Devices) {
			ChaosInputDevice chaosInputDev = new ChaosInputDevice (dev);
			switch (buttonType) {
			case "Up":
				if (chaosInputDev.GetButtonUp (buttonName)) {
					return chaosInputDev;
				}
				break;
			case "Down":
				if (chaosInputDev.GetButtonDown (buttonName)) {
					return chaosInputDev;
				}
				break;
			default:
				if (chaosInputDev.GetButton (buttonName)) {
					return chaosInputDev;
				}
				break;
			}
		}
		return null;
	}
	public static ChaosInputDevice GetAnyDeviceButtonUp(string buttonName){
		return GetAnyDeviceButton ("Up", buttonName);
	}
	public static ChaosInputDevice GetAnyDeviceButtonDown(string buttonName){
		return GetAnyDeviceButton ("Down", buttonName);
	}
	#endregion

	public static void ReleaseInputDevice(ChaosInputDevice chaosInputDev){
		claimedInputDevices.Remove (chaosInputDev);
	}
	/// <summary>
	/// Refuses, returning null, when another claimed wrapper already holds the same device.
	/// </summary>
	public static ChaosInputDevice ClaimInputDevice(ChaosInputDevice chaosInputDev){
		foreach (ChaosInputDevice dev in claimedInputDevices) {
			if (dev.inputDev == chaosInputDev.inputDev) {
				return null;
			}
		}
		claimedInputDevices.Add (chaosInputDev);
		return chaosInputDev;
	}
	/// <summary>
	/// Takes the first device in InputManager.Devices that no claimed wrapper holds, registers a
	/// new wrapper for it and returns it. Returns null when every device is taken.
	/// </summary>
	public static ChaosInputDevice ClaimInputDevice(Player player = null){
		foreach(InputDevice dev in InputManager.Devices) {
			bool isValidInput = true;
			foreach (ChaosInputDevice claimedInputDev in claimedInputDevices) {
				if (dev == claimedInputDev.inputDev) {
					isValidInput = false;
					break;
				}
			}
			if (isValidInput) {
				ChaosInputDevice newInputDev = new ChaosInputDevice (dev,player);
				claimedInputDevices.Add (newInputDev);
				return newInputDev;
			}
		}
		return null;
	}
}
