/*
 * Defines the InControl keyboard and mouse profile. It maps mouse buttons and keys onto
 * controller-style inputs, so keyboard input arrives as the same InControl control types a gamepad
 * would produce.
 */
using UnityEngine;

namespace Chaos {
    public class KeyboardProfile : InControl.UnityInputDeviceProfile {
        public KeyboardProfile() {
            Name = "Keyboard";
            Meta = "A keyboard config profile";

            // The profile applies on Windows, Mac and Linux.
            SupportedPlatforms = new[] {
                "Windows",
                "Mac",
                "Linux"
                };

            // A sensitivity of 1 with dead zones at 0 and 1 lets digital key values pass through
            // at full range.
            Sensitivity = 1.0f;
            LowerDeadZone = 0.0f;
            UpperDeadZone = 1.0f;

            // Skill0 to Skill5 use the left mouse button, Space, the right mouse button, Q, E and
            // R, while Tab and Left Shift act as the triggers. Space feeds both Action1 and the
            // Confirm target Button13, and Return also confirms. Escape drives the Menu target
            // under both the Menu and Cancel handles. M maps to Select and F to Button10 for
            // Interact.
            ButtonMappings = new[] {
                    new InControl.InputControlMapping { Handle = "Skill0", Target = InControl.InputControlType.Action3, Source = MouseButton0 },
                    new InControl.InputControlMapping { Handle = "Skill1", Target = InControl.InputControlType.Action1, Source = KeyCodeButton(KeyCode.Space) },
                    new InControl.InputControlMapping { Handle = "Skill2", Target = InControl.InputControlType.Action4, Source = MouseButton1 },
                    new InControl.InputControlMapping { Handle = "Skill3", Target = InControl.InputControlType.Action2, Source = KeyCodeButton(KeyCode.Q) },
                    new InControl.InputControlMapping { Handle = "Skill4", Target = InControl.InputControlType.LeftBumper, Source = KeyCodeButton(KeyCode.E) },
                    new InControl.InputControlMapping { Handle = "Skill5", Target = InControl.InputControlType.RightBumper, Source = KeyCodeButton(KeyCode.R) },
                    new InControl.InputControlMapping { Handle = "LeftTrigger", Target = InControl.InputControlType.LeftTrigger, Source = KeyCodeButton(KeyCode.Tab) },
                    new InControl.InputControlMapping { Handle = "RightTrigger", Target = InControl.InputControlType.RightTrigger, Source = KeyCodeButton(KeyCode.LeftShift) },
                    new InControl.InputControlMapping { Handle = "Menu", Target = InControl.InputControlType.Menu, Source = KeyCodeButton(KeyCode.Escape) },
                    new InControl.InputControlMapping { Handle = "Map", Target = InControl.InputControlType.Select, Source = KeyCodeButton(KeyCode.M) },
                    new InControl.InputControlMapping { Handle = "Confirm", Target = InControl.InputControlType.Button13, Source = KeyCodeButton(KeyCode.Space) },
                    new InControl.InputControlMapping { Handle = "Confirm", Target = InControl.InputControlType.Button13, Source = KeyCodeButton(KeyCode.Return) },
                    new InControl.InputControlMapping { Handle = "Cancel", Target = InControl.InputControlType.Menu, Source = KeyCodeButton(KeyCode.Escape) },
                    new InControl.InputControlMapping { Handle = "Interact", Target = InControl.InputControlType.Button10, Source = KeyCodeButton(KeyCode.F) },
                };

            // KeyCodeAxis takes the negative key first, so A and S push toward -1 while D and W
            // push toward +1. The arrow keys feed the same left stick axes, so either key set
            // drives the stick.
            AnalogMappings = new[] {
                    new InControl.InputControlMapping { Handle = "Horizontal", Target = InControl.InputControlType.LeftStickX, Source = KeyCodeAxis(KeyCode.A, KeyCode.D) },
                    new InControl.InputControlMapping { Handle = "Vertical", Target = InControl.InputControlType.LeftStickY, Source = KeyCodeAxis(KeyCode.S, KeyCode.W) },
                    new InControl.InputControlMapping { Handle = "Horizontal", Target = InControl.InputControlType.LeftStickX, Source = KeyCodeAxis(KeyCode.LeftArrow, KeyCode.RightArrow) },
                    new InControl.InputControlMapping { Handle = "Vertical", Target = InControl.InputControlType.LeftStickY, Source = KeyCodeAxis(KeyCode.DownArrow, KeyCode.UpArrow) },
                };
        }
    }
}
