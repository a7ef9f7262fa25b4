/*
 * Re-raises a change to the toolbar item's Icon property as a MessagingCenter message
 * "ToolbarItemIconChanged", sent with the item itself as sender.
 */
using Xamarin.Forms;

namespace ralsaLio.Controls
{
    public class CustomToolbarItem : ToolbarItem
    {
        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == "Icon")
            {
                MessagingCenter.Send(this, "ToolbarItemIconChanged");
            }
        }
    }
}
