/*
 * A StackLayout that acts as a radio button by exposing IsChecked, Text, Command and LineBreakMode
 * as bindable properties and pointing its XAML children's binding context at itself. IconSource is
 * derived from IsChecked, and changing IsChecked raises a change notification for IconSource so a
 * bound image swaps between the checked and unchecked icons. Setting Command rebuilds the layout's
 * gesture recognizers so that a tap anywhere on it runs that command. The control never flips
 * IsChecked itself; the command or a binding has to do that.
 */
using ralsaLio.Constants;
using Prism.Commands;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RadioButton : StackLayout
    {
        public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(RadioButton), null, propertyChanged: OnIsCheckedPropertyChanged);

        public bool IsChecked
        {
            get => (bool)GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }

        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(RadioButton), default(string));

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(DelegateCommand), typeof(RadioButton), default(DelegateCommand), propertyChanged: OnCommandPropertyChanged);

        public DelegateCommand Command
        {
            get => (DelegateCommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public static readonly BindableProperty LineBreakModeProperty = BindableProperty.Create(nameof(LineBreakMode), typeof(LineBreakMode), typeof(RadioButton), default(LineBreakMode));

        public LineBreakMode LineBreakMode
        {
            get => (LineBreakMode)GetValue(LineBreakModeProperty);
            set => SetValue(LineBreakModeProperty, value);
        }

        /// <summary>
        /// Read-only and computed on each access, so it has no bindable property of its own and
        /// only refreshes when the IsChecked handler announces it.
        /// </summary>
        public string IconSource => IsChecked ? ImageConstants.RadioChecked : ImageConstants.RadioUnchecked;

        public RadioButton()
        {
            InitializeComponent();

            // Pointing each child's binding context at the control lets bindings declared in the
            // XAML resolve against Text, IconSource and LineBreakMode here, not against the page's
            // context.
            foreach (var item in this.Children)
            {
                item.BindingContext = this;
            }
        }

        private static void OnIsCheckedPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            (bindable as RadioButton).OnPropertyChanged(nameof(IconSource));
        }

        private static void OnCommandPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var radioButton = bindable as RadioButton;

            // Clearing first keeps at most one tap recognizer, but it also removes any recognizer
            // added from elsewhere.
            radioButton.GestureRecognizers.Clear();

            // A null or non-DelegateCommand value leaves the layout with no tap handling at all.
            if (newvalue is DelegateCommand command)
            {
                // No CommandParameter is set, so the command receives null when tapped.
                var tapGestureRecognizer = new TapGestureRecognizer
                {
                    Command = command
                };

                radioButton.GestureRecognizers.Add(tapGestureRecognizer);
            }
        }
    }
}
