/*
 * Toolbar item whose bindable IsVisible, false by default, adds it to or removes it from its
 * parent page's ToolbarItems; on iOS, changes do nothing. The constructor starts an unawaited sync
 * 100 ms later, so a value set while the item had no page parent can still be applied if it has
 * one by then.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ralsaLio.Controls
{
    public class HideableToolbarItem : Xamarin.Forms.ToolbarItem
    {
        public HideableToolbarItem()
        {
            InitVisibility();
        }
        private async void InitVisibility()
        {
            await Task.Delay(100);

            // The old value is passed as false because the handler reads only the new value.
            OnIsVisibleChanged(this, false, IsVisible);
        }
        public bool IsVisible
        {
            get { return (bool)GetValue(IsVisibleProperty); }
            set { SetValue(IsVisibleProperty, value); }
        }

        public static readonly BindableProperty IsVisibleProperty =
            BindableProperty.Create("IsVisible", typeof(bool), typeof(HideableToolbarItem), false, BindingMode.OneWay, null, OnIsVisibleChanged);

        private static void OnIsVisibleChanged(BindableObject bindable, object oldValue, object newvalue)
        {
            var item = bindable as HideableToolbarItem;
            var page = item?.Parent as Page;
            if (page == null)
                return;

            var toolbarItems = page.ToolbarItems;
            if (Device.RuntimePlatform != Device.iOS)
            {
                // The Contains checks stop repeated values from adding the item twice or removing
                // it when absent.
                if ((bool)newvalue && !toolbarItems.Contains(item))
                    toolbarItems.Add(item);
                else if (!(bool)newvalue && toolbarItems.Contains(item))
                    toolbarItems.Remove(item);
            }
        }
    }
}
