/*
 * Entry that enforces its own MaxLength by putting the previous Text back whenever a change would
 * exceed it, and records the outcome in TextChangeDisabled.
 */
using System;

using ralsaLio.Events.WeakEvents;

using Xamarin.Forms;

namespace ralsaLio.Controls
{
	public class ExtendedEntry : Entry
	{
		public ExtendedEntry()
		{
			// MaxLength starts effectively unlimited and must be set before the getter runs, since
			// its bindable default is null.
			MaxLength = Int32.MaxValue;
			textChangeAction = OnExtendedEntryTextChanged;
			TextChanged += WeakRefEventAggregator.AddHandler<EventHandler<TextChangedEventArgs>>(this, textChangeAction);
		}

		/// <summary>
		/// this could be use for force handling change of entry text
		/// </summary>
		public void OnExtendedEntryTextChanged(System.Object sender, TextChangedEventArgs args)
		{
			// With MaxLength 5, a sixth typed character gives a NewTextValue of length 6, so Text
			// is reset to the five-character OldTextValue. Null or empty text is always accepted.
			if (!String.IsNullOrEmpty(args.NewTextValue) && args.NewTextValue.Length > MaxLength)
			{
				Text = args.OldTextValue;
				TextChangeDisabled = true;
			}
			else
			{
				TextChangeDisabled = false;
			}
		}

		public static readonly BindableProperty MaxLengthProperty = BindableProperty.Create(
											propertyName: "MaxLength",
											returnType: typeof(object),
											declaringType: typeof(object),
											defaultValue: null,
											defaultBindingMode: BindingMode.OneWay);

		public int MaxLength
		{
			get { return (int)GetValue(MaxLengthProperty); }
			set { SetValue(MaxLengthProperty, value); }
		}

		protected bool TextChangeDisabled { get; set; }

		private Action<object, TextChangedEventArgs> textChangeAction;

	}
}
