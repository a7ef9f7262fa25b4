/*
 * Compiled XAML content view exposing one bindable boolean flag, false by default, that callers
 * set through a binding or the wrapping property.
 */
using Prism.Mvvm;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HistorySelectors : ContentView
    {
        /// <summary>
        /// The registered name must match the property's name for XAML bindings to resolve it.
        /// </summary>
        public static readonly BindableProperty IsOrdingPickerVisibleProperty =
            BindableProperty.Create("IsOrdingPickerVisible", typeof(bool), typeof(HistorySelectors), false, BindingMode.OneWay);

        public bool IsOrdingPickerVisible
        {
            get { return (bool)GetValue(IsOrdingPickerVisibleProperty); }
            set { SetValue(IsOrdingPickerVisibleProperty, value); }
        }

        public HistorySelectors()
		{
			// Builds the child controls declared in the XAML.
			InitializeComponent ();
		}
    }
}
