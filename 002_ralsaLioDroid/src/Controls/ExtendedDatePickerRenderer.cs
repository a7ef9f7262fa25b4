/*
 * Date picker renderer that replaces the default tap behaviour with its own DatePickerDialog and
 * applies ExtendedDatePicker text size and alignment. The click listener finds its renderer
 * through the native control's Tag, builds the dialog from the element's date and limits, and
 * writes a chosen date back. After the dialog closes, focus is cleared and, unless the dialog was
 * cancelled, the element raises its date change.
 */
using Android.App;
using Android.Content;
using Android.Views;
using ralsaLio.Droid.Utils;
using Velsara.Common.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using ElementChangedEventArgs = Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Xamarin.Forms.DatePicker>;
using AndroidView = Android.Views.View;

namespace ralsaLio.Droid.Controls
{
    public class ExtendedDatePickerRenderer : DatePickerRenderer
    {
        /// <summary>
        /// Set by the cancel handler, then read and reset by the dismiss handler, which runs after
        /// it when the dialog is cancelled.
        /// </summary>
        private bool IsDialogCanceled { get; set; } = false;

        private DatePickerDialog Dialog { get; set; }

        public ExtendedDatePickerRenderer(Context context) : base(context)
        {

        }

        protected override void OnElementChanged(ElementChangedEventArgs e)
        {
            base.OnElementChanged(e);

            if (Control != null)
            {
                if (e.NewElement is ralsaLio.Controls.ExtendedDatePicker element)
                {
                    // The click handler holds no renderer of its own and reads this Tag back. When
                    // the Tag is not set here, the cast in OnClick yields null and a tap opens
                    // nothing.
                    Control.Tag = this;
                    // TextSize is a string: "16" applies 16, while "16.5" or an empty value fails
                    // the parse and leaves the size unchanged.
                    if (int.TryParse(element.TextSize, out int size))
                    {
                        Control.TextSize = size;
                    }
                    Control.Gravity = element.HorizontalTextAlignment.ToAndroidGravityFlags();
                }

                Control.SetOnClickListener(new TextFieldClickHandler());
            }
        }

        private void CreateDatePickerDialog()
        {
            var datePicker = Element;

            if (datePicker != null)
            {
                // Android months are zero-based, so a March date (3) is passed as 2.
                Dialog = new DatePickerDialog(Context, (o, e) => datePicker.Date = e.Date, datePicker.Date.Year, datePicker.Date.Month - 1, datePicker.Date.Day);
                // The dialog's limits take milliseconds since the Unix epoch.
                Dialog.DatePicker.MinDate = datePicker.MinimumDate.MillisecondsSince1970();
                Dialog.DatePicker.MaxDate = datePicker.MaximumDate.MillisecondsSince1970();
                Dialog.CancelEvent += (sender, args) => IsDialogCanceled = true;
                Dialog.DismissEvent += (sender, args) =>
                {
                    if (IsDialogCanceled)
                    {
                        IsDialogCanceled = false;
                    }
                    else
                    {
                        (Element as ralsaLio.Controls.ExtendedDatePicker)?.RaiseDatePropertyChanged();
                    }
                    Control.ClearFocus();
                    Dialog = null;
                };
                Dialog.Show();
            }
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == ralsaLio.Controls.ExtendedDatePicker.HorizontalTextAlignmentProperty.PropertyName)
            {
                Control.Gravity = ((ralsaLio.Controls.ExtendedDatePicker)sender).HorizontalTextAlignment.ToAndroidGravityFlags();
            }
        }

        class TextFieldClickHandler : Java.Lang.Object, AndroidView.IOnClickListener
        {
            public void OnClick(AndroidView v)
            {
                (v.Tag as ExtendedDatePickerRenderer)?.CreateDatePickerDialog();
            }
        }
    }
}
