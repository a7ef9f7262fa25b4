/*
 * Keyboard layout orientation: vertical (0) or horizontal (1).
 */
namespace ralsaLio.Controls
{
    public enum KeyboardOrientation
    {
        Vertical,
        Horizontal,
    }
}
