/*
 * Code-behind for an address book detail page that reflects two bound view-model values in its UI.
 * The constructor binds the page's own bindable properties to same-named paths on its binding
 * context. When those values change, two static handlers move keyboard focus to the first invalid
 * field, and add or remove a delete toolbar item.
 */
using ralsaLio.Constants;
using ralsaLio.Controls;
using ralsaLio.Utils.Attributes;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [IocRegisterNavigation]
    public partial class AddressBookDetailPage : ContentPage
    {
        private ToolbarItem deleteToolbarItem;
        /// <summary>
        /// Created once and then reused, so the Contains and Remove checks below always compare
        /// against the same instance.
        /// </summary>
        private ToolbarItem DeleteToolbarItem
        {
            get
            {
                if (deleteToolbarItem is null)
                {
                    deleteToolbarItem = new ToolbarItem
                    {
                        Order = ToolbarItemOrder.Primary,
                        IconImageSource = ImageConstants.DocumentDelete
                    };
                    deleteToolbarItem.SetBinding(ToolbarItem.CommandProperty, "DeleteBusinessPartnerCommand", BindingMode.OneWay);
                }
                return deleteToolbarItem;
            }
        }

        public BusinessPartnerInvalidValue BusinessPartnerInvalidValue
        {
            get => (BusinessPartnerInvalidValue)GetValue(BusinessPartnerInvalidValueProperty);
            set => SetValue(BusinessPartnerInvalidValueProperty, value);
        }
        public bool IsBusinessPartnerDeletable
        {
            get => (bool)GetValue(IsBusinessPartnerDeletableProperty);
            set => SetValue(IsBusinessPartnerDeletableProperty, value);
        }
        public AddressBookDetailPage()
        {
            InitializeComponent();
            // The path is resolved on the page's BindingContext, so these page properties mirror
            // the view model's values one way.
            this.SetBinding(BusinessPartnerInvalidValueProperty, nameof(BusinessPartnerInvalidValue), BindingMode.OneWay);
            this.SetBinding(IsBusinessPartnerDeletableProperty, nameof(IsBusinessPartnerDeletable), BindingMode.OneWay);
        }

        /// <summary>
        /// Checks flags in priority order: a missing company name and name wins over a missing
        /// city. If both flags are set, only CompanyEditor gets focus. A value with neither flag
        /// moves no focus.
        /// </summary>
        private static void OnBusinessPartnerInvalidValuePropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var page = (AddressBookDetailPage)bindable;
            var newInvalidValue = (BusinessPartnerInvalidValue)newvalue;
            if ((newInvalidValue & BusinessPartnerInvalidValue.CompanyNameAndNameNullOrEmpty) == BusinessPartnerInvalidValue.CompanyNameAndNameNullOrEmpty)
            {
                page.CompanyEditor.Focus();
            }
            else
            {
                if ((newInvalidValue & BusinessPartnerInvalidValue.CityNullOrEmpty) == BusinessPartnerInvalidValue.CityNullOrEmpty)
                {
                    page.CityEditor.Focus();
                }
            }
        }

        /// <summary>
        /// Keeps the toolbar in step with the flag. The Contains guards stop a duplicate add when
        /// true arrives twice, and a needless remove when false arrives twice.
        /// </summary>
        private static void OnIsBusinessPartnerDeletablePropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            bool isDeletable = (bool)newvalue;
            AddressBookDetailPage page = (AddressBookDetailPage)bindable;
            if (isDeletable)
            {
                if (!page.ToolbarItems.Contains(page.DeleteToolbarItem))
                {
                    page.ToolbarItems.Add(page.DeleteToolbarItem);
                }
            }
            else
            {
                if (page.ToolbarItems.Contains(page.DeleteToolbarItem))
                {
                    page.ToolbarItems.Remove(page.DeleteToolbarItem);
                }
            }
        }
    }
}
