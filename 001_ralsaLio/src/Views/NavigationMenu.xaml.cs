/*
 * Hosts pages on a navigation stack rooted at the given page, and hides the back button of each
 * newly current page on UWP. A page removed from the stack is told to clear itself if it supports
 * that, and a forced garbage collection follows. ClearInstance sends the same request to every
 * supporting page still on the stack.
 */
using ralsaLio.Constants;
using ralsaLio.Utils;
using ralsaLio.Utils.Attributes;
using System.Collections.Generic;
using Xamarin.Forms;

namespace ralsaLio.Views
{
    [IocRegisterNavigation]
    public partial class NavigationMenu : NavigationPage, IClearInstance
    {
        public NavigationMenu(Page page) : base(page)
        {
            InitializeComponent();
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == nameof(CurrentPage))
                HideBackButtonOnUwp(CurrentPage);
        }

        protected override void OnChildRemoved(Element child, int oldLogicalIndex)
        {
            base.OnChildRemoved(child, oldLogicalIndex);

            (child as IClearInstance)?.ClearInstance();
            // Runs after the clear call so that whatever the removed page released can be
            // reclaimed right away.
            System.GC.Collect();
        }

        private void HideBackButtonOnUwp(Page page)
        {
            if (Device.RuntimePlatform == Device.UWP)
                NavigationPage.SetHasBackButton(page, false);
        }

        public void ClearInstance()
        {
            foreach (var item in Navigation.NavigationStack)
            {
                if (item is IClearInstance clearInstance) clearInstance.ClearInstance();
            }
        }

        public List<IClearInstance> ChildClearInstances { get; set; }
    }
}
