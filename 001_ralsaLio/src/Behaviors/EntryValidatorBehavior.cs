/*
 * Checks an Entry's text on every change and reports the result through bindable IsValid and
 * Message properties. The checks themselves live in the static ValidatorsFactory helper. Only one
 * check runs: IsCheckEmpty wins over IsCheckEmail, and with neither flag set the text is accepted.
 * Message is set to the active check's text whether the check passes or fails, so it only means
 * something alongside IsValid. Like the password comparer, the behavior copies the host entry's
 * binding context.
 */
using System;
using System.Text.RegularExpressions;

using Xamarin.Forms;

namespace ralsaLio.Behaviors
{
    public class EntryValidatorBehavior : Behavior<Entry>
    {
        #region Bindable properties
        /// <summary>
        /// Only this class holds the key, so callers can read and bind IsValid but cannot set it.
        /// </summary>
        private static readonly BindablePropertyKey IsValidPropertyKey =
            BindableProperty.CreateReadOnly(
            "IsValid",
            typeof(bool),
            typeof(EntryValidatorBehavior),
            false);

        public static readonly BindableProperty IsValidProperty = IsValidPropertyKey.BindableProperty;

        public static readonly BindableProperty MessageProperty =
            BindableProperty.Create("Message", typeof(string),
                typeof(EntryValidatorBehavior), string.Empty, defaultBindingMode: BindingMode.OneWay);

        public static BindableProperty IsCheckEmptyProperty = BindableProperty.Create("IsCheckEmpty", typeof(bool),
            typeof(EntryValidatorBehavior), default(bool), defaultBindingMode: BindingMode.OneWay);

        public static BindableProperty IsCheckEmailProperty =
            BindableProperty.Create("IsCheckEmail", typeof(bool),
                typeof(EntryValidatorBehavior), default(bool), defaultBindingMode: BindingMode.OneWay);
        #endregion


        #region Properties

        public bool IsValid
        {
            get { return (bool)GetValue(IsValidProperty); }
            private set { SetValue(IsValidPropertyKey, value); }
        }

        /// <summary>
        /// Message has a private setter but uses an ordinary bindable property, so it can still be
        /// written through SetValue or a two-way binding.
        /// </summary>
        public string Message
        {
            get { return (string)GetValue(MessageProperty); }
            private set { SetValue(MessageProperty, value); }
        }

        public bool IsCheckEmpty
        {
            get { return (bool)GetValue(IsCheckEmptyProperty); }
            set { SetValue(IsCheckEmptyProperty, value); }
        }

        public bool IsCheckEmail
        {
            get { return (bool)GetValue(IsCheckEmailProperty); }
            set { SetValue(IsCheckEmailProperty, value); }
        }
        #endregion


        #region Overrides
        protected override void OnAttachedTo(Entry bindable)
        {
            base.OnAttachedTo(bindable);

            bindable.TextChanged += HandleTextChanged;
            bindable.BindingContextChanged += OnBindingContextChanged;
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            base.OnDetachingFrom(bindable);
            bindable.TextChanged -= HandleTextChanged;
            bindable.BindingContextChanged -= OnBindingContextChanged;
        }
        #endregion


        #region Private methods

        /// <summary>
        /// Runs only after an edit, so IsValid keeps its default of false until the first change.
        /// </summary>
        void HandleTextChanged(object sender, TextChangedEventArgs e)
        {

            // The branches are exclusive: with both flags true, the email format is never tested.
            if (IsCheckEmpty)
            {
                IsValid = ValidatorsFactory.IsValidEmpty(e.NewTextValue);
                // The message is assigned even when the text is valid.
                Message = $"Nesmi byt prazdne";
            }

            else if (IsCheckEmail)
            {
                IsValid = ValidatorsFactory.IsValidEmail(e.NewTextValue);
                Message = $"Spatny format mailu.";
            }
            else
            {
                IsValid = true;
                Message = string.Empty;

                ((Entry)sender).TextColor = Color.Blue;
            }
        }

        void OnBindingContextChanged(object sender, EventArgs e)
        {
            BindingContext = ((BindableObject)sender).BindingContext;
        }
        #endregion
    }

    public static class ValidatorsFactory
    {
        /// <summary>
        /// The local part is either a quoted string or a run of allowed characters that starts and
        /// ends with a letter or digit and has no two dots in a row. The domain is either a
        /// bracketed group of four dotted numbers or dotted labels ending in a top-level label 2 to
        /// 24 characters long.
        /// </summary>
        const string EmailRegex = @"^(?("")("".+?(?<!\\)""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))" +
                                    @"(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9][\-a-z0-9]{0,22}[a-z0-9]))$";

        public static bool IsValidEmail(string input)
        {
            // Null returns false instead of reaching Regex, which would throw on null input.
            if (input == null)
            {
                return false;
            }

            // Matching ignores case. If matching runs past 250 milliseconds, Regex.IsMatch throws
            // RegexMatchTimeoutException instead of running on.
            return Regex.IsMatch(input, EmailRegex, RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250));
        }

        public static bool IsValidEmpty(string input)
        {
            // Whitespace counts as empty, so "   " gives false and " a " gives true.
            bool result = !string.IsNullOrWhiteSpace(input);

            return result;
        }
    }
}
