/*
 * Registers a bindable invalid-settings value on the printer detail page, so XAML bindings can set
 * it and trigger a change callback.
 */
using ralsaLio.Constants;
using ralsaLio.Utils.Attributes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Views.Hardware.Details
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [IocRegisterNavigation]
    public partial class HardwarePrinterDetailPage : ContentPage
    {
        /// <summary>
        /// OneWay means binding source updates reach the page but never flow back; None applies
        /// until a binding supplies a value.
        /// </summary>
        public static readonly BindableProperty HardwareSettingsInvalidValueProperty = BindableProperty.Create(
                nameof(HardwareSettingsInvalidValue), typeof(HardwareSettingsInvalidValue), typeof(HardwarePrinterDetailPage), HardwareSettingsInvalidValue.None,
                BindingMode.OneWay, propertyChanged: OnHardwareSettingsInvalidValuePropertyChanged);
    }
}
