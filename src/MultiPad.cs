/*
 * Maps gamepad inputs to the button name strings used elsewhere in the mod, and declares static
 * string slots for gamepad-related labels that other code can fill and read.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MultiCraft {
    internal class MultiPad {

        public static string JYCraftButton;
        public static string JYAmountPlus;
        public static string JYAmountMinus;
        public static string JYDeltaSmall;
        public static string JYDeltaMedium;

        // === JoyLTrigger supported: Get Texts ===
        public static string GetGamepadButton(GamepadInput zinput) {
            // Each listed input maps to one fixed name, and some names don't follow the enum name:
            // Select gives JoyBack, and the stick clicks give JoyLStick and JoyRStick.
            switch (zinput) {
                case GamepadInput.DPadLeft: return "JoyDPadLeft";
                case GamepadInput.DPadRight: return "JoyDPadRight";
                case GamepadInput.DPadDown: return "JoyDPadDown";
                case GamepadInput.DPadUp: return "JoyDPadUp";
                case GamepadInput.FaceButtonA: return "JoyButtonA";
                case GamepadInput.FaceButtonB: return "JoyButtonB";
                case GamepadInput.FaceButtonX: return "JoyButtonX";
                case GamepadInput.FaceButtonY: return "JoyButtonY";
                case GamepadInput.StickLButton: return "JoyLStick";
                case GamepadInput.StickRButton: return "JoyRStick";
                case GamepadInput.BumperL: return "JoyLBumper";
                case GamepadInput.BumperR: return "JoyRBumper";
                case GamepadInput.TriggerL: return "JoyLTrigger";
                case GamepadInput.TriggerR: return "JoyRTrigger";
                case GamepadInput.Select: return "JoyBack";
                case GamepadInput.Start: return "JoyStart";
                // Any other input is logged through MultiHelper.DLog with its enum name and yields
                // the string None, so callers get a value instead of an exception.
                default:
                    MultiHelper.DLog("<<< " + zinput.ToString() + " >>> currently not supported", true);
                    return "None";
            }
        }
    }
}
