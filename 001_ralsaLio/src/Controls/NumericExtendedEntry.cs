/*
 * An entry limited to numeric input. It keeps a set of allowed characters and rejects edits that
 * would give more than one decimal separator or a misplaced minus. It turns '.' into ',' and drops
 * the fraction while decimals are disabled. When SeparateThousands is on, leaving the field
 * reparses the text and reformats it with ToCzString. The constructor builds the allowed set,
 * which the EnableNegativeNumbers setter and the EnableDecimalNumbers callback then edit, so it
 * must exist before either runs.
 */
using ralsaLio.Events.WeakEvents;
using Velsara.Common.Extensions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace ralsaLio.Controls
{
    public class NumericExtendedEntry : ExtendedEntry
    {
        Action<object, FocusEventArgs> unfocusedAction;
        Action<object, TextChangedEventArgs> textChangedAction;

        private HashSet<char> allowedChars;
        /// <summary>
        /// Each change, whether the whole set or a single character, is announced as a change of
        /// AllowedChars.
        /// </summary>
        public HashSet<char> AllowedChars
        {
            get { return allowedChars; }
            set
            {
                allowedChars = value;
                OnPropertyChanged(nameof(AllowedChars));
            }
        }

        /// <summary>
        /// Write-only toggle for '-' in AllowedChars; it dereferences the set, so it can only be
        /// used after AllowedChars is assigned.
        /// </summary>
        public bool EnableNegativeNumbers
        {
            set
            {
                if (value)
                {
                    AllowedChars.Add('-');
                }
                else
                {
                    AllowedChars.Remove('-');
                }
                OnPropertyChanged(nameof(AllowedChars));
            }
        }

        public bool EnableDecimalNumbers
        {
            get => (bool)GetValue(EnableDecimalNumbersProperty);
            set => SetValue(EnableDecimalNumbersProperty, value);
        }

        /// <summary>
        /// Read only by OnUnfocused when SeparateThousands is on. There the minimum is capped at
        /// the maximum, and both become 0 while decimals are disabled.
        /// </summary>
        public byte MaximumDecimalPlaces { get; set; } = 2;

        public byte MinimumDecimalPlaces { get; set; } = 2;

        public bool SeparateThousands { get; set; } = false;

        public bool TrimDecimalZeros{ get; set; } = true;

        public static readonly BindableProperty EnableDecimalNumbersProperty =
                               BindableProperty.Create("EnableDecimalNumbers",
                               typeof(bool),
                               typeof(NumericExtendedEntry),
                               defaultBindingMode: BindingMode.OneWay,
                               defaultValue: false,
                               propertyChanged: OnEnableDecimalNumbersPropertyChanged);

        public NumericExtendedEntry() : base()
        {
            unfocusedAction = OnUnfocused;
            textChangedAction = OnTextChanged;

            Keyboard = Keyboard.Numeric;
            // Created before the two toggles below because both modify this set.
            // EnableDecimalNumbers defaults to false, so setting it to true raises its callback,
            // which adds ',' and '.'.
            AllowedChars = new HashSet<char> { '1', '2', '3', '4', '5', '6', '7', '8', '9', '0' };
            EnableNegativeNumbers = true;
            EnableDecimalNumbers = true;

            Unfocused += WeakRefEventAggregator.AddHandler<EventHandler<FocusEventArgs>>(this, unfocusedAction);
            TextChanged += WeakRefEventAggregator.AddHandler<EventHandler<TextChangedEventArgs>>(this, textChangedAction);
        }

        void OnUnfocused(object sender, FocusEventArgs e)
        {
            if (SeparateThousands)
            {
                var decimalMaxPlaces = (byte)(EnableDecimalNumbers ? MaximumDecimalPlaces : 0);
                var decimalMinPlaces = (byte)Math.Min(decimalMaxPlaces, MinimumDecimalPlaces);

                Text = StringToDecimal(Text).ToCzString(decimalMaxPlaces, decimalMinPlaces, TrimDecimalZeros);
            }
        }

        /// <summary>
        /// TextChangeDisabled from the base class skips exactly one change and is then cleared.
        /// Assigning Text here raises TextChanged again, so reverted or normalized text goes
        /// through these checks once more.
        /// </summary>
        void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            if (TextChangeDisabled)
            {
                TextChangeDisabled = false;

                return;
            }
            else
            {
                if (string.IsNullOrEmpty(e.NewTextValue))
                {
                    return;
                }

                // Separators are counted together, so "1,2.3" has two and is rejected. "12-" is
                // rejected too, because its minus sits at index 2. The previous text is put back.
                if (e.NewTextValue.ToCharArray().Count(x => x == ',' || x == '.') > 1 ||
                    e.NewTextValue.LastIndexOf('-') > 0)
                {
                    Text = e.OldTextValue;
                    return;
                }

                // After this, every separator is a comma, which is all RemoveDecimalsIfNeeded
                // looks for.
                Text = Text.Replace('.', ',');
                RemoveDecimalsIfNeeded(this);
            }
        }

        static void OnEnableDecimalNumbersPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var entry = (NumericExtendedEntry)bindable;
            var isEnabled = (bool)newvalue;

            if (isEnabled)
            {
                entry.AllowedChars.Add(',');
                entry.AllowedChars.Add('.');
            }
            else
            {
                entry.AllowedChars.Remove(',');
                entry.AllowedChars.Remove('.');
            }

            entry.OnPropertyChanged(nameof(AllowedChars));

            // Turning decimals off also cuts the fraction from text already entered.
            RemoveDecimalsIfNeeded(entry);
        }

        /// <summary>
        /// Commas become points, and ordinary and non-breaking spaces are stripped before an
        /// invariant-culture parse, so "1 234,5" yields 1234.5. Empty or unparseable text gives 0.
        /// </summary>
        private decimal StringToDecimal(string numberInString)
        {
            if (!string.IsNullOrEmpty(numberInString))
            {
                numberInString = numberInString.Replace(',', '.');
                numberInString = numberInString.Replace(" ", "");
                numberInString = Regex.Replace(numberInString, @"\u00A0", ""); //non-breaking space separator
            }

            decimal.TryParse(numberInString, NumberStyles.Number, CultureInfo.InvariantCulture, out decimal result);

            return result;
        }

        private static void RemoveDecimalsIfNeeded(NumericExtendedEntry entry)
        {
            if (string.IsNullOrEmpty(entry?.Text))
            {
                return;
            }

            if (!entry.EnableDecimalNumbers && entry.Text.Contains(','))
            {
                // Truncates at the first comma without rounding, so "12,75" becomes "12".
                var indexOfDecimal = entry.Text.IndexOf(',');
                entry.Text = entry.Text.Substring(0, indexOfDecimal);
            }
        }
    }
}
