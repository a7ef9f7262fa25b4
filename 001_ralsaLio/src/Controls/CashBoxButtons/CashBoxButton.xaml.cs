/*
 * StackLayout-based control with compiled markup, exposing a bindable ImageSource that bindings or
 * subclass markup can set.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Controls.CashBoxButtons
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CashBoxButton : StackLayout
    {
        public CashBoxButton()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Defaults to null and binds one-way, so changes in the bound source reach the control but
        /// never flow back to it.
        /// </summary>
        public static readonly BindableProperty ImageSourceProperty =
            BindableProperty.Create(propertyName: nameof(ImageSource), returnType: typeof(ImageSource), declaringType: typeof(CashBoxButton), defaultValue: null, defaultBindingMode: BindingMode.OneWay);

        public ImageSource ImageSource
        {
            get => (ImageSource)GetValue(ImageSourceProperty);
            set => SetValue(ImageSourceProperty, value);
        }
    }
}
