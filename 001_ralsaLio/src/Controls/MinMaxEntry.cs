/*
 * A numeric entry that keeps a nullable decimal Value in step with its Text and holds it within
 * optional MinValue and MaxValue bounds. Typing changes only Text. When focus leaves, the text is
 * parsed into Value and then clamped, and every Value change rewrites Text through
 * OnValuePropertyChanged. Changing a bound while a value is set pulls that value inside the new
 * bound at once. Value binds two-way, so parsed and clamped results also reach the bound source.
 */
using System;
using System.Globalization;
using ralsaLio.Events.WeakEvents;
using Velsara.Common.Extensions;
using Xamarin.Forms;

namespace ralsaLio.Controls
{
    public class MinMaxEntry : NumericExtendedEntry
    {
        public static readonly BindableProperty ValueProperty =
                                BindableProperty.Create("Value",
                                typeof(decimal?),
                                typeof(MinMaxEntry),
                                defaultBindingMode: BindingMode.TwoWay,
                                defaultValue: null,
                                propertyChanged: OnValuePropertyChanged);

        public decimal? Value
        {
            get => (decimal?)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public static readonly BindableProperty MinValueProperty =
                                BindableProperty.Create("MinValue",
                                typeof(decimal?),
                                typeof(MinMaxEntry),
                                defaultBindingMode: BindingMode.OneWay,
                                defaultValue: null,
                                propertyChanged: OnMinValuePropertyChanged);

        public decimal? MinValue
        {
            get => (decimal?)GetValue(MinValueProperty);
            set => SetValue(MinValueProperty, value);
        }

        public static readonly BindableProperty MaxValueProperty =
                                BindableProperty.Create("MaxValue",
                                typeof(decimal?),
                                typeof(MinMaxEntry),
                                defaultBindingMode: BindingMode.OneWay,
                                defaultValue: null,
                                propertyChanged: OnMaxValuePropertyChanged);

        public decimal? MaxValue
        {
            get => (decimal?)GetValue(MaxValueProperty);
            set => SetValue(MaxValueProperty, value);
        }

        /// <summary>
        /// Keeps the delegate passed to WeakRefEventAggregator.AddHandler referenced by this
        /// control for as long as the control exists.
        /// </summary>
        Action<object, FocusEventArgs> unfocusedAction;

        public MinMaxEntry()
            : base()
        {
            // The base constructor has already run, so NumericExtendedEntry's own Unfocused
            // handler was attached before this one.
            unfocusedAction = OnUnfocused;
            Unfocused += WeakRefEventAggregator.AddHandler<EventHandler<FocusEventArgs>>(this, unfocusedAction);
        }

        /// <summary>
        /// Empty text clears Value, while text that fails to parse leaves the previous Value
        /// untouched.
        /// </summary>
        void OnUnfocused(object sender, FocusEventArgs e)
        {
            if (string.IsNullOrEmpty(Text))
            {
                Value = null;
            }
            else
            {
                // Parsing uses the current culture and accepts a leading sign, a decimal point and
                // group separators, but no leading or trailing spaces.
                if (decimal.TryParse(Text,
                                 NumberStyles.AllowDecimalPoint |
                                 NumberStyles.AllowLeadingSign  |
                                 NumberStyles.AllowThousands,
                                 NumberFormatInfo.CurrentInfo, out decimal value))
                {
                    Value = value;
                }
            }

            // Clamping runs after parsing and skips a null Value. For example, with MinValue 10
            // and text "5", Value becomes 5 and then 10, and Text is rewritten to match.
            if (MinValue != null)
            {
                if (Value != null)
                {
                    if (MinValue.Value > Value)
                    {
                        Value = MinValue;
                    }
                }
            }
            if (MaxValue != null)
            {
                if (Value != null)
                {
                    if (MaxValue.Value < Value)
                    {
                        Value = MaxValue;
                    }
                }
            }
        }

        static void OnValuePropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var view = (MinMaxEntry)bindable;

            if (newvalue == null || !(newvalue is decimal value))
            {
                view.Text = string.Empty;

                return;
            }
 
            // Formatting goes through the ToCzString extension, so Text shows that format rather
            // than exactly what the user typed.
            var decimalAsString = value.ToCzString();
            view.Text = decimalAsString;
        }
        /// <summary>
        /// Only a raised minimum acts: if the current Value is below the new MinValue, it is lifted
        /// to it, so Value 3 with MinValue set to 5 becomes 5. A null Value, a null bound or a
        /// lowered bound leaves Value as it is.
        /// </summary>
        static void OnMinValuePropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var view = (MinMaxEntry)bindable;

            if (newvalue != null)
            {
                if (newvalue is decimal value)
                {
                    if (view.Value != null)
                    {
                        if (view.Value < value)
                        {
                            view.Value = (decimal)newvalue;
                            view.Text = view.Value.Value.ToCzString();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Mirror of the minimum case: a current Value above the new MaxValue, say 120 against a
        /// maximum of 100, is lowered to 100. Null values and raised bounds change nothing.
        /// </summary>
        static void OnMaxValuePropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var view = (MinMaxEntry)bindable;

            if (newvalue != null)
            {
                if (newvalue is decimal value)
                {
                    if (view.Value != null)
                    {
                        if (view.Value > value)
                        {
                            view.Value = (decimal)newvalue;
                            view.Text = view.Value.Value.ToCzString();
                        }
                    }
                }
            }
        }
    }
}
