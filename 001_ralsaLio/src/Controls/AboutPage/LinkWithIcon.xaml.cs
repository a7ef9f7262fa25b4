/*
 * Defines a reusable Xamarin.Forms view with five bindable properties: link text, additional text,
 * icon source, a command and that command's parameter. Each CLR property only reads or writes its
 * registered BindableProperty, and the constructor loads the compiled XAML.
 */
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Controls.AboutPage
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LinkWithIcon : ContentView
    {
        /// <summary>
        /// All five properties default to null and use two-way binding by default, so a binding on
        /// any of them can push changes back to its source unless that binding sets its own mode.
        /// </summary>
        public static readonly BindableProperty LinkTextProperty = BindableProperty.Create(propertyName: nameof(LinkText), returnType: typeof(string), declaringType: typeof(LinkWithIcon), defaultValue: default(string), defaultBindingMode: BindingMode.TwoWay);
        public static readonly BindableProperty AdditionalTextProperty = BindableProperty.Create(propertyName: nameof(AdditionalText), returnType: typeof(string), declaringType: typeof(LinkWithIcon), defaultValue: default(string), defaultBindingMode: BindingMode.TwoWay);
        public static readonly BindableProperty IconSourceProperty = BindableProperty.Create(propertyName: nameof(IconSource), returnType: typeof(string), declaringType: typeof(LinkWithIcon), defaultValue: default(string), defaultBindingMode: BindingMode.TwoWay);
        public static readonly BindableProperty LinkCommandProperty = BindableProperty.Create(propertyName: nameof(LinkCommand), returnType: typeof(ICommand), declaringType: typeof(LinkWithIcon), defaultValue: default(ICommand), defaultBindingMode: BindingMode.TwoWay);
        public static readonly BindableProperty LinkCommandParameterProperty = BindableProperty.Create(propertyName: nameof(LinkCommandParameter), returnType: typeof(object), declaringType: typeof(LinkWithIcon), defaultValue: default(object), defaultBindingMode: BindingMode.TwoWay);

        public string LinkText
        {
            // ?.ToString() returns null for an unset value instead of throwing, and it returns a
            // stored string unchanged.
            get => GetValue(LinkTextProperty)?.ToString();
            set => SetValue(LinkTextProperty, value);
        }

        public string AdditionalText
        {
            get => GetValue(AdditionalTextProperty)?.ToString();
            set => SetValue(AdditionalTextProperty, value);
        }

        public string IconSource
        {
            get => GetValue(IconSourceProperty)?.ToString();
            set => SetValue(IconSourceProperty, value);
        }

        public ICommand LinkCommand
        {
            // The as cast yields null when no command is set, so any code that reads this property
            // must handle a missing command.
            get => GetValue(LinkCommandProperty) as ICommand;
            set => SetValue(LinkCommandProperty, value);
        }

        public object LinkCommandParameter
        {
            // The value comes back as a plain object with no conversion, so any value, including
            // null, passes straight through.
            get => GetValue(LinkCommandParameterProperty);
            set => SetValue(LinkCommandParameterProperty, value);
        }

        public LinkWithIcon()
        {
            // InitializeComponent loads the compiled XAML, and the view's visual children exist
            // only after it has run.
            InitializeComponent();
        }
    }
}
