/*
 * Code-behind for a StackLayout control that exposes a bindable Prism command taking a Printer,
 * which the parent binds to handle presses.
 */
using Prism.Commands;
using ralsaLio.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Controls.GridControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HardwarePrinterGrid : StackLayout
    {
        /// <summary>
        /// Defaults to null and binds OneWay, so the command flows in from the binding context and
        /// is never written back.
        /// </summary>
        public static readonly BindableProperty ShortPressCommandProperty =
            BindableProperty.Create(nameof(ShortPressCommand), typeof(DelegateCommand<Printer>), typeof(HardwarePrinterGrid), null, BindingMode.OneWay);
        public DelegateCommand<Printer> ShortPressCommand
        {
            get => (DelegateCommand<Printer>)GetValue(ShortPressCommandProperty);
            set => SetValue(ShortPressCommandProperty, value);
        }
        public HardwarePrinterGrid()
        {
            // Builds the child views declared in the paired XAML.
            InitializeComponent();
        }
    }
}
