/*
 * Maps a key event to the digit it stands for, reading both the top-row number keys and the
 * numeric keypad. Only the key code is checked, so modifier state is ignored.
 */
using Android.Views;

namespace ralsaLio.Droid.Utils
{
    /// <summary>
    /// Extensions metody pro KeyEvent
    /// </summary>
    public static class KeyEventExtensions
    {
        /// <summary>
        /// Převede klávesový event na string
        /// </summary>
        /// <param name="keyEvent">Klávesový event, který se má převést</param>
        public static string KeyEventToString(this KeyEvent keyEvent)
        {
            switch (keyEvent.KeyCode)
            {
                // Each digit pairs a top-row key with its keypad twin, so Num7 and Numpad7 both
                // yield "7".
                case Keycode.Num0:
                case Keycode.Numpad0:
                    return "0";

                case Keycode.Num1:
                case Keycode.Numpad1:
                    return "1";

                case Keycode.Num2:
                case Keycode.Numpad2:
                    return "2";

                case Keycode.Num3:
                case Keycode.Numpad3:
                    return "3";

                case Keycode.Num4:
                case Keycode.Numpad4:
                    return "4";

                case Keycode.Num5:
                case Keycode.Numpad5:
                    return "5";

                case Keycode.Num6:
                case Keycode.Numpad6:
                    return "6";

                case Keycode.Num7:
                case Keycode.Numpad7:
                    return "7";

                case Keycode.Num8:
                case Keycode.Numpad8:
                    return "8";

                case Keycode.Num9:
                case Keycode.Numpad9:
                    return "9";

                // Any other key, including letters, Enter and Backspace, yields an empty string,
                // which adds nothing when appended.
                default:
                    return string.Empty;
            }
        }
    }
}
