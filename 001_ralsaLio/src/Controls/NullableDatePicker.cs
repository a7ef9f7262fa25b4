/*
 * A date picker that exposes a nullable NullableDate alongside the non-null Date it inherits, plus
 * nullable minimum and maximum bounds. The Update methods copy changes in the nullable properties
 * onto Date, MinimumDate and MaximumDate. Date changes flow back into NullableDate through
 * OnPropertyChanged. IsNullableDateUpdateDisabled breaks that loop while the control itself writes
 * a placeholder or a bound, so a null NullableDate is not replaced by a real date.
 */
using ralsaLio.Events.WeakEvents;
using Xamarin.Forms;
using System;

namespace ralsaLio.Controls
{
    public class NullableDatePicker : ExtendedDatePicker
    {
        /// <summary>
        /// Last Format seen through OnPropertyChanged; UpdateDate reapplies it whenever a date is
        /// present.
        /// </summary>
        private string DefaultFormat { get; set; }

        /// <summary>
        /// While true, Date changes are not copied into NullableDate. The Update methods set it
        /// back to false after each write, whatever it was before.
        /// </summary>
        public bool IsNullableDateUpdateDisabled { get; set; }

        public DateTime? NullableDate
        {
            get => (DateTime?)GetValue(NullableDateProperty);
            set => SetValue(NullableDateProperty, value);
        }

        public DateTime? NullableMinimumDate
        {
            get => (DateTime?)GetValue(NullableMinimumDateProperty);
            set => SetValue(NullableMinimumDateProperty, value);
        }

        public DateTime? NullableMaximumDate
        {
            get => (DateTime?)GetValue(NullableMaximumDateProperty);
            set => SetValue(NullableMaximumDateProperty, value);
        }

        private void UpdateDate()
        {
            if (NullableDate.HasValue)
            {
                Format = DefaultFormat;
                Date = NullableDate.Value;
            }
            else
            {
                // With no date, Date still needs a value, so it shows today. The flag keeps that
                // placeholder from being written back into NullableDate.
                IsNullableDateUpdateDisabled = true;
                Date = DateTime.Today;
                IsNullableDateUpdateDisabled = false;
            }
        }

        private void UpdateMinimumDate()
        {
            // Suppression applies only when NullableDate is null or out of step with Date. If
            // assigning the bound changes Date, a null stays null, while a matching NullableDate
            // follows the change.
            if (NullableDate == null || NullableDate != Date)
            {
                IsNullableDateUpdateDisabled = true;
            }
            // A null bound falls back to DateTime.MinValue, meaning no lower limit; the maximum
            // likewise falls back to DateTime.MaxValue.
            MinimumDate = NullableMinimumDate ?? DateTime.MinValue;
            IsNullableDateUpdateDisabled = false;
        }

        private void UpdateMaximumDate()
        {
            if (NullableDate == null || NullableDate != Date)
            {
                IsNullableDateUpdateDisabled = true;
            }
            MaximumDate = NullableMaximumDate ?? DateTime.MaxValue;
            IsNullableDateUpdateDisabled = false;
        }

        /// <summary>
        /// A new binding context can bring new values for all three properties, so each is
        /// reapplied, the date first and then the bounds.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            UpdateDate();
            UpdateMinimumDate();
            UpdateMaximumDate();
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // Copying Date into NullableDate raises UpdateDate, which assigns the same Date again.
            // An equal value raises no further Date change, so the round trip ends there.
            if (propertyName == "Date")
            {
                if (!IsNullableDateUpdateDisabled)
                {
                    NullableDate = Date;
                }
            }
            else if (propertyName == "Format")
            {
                DefaultFormat = Format;
            }
        }

        public static readonly BindableProperty NullableDateProperty =
                               BindableProperty.Create("NullableDate",
                               typeof(DateTime?),
                               typeof(NullableDatePicker),
                               defaultBindingMode: BindingMode.TwoWay,
                               defaultValue: null,
                               propertyChanged: OnNullableDatePropertyChanged);

        public static readonly BindableProperty NullableMinimumDateProperty =
                               BindableProperty.Create("NullableMinimumDate",
                               typeof(DateTime?),
                               typeof(NullableDatePicker),
                               defaultBindingMode: BindingMode.OneWay,
                               defaultValue: null,
                               propertyChanged: OnNullableMinimumDatePropertyChanged);

        public static readonly BindableProperty NullableMaximumDateProperty =
                               BindableProperty.Create("NullableMaximumDate",
                               typeof(DateTime?),
                               typeof(NullableDatePicker),
                               defaultBindingMode: BindingMode.OneWay,
                               defaultValue: null,
                               propertyChanged: OnNullableMaximumDatePropertyChanged);

        private static void OnNullableDatePropertyChanged(BindableObject bindable, object oldvalue,
                                                              object newvalue)
        {
            ((NullableDatePicker)bindable).UpdateDate();
        }

        private static void OnNullableMinimumDatePropertyChanged(BindableObject bindable, object oldvalue,
                                                              object newvalue)
        {
            ((NullableDatePicker)bindable).UpdateMinimumDate();
        }

        private static void OnNullableMaximumDatePropertyChanged(BindableObject bindable, object oldvalue,
                                                              object newvalue)
        {
            ((NullableDatePicker)bindable).UpdateMaximumDate();
        }

    }
}
