/*
 * Abstract base for filter checkboxes holding a bindable checked state, label text and a raw icon
 * value that is turned into an image on each read. Subclasses supply IconConverter; a null
 * converter means the raw value is used unchanged.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Controls.Filters.Checkboxes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public abstract partial class FilterCheckbox : StackLayout
    {
        /// <summary>
        /// The default is false; the default binding mode is one-way, so the control does not write
        /// back to its source.
        /// </summary>
        public static readonly BindableProperty IsCheckedProperty =
            BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(FilterCheckbox), default(bool), defaultBindingMode: BindingMode.OneWay);

        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(FilterCheckbox), default(string), BindingMode.OneWay);

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public static readonly BindableProperty IconSourceProperty =
            BindableProperty.Create(nameof(IconSource), typeof(object), typeof(FilterCheckbox), default(object), BindingMode.OneWay);

        public object IconSource
        {
            get { return GetValue(IconSourceProperty); }
            set { SetValue(IconSourceProperty, value); }
        }

        /// <summary>
        /// No icon value gives null; otherwise the raw value, or the converter's output, is cast to
        /// string and implicitly converted to an ImageSource, so both must be strings.
        /// </summary>
        public ImageSource Icon
            => IconSource == null
            ? null
            : IconConverter == null
            ? (ImageSource)(string)IconSource
            : (ImageSource)(string)IconConverter.Convert(IconSource, null, null, null);

        public bool IsIconVisible => Icon != null;

        public abstract IValueConverter IconConverter { get; }

        protected FilterCheckbox() => InitializeComponent();
    }
}
