/*
 * Builds, in code, the row cell for the payment list on the payments page. A loader object calls
 * back into the page to create each cell. Each cell is a grid with three columns: the payment
 * method name, the accepted amount and the accepted amount in CZK. Styles and column definitions
 * are found by key, first in the page's resources and then in the application's.
 */
using ralsaLio.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Views.DocumentDetails.SaleVoucherDetail.TabPages
{
    public partial class DocumentDetailPaymentsPage : ContentPage
    {
        private DocumentDetailPaymentsPage DocumentDetailPaymentsPageName;

        /// <summary>
        /// Loads the row template of the payment list: one cell per payment.
        /// </summary>
        private sealed class PaymentTemplateLoader
        {
            internal object[] parentValues;
            internal DocumentDetailPaymentsPage root;

            /// <summary>
            /// Each call builds a new cell through the page held in root, so root must be set
            /// before the template is loaded.
            /// </summary>
            internal object LoadDataTemplate() => root.CreatePaymentCell();
        }

        private ViewCell CreatePaymentCell()
        {
            var grid = new Grid
            {
                Style = (Style)GetStaticResource("WhiteGridStyle"),
                ColumnDefinitions = (ColumnDefinitionCollection)GetStaticResource("ListColumnDefinitions")
            };

            var methodLabel = new PaymentMethodNameLabel();
            methodLabel.SetValue(Grid.ColumnProperty, 0);
            methodLabel.Style = (Style)GetStaticResource("DocumentPaymentsValueLabelStyle");
            // The empty path binds the whole row item as the payment.
            methodLabel.SetBinding(PaymentMethodNameLabel.PaymentProperty, new Binding("."));
            // The source is the page, so the method list comes from the page's BindingContext
            // rather than from the row item.
            methodLabel.SetBinding(PaymentMethodNameLabel.PaymentMethodsProperty, new Binding("BindingContext.PaymentMethods", source: this));
            grid.Children.Add(methodLabel);

            var amountLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.End,
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            amountLabel.SetValue(Grid.ColumnProperty, 1);
            amountLabel.Style = (Style)GetStaticResource("DocumentPaymentsValueLabelStyle");
            // The "n" format shows the number with group separators, following the current
            // culture.
            amountLabel.SetBinding(Label.TextProperty, new Binding("AcceptedAmount", stringFormat: "{0:n}"));
            grid.Children.Add(amountLabel);

            var amountInCzkLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.End,
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            amountInCzkLabel.SetValue(Grid.ColumnProperty, 2);
            amountInCzkLabel.Style = (Style)GetStaticResource("DocumentPaymentsValueLabelStyle");
            amountInCzkLabel.SetBinding(Label.TextProperty, new Binding("AcceptedAmountInCzk", stringFormat: "{0:n}"));
            grid.Children.Add(amountInCzkLabel);

            return new ViewCell { View = grid };
        }

        /// <summary>
        /// Returns null when neither dictionary has the key, so callers' casts yield a null style
        /// or column set.
        /// </summary>
        private object GetStaticResource(string key)
        {
            object value;
            if (Resources != null && Resources.TryGetValue(key, out value))
                return value;
            if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
