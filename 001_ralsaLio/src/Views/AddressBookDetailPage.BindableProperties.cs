/*
 * Registers two two-way bindable properties on the detail page, each with a default value and a
 * static callback that runs when the bound value changes.
 */
using ralsaLio.Constants;
using ralsaLio.Controls;
using ralsaLio.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Views
{
	public partial class AddressBookDetailPage : ContentPage
    {
        /// <summary>
        /// Defaults to None, so no invalid value is flagged until a binding sets one.
        /// </summary>
        public static readonly BindableProperty BusinessPartnerInvalidValueProperty = BindableProperty.Create(nameof(BusinessPartnerInvalidValue), typeof(BusinessPartnerInvalidValue), typeof(AddressBookDetailPage),
                BusinessPartnerInvalidValue.None, BindingMode.TwoWay, propertyChanged: OnBusinessPartnerInvalidValuePropertyChanged);

        /// <summary>
        /// Defaults to false until a binding sets it.
        /// </summary>
        public static readonly BindableProperty IsBusinessPartnerDeletableProperty = BindableProperty.Create(nameof(IsBusinessPartnerDeletable), typeof(bool), typeof(AddressBookDetailPage),
                false, BindingMode.TwoWay, propertyChanged: OnIsBusinessPartnerDeletablePropertyChanged);
    }
}
