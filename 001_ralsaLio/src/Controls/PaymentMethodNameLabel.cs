/*
 * A label whose Text is the name of the payment method matching Payment, picked from
 * PaymentMethods. Both properties share one change callback, so Text is recomputed whichever one
 * is set and in whatever order the bindings arrive.
 */
using System.Collections.Generic;
using ralsaLio.Models;
using ralsaLio.Models.Extensions;
using Xamarin.Forms;

namespace ralsaLio.Controls
{
    public class PaymentMethodNameLabel : Label
    {
        public static readonly BindableProperty PaymentMethodsProperty =
            BindableProperty.Create(nameof(PaymentMethods),
                typeof(List<PaymentMethod>),
                typeof(PaymentMethodNameLabel),
                defaultBindingMode: BindingMode.OneWay,
                defaultValue: null,
                propertyChanged: OnPropertyChanged);

        public List<PaymentMethod> PaymentMethods
        {
            get => (List<PaymentMethod>)GetValue(PaymentMethodsProperty);
            set => SetValue(PaymentMethodsProperty, value);
        }

        public static readonly BindableProperty PaymentProperty =
            BindableProperty.Create(nameof(Payment),
                typeof(DocumentPaymentBase),
                typeof(PaymentMethodNameLabel),
                defaultBindingMode: BindingMode.OneWay,
                defaultValue: null,
                propertyChanged: OnPropertyChanged);

        public DocumentPaymentBase Payment
        {
            get => (DocumentPaymentBase)GetValue(PaymentProperty);
            set => SetValue(PaymentProperty, value);
        }

        /// <summary>
        /// Runs only when a property value is replaced. Adding items to the same list raises
        /// nothing, so Text keeps its old value.
        /// </summary>
        private static void OnPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var label = (PaymentMethodNameLabel)bindable;

            label.Text = label.GetPaymentMethodName();
        }

        /// <summary>
        /// Returns an empty string when either input is null or FirstOrDefaultByPaymentIdentifier
        /// finds no match, so a failed lookup clears the label.
        /// </summary>
        private string GetPaymentMethodName()
        {
            if (PaymentMethods == null || Payment == null)
            {
                return string.Empty;
            }

            var paymentMethod = PaymentMethods.FirstOrDefaultByPaymentIdentifier(Payment);

            if (paymentMethod != null)
            {
                return paymentMethod.Name;
            }

            return string.Empty;
        }
    }
}
