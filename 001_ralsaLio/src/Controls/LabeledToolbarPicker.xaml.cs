/*
 * A composite control that pairs a caption with a picker, exposing the caption text, item source,
 * selected value and the display and value member paths as bindable properties. Each property is a
 * plain wrapper over GetValue and SetValue, so a page can bind to these values on the control. The
 * constructor only builds the compiled XAML layout.
 */
using System.Collections;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LabeledToolbarPicker : StackLayout
    {
        public static readonly BindableProperty LabelTextProperty =
            BindableProperty.Create(nameof(LabelText), typeof(string), typeof(LabeledToolbarPicker), null, propertyChanging: null, propertyChanged: null);
        public string LabelText
        {
            get { return (string)GetValue(LabelTextProperty); }
            set { SetValue(LabelTextProperty, value); }
        }

        public static readonly BindableProperty PickerItemSourceProperty =
            BindableProperty.Create(nameof(PickerItemSource), typeof(IEnumerable), typeof(LabeledToolbarPicker), null, propertyChanging: null, propertyChanged: null);
        public IEnumerable PickerItemSource
        {
            get { return (IEnumerable)GetValue(PickerItemSourceProperty); }
            set { SetValue(PickerItemSourceProperty, value); }
        }

        /// <summary>
        /// Defaults to two-way binding, so a selection made on the control is also written back to
        /// the bound source property, not only read from it.
        /// </summary>
        public static readonly BindableProperty PickerSelectedValueProperty =
            BindableProperty.Create(nameof(PickerSelectedValue), typeof(object), typeof(LabeledToolbarPicker), null, BindingMode.TwoWay, propertyChanging: null, propertyChanged: null);
        public object PickerSelectedValue
        {
            get { return (object)GetValue(PickerSelectedValueProperty); }
            set { SetValue(PickerSelectedValueProperty, value); }
        }

        /// <summary>
        /// When no path is set, the member named "Value" on each item is the display path.
        /// </summary>
        public static readonly BindableProperty PickerDisplayMemberPathProperty =
            BindableProperty.Create(nameof(PickerDisplayMemberPath), typeof(string), typeof(LabeledToolbarPicker), "Value", propertyChanging: null, propertyChanged: null);
        public string PickerDisplayMemberPath
        {
            get { return (string)GetValue(PickerDisplayMemberPathProperty); }
            set { SetValue(PickerDisplayMemberPathProperty, value); }
        }

        /// <summary>
        /// When no path is set, the member named "Id" on each item is the selected-value path.
        /// </summary>
        public static readonly BindableProperty PickerSelectedValuePathProperty =
            BindableProperty.Create(nameof(PickerSelectedValuePath), typeof(string), typeof(LabeledToolbarPicker), "Id", propertyChanging: null, propertyChanged: null);
        public string PickerSelectedValuePath
        {
            get { return (string)GetValue(PickerSelectedValuePathProperty); }
            set { SetValue(PickerSelectedValuePathProperty, value); }
        }

        public LabeledToolbarPicker()
        {
            // Builds the compiled XAML children; nothing from the markup exists until this call
            // returns.
            InitializeComponent();
        }
    }
}
