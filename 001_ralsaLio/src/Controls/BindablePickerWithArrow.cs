namespace ralsaLio.Controls
{
    /// <summary>
    /// BindablePicker whose platform renderer draws an arrow in place of the underline.
    /// </summary>
    public class BindablePickerWithArrow : BindablePicker
    {
        /// <summary>
        /// Read by the platform renderer; false keeps the native background.
        /// </summary>
        public bool ShowArrow { get; set; } = true;
    }
}
