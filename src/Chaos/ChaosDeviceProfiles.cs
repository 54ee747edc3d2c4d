/*
 * Builds and installs a single remappable keyboard device for InControl and rebinds its keys at
 * runtime. The first read of ProfileList runs InitializeChaosDeviceProfiles, which replaces every
 * attached device whose name contains "Keyboard" with one UnityInputDevice driven by the shared
 * ChaosKeyboardProfile. SetNewKeyboardSource then rebinds one handle. GetKeyCodeDict indexes the
 * profile's current keys, and ReplaceKeySource either assigns the new source or, when the key is
 * already bound elsewhere, swaps keys between the two mappings. ReplaceKeySource changes the
 * profile's own mapping objects rather than building a new profile.
 */
using System.Collections.Generic;
using InControl;
using UnityEngine;


namespace Chaos{
	public class ChaosDeviceProfiles {

		/// <summary>
		/// Created lazily and shared by KeyboardProfile, by the device built from it and by the
		/// ProfileList entry.
		/// </summary>
		static ChaosKeyboardProfile _keyboardProfile;
		public static ChaosKeyboardProfile KeyboardProfile{
			get{
				if (_keyboardProfile == null) {
					_keyboardProfile = new ChaosKeyboardProfile ();

				}
				return _keyboardProfile;
			}
		}
		public static InputDevice KeyboardDevice{
			get;set;
		}

		/// <summary>
		/// Keyed by profile Name, and holds only the keyboard profile, under "ChaosKeyboard".
		/// </summary>
		static Dictionary<string,UnityInputDeviceProfile> profileDict;
		public static Dictionary<string,UnityInputDeviceProfile> ProfileList{
			get{
				if (profileDict == null) {
					profileDict = InitializeChaosDeviceProfiles ();
				}
				return profileDict;
			}
		}

		/// <summary>
		/// Each call builds a new dictionary and a new keyboard device. The device is constructed
		/// before the detach pass, so it is not yet in InputManager.Devices and the name filter
		/// cannot catch it.
		/// </summary>
		public static Dictionary<string,UnityInputDeviceProfile> InitializeChaosDeviceProfiles(){
			profileDict = new Dictionary<string, UnityInputDeviceProfile> ();
			KeyboardDevice = new UnityInputDevice (KeyboardProfile);
			// Matches are gathered first so that detaching does not change the device collection
			// while it is being enumerated.
			List<InputDevice> targetDevices = new List<InputDevice> ();
			foreach (InputDevice device in InControl.InputManager.Devices) {
				if (device.Name.Contains ("Keyboard")) {
					targetDevices.Add (device);
				}
			}
			foreach (InputDevice device in targetDevices) {
				InputManager.DetachDevice (device);
			}
			InControl.InputManager.AttachDevice (KeyboardDevice);
			var keyboard = KeyboardProfile;
			profileDict [keyboard.Name] = keyboard;
			return profileDict;
		}

		/// <summary>
		/// negativeCode picks which end of an axis source is rebound, for example the A of A/D. It
		/// is ignored for button sources.
		/// </summary>
		public static void SetNewKeyboardSource(UnityInputDeviceProfile givenProfile, string givenHandle, InputControlSource givenSource, bool negativeCode = false){
			var keyMap = new InputControlMapping () {
				Handle = givenHandle,
				Source = givenSource
			};
			ReplaceKeySource (givenProfile, keyMap,negativeCode, GetKeyCodeDict(givenProfile));
		}

		/// <summary>
		/// Maps every currently bound KeyCode to the mapping that owns it, so conflicts can be
		/// found. Menu, Confirm, Cancel and the arrow axes are left out, so their keys are never
		/// swapped. This also keeps Escape (Menu and Cancel) and Space (Confirm and Skill1) away
		/// from Add, which throws on a duplicate key. Only the first key of a button source is
		/// indexed.
		/// </summary>
		static Dictionary<KeyCode, InputControlMapping> GetKeyCodeDict(UnityInputDeviceProfile givenProfile){
			var newDict = new Dictionary<KeyCode, InputControlMapping>();
			foreach (var mapping in givenProfile.ButtonMappings) {
				if (mapping.Handle == "Menu" || mapping.Handle == "Confirm" || mapping.Handle == "Cancel") {
					continue;
				}
				newDict.Add ((mapping.Source as UnityKeyCodeSource).keyCodeList [0], mapping);
			}
			foreach (var mapping in givenProfile.AnalogMappings) {
				if (mapping.Handle.Contains ("Arrow")) {
					continue;
				}
				// Both ends of an axis point to the same mapping, so looking up S or W each yields
				// Vertical.
				newDict.Add ((mapping.Source as UnityKeyCodeAxisSource).negativeKeyCode, mapping);
				newDict.Add ((mapping.Source as UnityKeyCodeAxisSource).positiveKeyCode, mapping);
			}
			return newDict;
		}
		/// <summary>
		/// Finds the mapping for the handle among the buttons or the axes, depending on the new
		/// source's type, then updates it. With no key conflict the whole source object is
		/// replaced; otherwise key codes are exchanged in place inside the existing sources.
		/// Example, button to button: Skill3 holds Q and is given E, which Skill4 holds, so Skill4
		/// becomes Q and Skill3 becomes E.
		/// </summary>
		static void ReplaceKeySource(UnityInputDeviceProfile givenProfile, InputControlMapping givenMapping, bool negativeCode, Dictionary<KeyCode, InputControlMapping> givenDict){
			bool isKeyCodeSource = givenMapping.Source is UnityKeyCodeSource;
			bool containsKey = false;
			InputControlMapping mapping = null;
			InputControlMapping swapPartner = null;
			InputControlSource oldSource = null;
			InputControlSource swapPartnerSource = null;
			KeyCode newKeyCode = 0;
			KeyCode oldKeyCode = 0;
			if (isKeyCodeSource) {
				newKeyCode = (givenMapping.Source as UnityKeyCodeSource).keyCodeList [0];
			} else {
				if (negativeCode) {
					newKeyCode = (givenMapping.Source as UnityKeyCodeAxisSource).negativeKeyCode;
				} else {
					newKeyCode = (givenMapping.Source as UnityKeyCodeAxisSource).positiveKeyCode;
				}
			}
			if (givenDict.ContainsKey (newKeyCode)) {
				swapPartner = givenDict [newKeyCode];
				swapPartnerSource = swapPartner.Source;
			}


			InputControlMapping[] iterateDict = isKeyCodeSource ? givenProfile.ButtonMappings : givenProfile.AnalogMappings;
			foreach (var kvPair in iterateDict) {
				if (givenMapping.Handle == kvPair.Handle) {
					mapping = kvPair;
					oldSource = mapping.Source;
					break;
				}
			}

			//updating stuff
			if (swapPartner == null) {
				mapping.Source = givenMapping.Source;
			} else {
				// The partner's source type, not the edited mapping's, decides which branch runs.
				containsKey = swapPartnerSource is UnityKeyCodeSource;
				if (containsKey) {
					if (isKeyCodeSource) {
						oldKeyCode = (oldSource as UnityKeyCodeSource).keyCodeList [0];
						(swapPartnerSource as UnityKeyCodeSource).keyCodeList [0] = oldKeyCode;
						(oldSource as UnityKeyCodeSource).keyCodeList [0] = newKeyCode;
					} else {
						// An axis end takes a button's key, and the button takes the axis end's
						// old key. For example, setting Horizontal's negative to F (Interact)
						// makes Interact A and Horizontal F/D.
						UnityKeyCodeAxisSource oldAxisSource = (oldSource as UnityKeyCodeAxisSource);
						UnityKeyCodeSource swapKeySource = (swapPartnerSource as UnityKeyCodeSource);
						if (negativeCode) {
							swapKeySource.keyCodeList [0] = oldAxisSource.negativeKeyCode;
							oldAxisSource.negativeKeyCode = newKeyCode;
						} else {
							swapKeySource.keyCodeList [0] = oldAxisSource.positiveKeyCode;
							oldAxisSource.positiveKeyCode = newKeyCode;
						}
					}
				} else {
					//setting to axisSource
					if (isKeyCodeSource) {
						// A button takes a key held by an axis, and whichever end of that axis
						// held the key takes the button's old key. For example, setting Skill3 (Q)
						// to A makes Horizontal Q/D and Skill3 A.
						var oldKeySource = oldSource as UnityKeyCodeSource;
						var newAxisSource = swapPartnerSource as UnityKeyCodeAxisSource;
						if (newAxisSource.negativeKeyCode == newKeyCode) {
							newAxisSource.negativeKeyCode = oldKeySource.keyCodeList [0];
						} else {
							newAxisSource.positiveKeyCode = oldKeySource.keyCodeList [0];
						}
						oldKeySource.keyCodeList [0] = newKeyCode;
					} else {
						// Axis onto axis: setting Horizontal's negative to W gives Vertical's W
						// end the A, making Vertical S/A and Horizontal W/D. If the partner is the
						// same axis, say its negative is set to D, the two ends swap to D/A.
						UnityKeyCodeAxisSource oldAxisSource = (oldSource as UnityKeyCodeAxisSource);
						UnityKeyCodeAxisSource swapAxisSource = (swapPartnerSource as UnityKeyCodeAxisSource);
						oldKeyCode = negativeCode ? oldAxisSource.negativeKeyCode : oldAxisSource.positiveKeyCode;
						if (swapAxisSource.negativeKeyCode == newKeyCode) {
							swapAxisSource.negativeKeyCode = oldKeyCode;
						} else {
							swapAxisSource.positiveKeyCode = oldKeyCode;
						}
						if (negativeCode) {
							oldAxisSource.negativeKeyCode = newKeyCode;
						} else {
							oldAxisSource.positiveKeyCode = newKeyCode;
						}
					}




				}
			}
		}

	}
}
