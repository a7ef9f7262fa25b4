/*
 * DatePicker with two extra bindable properties, a string TextSize and a HorizontalTextAlignment,
 * plus a way to re-raise the Date change notice on demand.
 */
using System;

using Xamarin.Forms;

namespace ralsaLio.Controls
{
	public class ExtendedDatePicker : DatePicker
	{
		/// <summary>
		/// Binding is two-way by default, so a value changed on the control flows back to its bound
		/// source.
		/// </summary>
		public static readonly BindableProperty TextSizeProperty =
			BindableProperty.Create(nameof(TextSize),
									typeof(object),
									typeof(ExtendedDatePicker), null,
									defaultBindingMode: BindingMode.TwoWay);

		public String TextSize
		{
			get { return (String)GetValue(TextSizeProperty); }
			set { SetValue(TextSizeProperty, value); }
		}

		/// <summary>
		/// This defaults to TextAlignment.Start, the enum's first value.
		/// </summary>
		public static readonly BindableProperty HorizontalTextAlignmentProperty =
			BindableProperty.Create(nameof(HorizontalTextAlignment),
									typeof(TextAlignment),
									typeof(ExtendedDatePicker), default(TextAlignment),
									defaultBindingMode: BindingMode.OneWay);

		public TextAlignment HorizontalTextAlignment
		{
			get { return (TextAlignment)GetValue(HorizontalTextAlignmentProperty); }
			set { SetValue(HorizontalTextAlignmentProperty, value); }
		}

		/// <summary>
		/// Calling OnPropertyChanged directly tells Date listeners to refresh even when the Date
		/// value itself is unchanged.
		/// </summary>
		public void RaiseDatePropertyChanged()
		{
			OnPropertyChanged(nameof(Date));
		}
	}
}
