using System.Collections;
using System.Linq;
using System.Reflection;
using Xamarin.Forms;

namespace ralsaLio.Controls
{
    /// <summary>
    /// Picker that shows the DisplayMemberPath property of its items and binds the
    /// SelectedValuePath property of the chosen item to SelectedValue, in both directions.
    /// </summary>
    public class BindablePicker : Picker
    {
        /// <summary>
        /// Takes any IEnumerable (a lazy Select too) and hands Picker's own ItemsSource, which
        /// accepts only an IList, the list itself or a copy of the sequence.
        /// </summary>
        public static new readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(BindablePicker),
                propertyChanged: OnItemsSourcePropertyChanged);

        public new IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public static readonly BindableProperty DisplayMemberPathProperty =
            BindableProperty.Create(nameof(DisplayMemberPath), typeof(string), typeof(BindablePicker),
                propertyChanged: OnDisplayMemberPathPropertyChanged);

        public string DisplayMemberPath
        {
            get => (string)GetValue(DisplayMemberPathProperty);
            set => SetValue(DisplayMemberPathProperty, value);
        }

        public static readonly BindableProperty SelectedValuePathProperty =
            BindableProperty.Create(nameof(SelectedValuePath), typeof(string), typeof(BindablePicker),
                propertyChanged: OnSelectedValuePathPropertyChanged);

        public string SelectedValuePath
        {
            get => (string)GetValue(SelectedValuePathProperty);
            set => SetValue(SelectedValuePathProperty, value);
        }

        public static readonly BindableProperty SelectedValueProperty =
            BindableProperty.Create(nameof(SelectedValue), typeof(object), typeof(BindablePicker),
                defaultBindingMode: BindingMode.TwoWay, propertyChanged: OnSelectedValuePropertyChanged);

        public object SelectedValue
        {
            get => GetValue(SelectedValueProperty);
            set => SetValue(SelectedValueProperty, value);
        }

        private bool isSynchronizing;

        private static void OnDisplayMemberPathPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var picker = (BindablePicker)bindable;
            picker.ItemDisplayBinding = string.IsNullOrEmpty((string)newValue) ? null : new Binding((string)newValue);
        }

        private static void OnItemsSourcePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var picker = (BindablePicker)bindable;
            picker.SetValue(Picker.ItemsSourceProperty, newValue as IList ?? ((IEnumerable)newValue)?.Cast<object>().ToList());

            // Picker has now cleared and refilled Items for the new list, which drops the
            // selection, so it is found again from the bound value.
            picker.SelectItemBySelectedValue();
        }

        private static void OnSelectedValuePathPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((BindablePicker)bindable).SelectItemBySelectedValue();
        }

        private static void OnSelectedValuePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((BindablePicker)bindable).SelectItemBySelectedValue();
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == SelectedItemProperty.PropertyName && !isSynchronizing && SelectedItem != null)
            {
                SetValueOfSelectedItem();
            }
        }

        private void SelectItemBySelectedValue()
        {
            // Picker's own list: a lazy sequence gives other items each time it is read.
            if (base.ItemsSource == null || string.IsNullOrEmpty(SelectedValuePath))
            {
                return;
            }

            isSynchronizing = true;
            try
            {
                SelectedItem = base.ItemsSource.Cast<object>().FirstOrDefault(item => Equals(GetPathValue(item, SelectedValuePath), SelectedValue));
            }
            finally
            {
                isSynchronizing = false;
            }
        }

        private void SetValueOfSelectedItem()
        {
            if (string.IsNullOrEmpty(SelectedValuePath))
            {
                return;
            }

            var value = GetPathValue(SelectedItem, SelectedValuePath);
            if (!Equals(value, SelectedValue))
            {
                SelectedValue = value;
            }
        }

        /// <summary>
        /// Reads a property path such as "Id" or "Country.Code" from the item; null when a step is missing.
        /// </summary>
        private static object GetPathValue(object item, string path)
        {
            foreach (var name in path.Split('.'))
            {
                if (item == null)
                {
                    return null;
                }

                item = item.GetType().GetRuntimeProperty(name)?.GetValue(item);
            }

            return item;
        }
    }
}
