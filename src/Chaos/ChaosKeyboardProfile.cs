/*
 * Defines the keyboard-and-mouse layout as an InControl profile and reads back the key bound to a
 * handle for display. Handles are the names ChaosDeviceProfiles uses to find mappings to rebind.
 * Targets are the InputControlTypes that ChaosInputDevice's keyboard-scheme table reads. So
 * Confirm on Button13, Interact on Button10, and Menu and Cancel on Menu must stay in step with
 * that table.
 */
using InControl;
using UnityEngine;


namespace Chaos{
	public class ChaosKeyboardProfile : UnityInputDeviceProfile
	{
		public ChaosKeyboardProfile()
		{
			Name = "ChaosKeyboard";
			Meta = "Chaos Keyboard";
			SupportedPlatforms = new[]
			{
				"Windows",
				"Mac",
				"Linux"
			};
			Sensitivity = 1.0f;
			LowerDeadZone = 0.0f;
			UpperDeadZone = 1.0f;

			ButtonMappings = new[]
			{
				new InputControlMapping
				{
					// Menu and Cancel share Escape and the Menu target, so one press drives both
					// logical buttons. Confirm lists two keys, of which GetSourceAsString reports
					// only Space.
					Handle = "Menu",
					Target = InputControlType.Menu,
					Source = KeyCodeButton( KeyCode.Escape )
				},
				new InputControlMapping
				{
					Handle = "Confirm",
					Target = InputControlType.Button13,
					Source = KeyCodeButton( KeyCode.Space, KeyCode.Return )
				},
				new InputControlMapping
				{
					Handle = "Cancel",
					Target = InputControlType.Menu,
					Source = KeyCodeButton( KeyCode.Escape )
				},
				new InputControlMapping
				{
					Handle = "Interact",
					Target = InputControlType.Button10,
					Source = KeyCodeButton( KeyCode.F )
				},
				new InputControlMapping
				{
					Handle = "Map",
					Target = InputControlType.Select,
					Source = KeyCodeButton( KeyCode.M )
				},
				new InputControlMapping
				{
					Handle = "Skill0",
					Target = InputControlType.Action3,
					Source = KeyCodeButton( KeyCode.Mouse0 )
				},
				new InputControlMapping
				{
					Handle = "Skill1",
					Target = InputControlType.Action1,
					Source = KeyCodeButton( KeyCode.Space )
				},
				new InputControlMapping
				{
					Handle = "Skill2",
					Target = InputControlType.Action4,
					Source = KeyCodeButton( KeyCode.Mouse1 )
				},
				new InputControlMapping
				{
					Handle = "Skill3",
					Target = InputControlType.Action2,
					Source = KeyCodeButton( KeyCode.Q )
				},
				new InputControlMapping
				{
					Handle = "Skill4",
					Target = InputControlType.LeftBumper,
					Source = KeyCodeButton( KeyCode.E )
				},
				new InputControlMapping
				{
					Handle = "Skill5",
					Target = InputControlType.RightBumper,
					Source = KeyCodeButton( KeyCode.R )
				},
				new InputControlMapping
				{
					Handle = "LeftTrigger",
					Target = InputControlType.LeftTrigger,
					Source = KeyCodeButton( KeyCode.Tab )
				}

			};

			// Each axis takes its negative key first: A/D drive LeftStickX and S/W drive
			// LeftStickY. The arrow pairs feed the same stick axes as a second binding and are
			// kept out of rebinding.
			AnalogMappings = new[]
			{
				new InputControlMapping
				{
					Handle = "Horizontal",
					Target = InputControlType.LeftStickX,
					Source = KeyCodeAxis( KeyCode.A, KeyCode.D )
				},
				new InputControlMapping
				{
					Handle = "Vertical",
					Target = InputControlType.LeftStickY,
					Source = KeyCodeAxis( KeyCode.S, KeyCode.W )
				},
				new InputControlMapping
				{
					Handle = "HorizontalArrow",
					Target = InputControlType.LeftStickX,
					Source = KeyCodeAxis( KeyCode.LeftArrow, KeyCode.RightArrow )
				},
				new InputControlMapping
				{
					Handle = "VerticalArrow",
					Target = InputControlType.LeftStickY,
					Source = KeyCodeAxis( KeyCode.DownArrow, KeyCode.UpArrow )
				}

			};
		}

		/// <summary>
		/// Scans the buttons and then the axes. The axis loop runs even after a button match, so a
		/// handle present in both lists would resolve to the axis. An unknown handle returns null.
		/// </summary>
		public InputControlSource GetSource(string givenHandle){
			InputControlSource source = null;
			foreach (var mapping in ButtonMappings) {
				if (mapping.Handle == givenHandle) {
					source = mapping.Source;
					break;
				}
			}
			foreach (var mapping in AnalogMappings) {
				if (mapping.Handle == givenHandle) {
					source = mapping.Source;
					break;
				}
			}
			return source;
		}

		/// <summary>
		/// neg picks the axis end and defaults to the negative one: "Horizontal" gives "A", and
		/// with neg false gives "D". Unknown handles, and sources of any other type, yield an empty
		/// string.
		/// </summary>
		public string GetSourceAsString(string givenHandle, bool neg = true){
			var source = GetSource (givenHandle);
			if (source != null) {
				if (source is UnityKeyCodeSource) {
					return GetSourceKeyCode (source as UnityKeyCodeSource).ToString ();
				}else if (source is UnityKeyCodeAxisSource) {
					return (neg?(source as UnityKeyCodeAxisSource).negativeKeyCode: (source as UnityKeyCodeAxisSource).positiveKeyCode).ToString ();
				}
			}
			return string.Empty;
		}

		/// <summary>
		/// Only the first key counts, so for Confirm this is Space even though Return also fires
		/// it.
		/// </summary>
		public KeyCode GetSourceKeyCode(UnityKeyCodeSource givenSource){
			return givenSource.keyCodeList [0];
		}
	}
}
