/*
 * An Entry behavior that keeps a read-only IsValid flag saying whether two entries hold equal
 * text. It listens to TextChanged on the TargetEntry and CompareToEntry properties, not on the
 * entry it is attached to. Both must therefore be set before the behavior is attached. Each change
 * to either entry runs a fresh comparison. It also copies the host entry's binding context onto
 * itself, so bindings declared on the behavior resolve against the host's data.
 */
using Xamarin.Forms;

namespace ralsaLio.Behaviors
{
    public class ComparePasswordsValidator : Behavior<Entry>
    {
        #region Bindable properties
        /// <summary>
        /// Only this class holds the key, so only it can write IsValid. The public IsValidProperty
        /// lets markup bind to the value without changing it.
        /// </summary>
        private static readonly BindablePropertyKey IsValidPropertyKey =
            BindableProperty.CreateReadOnly(
            "IsValid",
            typeof(bool),
            typeof(ComparePasswordsValidator),
            defaultValue: false);

        public static readonly BindableProperty IsValidProperty = IsValidPropertyKey.BindableProperty;


        public static readonly BindableProperty CompareToEntryProperty =
            BindableProperty.Create("CompareToEntry", typeof(Entry),
                typeof(ComparePasswordsValidator), default(Entry), defaultBindingMode: BindingMode.OneWay);

        public static readonly BindableProperty TargetEntryProperty =
            BindableProperty.Create("TargetEntry", typeof(Entry),
                typeof(ComparePasswordsValidator), default(Entry), defaultBindingMode: BindingMode.OneWay);
        #endregion


        #region Properties

        public Entry CompareToEntry
        {
            get { return (Entry)GetValue(CompareToEntryProperty); }
            set { SetValue(CompareToEntryProperty, value); }
        }

        public Entry TargetEntry
        {
            get { return (Entry)GetValue(TargetEntryProperty); }
            set { SetValue(TargetEntryProperty, value); }
        }

        public bool IsValid
        {
            get { return (bool)GetValue(IsValidProperty); }
            private set { SetValue(IsValidPropertyKey, value); }
        }
        #endregion


        #region Overrides
        protected override void OnAttachedTo(Entry bindable)
        {
            base.OnAttachedTo(bindable);

            // Subscribing through a null entry property throws NullReferenceException, so both
            // entries must be assigned before this runs.
            TargetEntry.TextChanged += HandleTextChanged;
            CompareToEntry.TextChanged += HandleTextChanged;
            bindable.BindingContextChanged += OnBindingContextChanged;
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            base.OnDetachingFrom(bindable);
            // Unsubscribes from the same two entries. If either property was changed after
            // attaching, the handler stays on the old entry.
            TargetEntry.TextChanged -= HandleTextChanged;
            CompareToEntry.TextChanged -= HandleTextChanged;
            bindable.BindingContextChanged -= OnBindingContextChanged;
        }
        #endregion


        #region Private methods

        void HandleTextChanged(object sender, TextChangedEventArgs e)
        {
            string toCompareText = CompareToEntry.Text;
            string targetText = TargetEntry.Text;

            // A null CompareToEntry text always gives false, even when both texts are null. The
            // check is ordinal and case-sensitive: "abc" against "abc" gives true, and "abc"
            // against "ABC" gives false.
            IsValid = (toCompareText != null && toCompareText.Equals(targetText));
        }

        void OnBindingContextChanged(object sender, System.EventArgs e)
        {
            // A behavior does not take its host's binding context by itself, so the host's context
            // is copied whenever it changes.
            BindingContext = ((BindableObject)sender).BindingContext;
        }
        #endregion
    }
}
