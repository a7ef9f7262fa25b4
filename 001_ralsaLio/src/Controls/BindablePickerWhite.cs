namespace ralsaLio.Controls
{
    /// <summary>
    /// BindablePickerWithArrow for dark toolbars; its platform renderer sets the text colour.
    /// </summary>
    public class BindablePickerWhite : BindablePickerWithArrow
    {
    }
}
